using UnityEngine;
public class bvbBall : MonoBehaviour {
	public SpriteRenderer spriteRenderer;
	public Rigidbody2D rigidBody2d;
	public bvbGame game;

	void Update() {
		bvbGame.bvbPopTimer = Mathf.Max(bvbGame.bvbPopTimer - Time.deltaTime * 10, 0);
	}
}
