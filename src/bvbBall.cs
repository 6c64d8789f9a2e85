/*
 * Handles the head ball's contacts. A pop needs the static pop timer at zero and sets it to 1;
 * Update drains it ten units a second, so a head pressing a brick pops at most once a tenth of a
 * second, each pop taking a brick life and a ball, adding a point and stepping both head indices
 * back. No balls left ends the game.
 */
using UnityEngine;
public class bvbBall : MonoBehaviour {
	public SpriteRenderer spriteRenderer;
	public Rigidbody2D rigidBody2d;
	public bvbGame game;

	void Update() {
		bvbGame.bvbPopTimer = Mathf.Max(bvbGame.bvbPopTimer - Time.deltaTime * 10, 0);
	}

	// Each time the pop timer has run out, the head ball pops on the brick.
	void OnCollisionStay2D(Collision2D collision) {
		bvbBrick brick = collision.gameObject.GetComponent<bvbBrick>();
		if (brick == null || bvbGame.bvbPopTimer > 0) {
			return;
		}
		bvbGame.bvbPopTimer = 1;
		brick.SetLive(brick.Life - 1);
		game.SetBrickColor(brick);
		game.SetScore(game.gameScore + 1);
		game.SetBallCount(game.ballCount - 1);
		game.spriteHeadIndex--;
		game.actualHeadIndex--;
		if (game.themeIndex == 1) {
			game.emojiExplodeContainer.Play(transform.position);
		} else if (game.themeIndex == 3) {
			game.flagExplodeContainer.Play(transform.position);
		} else {
			game.explodeContainer.Play(transform.position);
		}
		if (brick.Life <= 0) {
			game.brickExplodeContainer.Play(brick.transform.position);
		}
		if (game.ballCount <= 0) {
			game.OnGameOver();
		}
	}

	void OnTriggerStay2D(Collider2D other) {
		bvbExtraBall extraBall = other.GetComponent<bvbExtraBall>();
		if (extraBall == null || !extraBall.Alive) {
			return;
		}
		for (int i = 0; i < extraBall.Life; i++) {
			game.IncreaseActualHeadIndex();
			game.spriteIds[game.actualHeadIndex] = extraBall.SpriteID;
		}
		game.SetBallCount(game.ballCount + extraBall.Life);
		// Marked dead at once, so staying in the trigger does not collect it again, and
		// AnimationTime 0 starts its shrink.
		extraBall.Alive = false;
		extraBall.AnimationTime = 0;
	}
}
