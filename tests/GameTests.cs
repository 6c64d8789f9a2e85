using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// One class: the game and the engine keep static state, so the tests run one at a time.
public class GameTests {
	/// <summary>
	/// xUnit builds a new instance for each test, so this buffer starts empty every time.
	/// </summary>
	private StringWriter printed = new StringWriter();

	public GameTests() {
		// Must run before any Scene is built, so that sounds played while the menu is set up are
		// captured too.
		System.Console.SetOut(printed);
	}

	static Scene Start(string command) {
		Scene scene = new Scene();
		scene.Command(command);
		return scene;
	}

	/// <summary>
	/// The condition is checked before each frame, and the loop stops after 1200 frames at most.
	/// The caller has to assert afterwards, because this method does not report which of the two
	/// ended the loop.
	/// </summary>
	static void RunUntil(Scene scene, System.Func<bool> done) {
		for (int i = 0; i < 1200 && !done(); i++) {
			scene.Frame();
		}
	}

	// The game's own spawn methods, for a course piece where a test needs one.
	static void Spawn(bvbGame game, string method, params object[] args) {
		// The arguments must match the private method's parameter types exactly; for example,
		// SpawnExtraBall takes (-1f, 0f, 3) as float, float, int.
		typeof(bvbGame).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(game, args);
	}

	// The first gate's brick in the ball's lane, with the given life.
	static bvbBrick GateBrick(Scene scene, int life) {
		// One second of play is enough for the first gate, which the course test shows at PosY 6.
		scene.Run(1);
		// Relies on the ball's x equalling a brick column exactly, with no tolerance; First throws
		// if nothing matches.
		bvbBrick brick = scene.game.bricks.First(b => b.PosY == 6 && b.transform.position.x == scene.game.ball.transform.position.x);
		brick.SetLive(life);
		return brick;
	}

	// Starts a game and plays the given balls into the first gate's brick in the lane, which outlives them.
	static void PlayToGameOver(Scene scene, int balls) {
		scene.Command("StartGame 2");
		// Giving the brick ten more life than there are balls means it never breaks, so the run
		// ends by running out of balls; for example, 6 balls gives a life of 16.
		GateBrick(scene, balls + 10);
		scene.game.SetBallCount(balls);
		// Ends on either GAME_OVER or RATE, whichever the score leads to.
		RunUntil(scene, () => GameState.CurrentState != STATE.GAME);
	}

	[Fact]
	public void MenuOpensWithFourBallsTheStartButtonsAndTheBest() {
		PlayerPrefs.SetInt("HHH", 17);
		bvbGame game = new Scene().game;
		Assert.Equal(4, game.ballCount);
		Assert.Contains(game.buttonStart1.sprite, game.emojiSkinz.spritez);
		Assert.Same(game.defaultSprite, game.buttonStart2.sprite);
		Assert.Contains(game.buttonStart3.sprite, game.flagSkinz.spritez);
		Assert.All(new[] { game.buttonStart1, game.buttonStart2, game.buttonStart3 }, b => Assert.True(b.gameObject.activeSelf));
		Assert.Equal("17", game.menuHighScoreText.text);
	}

	/// <summary>
	/// Only themes 1 to 3 have a start button, so themes 0 and 4 use null and the ?? false
	/// fallback.
	/// </summary>
	[Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3), InlineData(4)]
	public void StartGameTakesTheThemesSkinOnce(int theme) {
		Scene scene = new Scene();
		bvbGame game = scene.game;
		Sprite[] skins = { game.animalSkinz.spritez[4], game.buttonStart1.sprite, game.defaultSprite, game.buttonStart3.sprite, game.foodSkinz.spritez[4] };
		Image[] buttons = { null, game.buttonStart1, game.buttonStart2, game.buttonStart3, null };
		scene.Command("StartGame " + theme);
		// A second StartGame while in GAME must change nothing, and the single button sound
		// asserted below confirms it.
		scene.Command("StartGame " + (theme + 1) % 5);
		Assert.Equal(STATE.GAME, GameState.CurrentState);
		Assert.Equal(theme, game.themeIndex);
		Assert.Same(skins[theme], game.ball.spriteRenderer.sprite);
		Assert.False(game.BallTextStart[theme].gameObject.activeSelf);
		Assert.False(buttons[theme]?.gameObject.activeSelf ?? false);
		Assert.Equal("sound: button\n", printed.ToString());
	}

	[Fact]
	public void RateButtonOpensTheStorePageOnTheMenuOnly() {
		Scene scene = new Scene();
		scene.Command("RateGame");
		// On the menu, RateGame plays the button sound and then opens the store page.
		Assert.Equal("sound: button\nopen URL: http://store-link.example/rate\n", printed.ToString());
		scene.Command("StartGame 2");
		scene.Command("RateGame");
		// Two sounds in total, from the first RateGame and from StartGame, so RateGame during play
		// stays silent.
		Assert.Equal(2, printed.ToString().Split("sound").Length - 1);
	}

	[Fact]
	public void DragSteersClampedWhileTheBallClimbsAndTheCameraFollows() {
		Scene scene = Start("StartGame 2");
		Vector2 ball = scene.game.ball.rigidBody2d.position;
		float cameraY = Camera.main.transform.position.y;
		scene.Command("run 1");
		float climbed = scene.game.ball.rigidBody2d.position.y - ball.y;
		// One second of climbing covers about 2.5 units.
		Assert.InRange(climbed, 2.45f, 2.55f);
		// The camera moves by the same amount, to three decimals.
		Assert.Equal(climbed, Camera.main.transform.position.y - cameraY, 3);
		scene.Command("drag 216");
		// With this scene's screen, 216 pixels of drag move the ball one unit.
		Assert.Equal(1, scene.game.ball.rigidBody2d.position.x, 3);
		scene.Command("drag -5000");
		// A far drag is clamped at -2.375.
		Assert.Equal(-2.375f, scene.game.ball.rigidBody2d.position.x, 3);
	}

	[Fact]
	public void CourseSpawnsGatesAndRowsAheadAndFreesWhatFallsBehind() {
		Scene scene = Start("StartGame 2");
		bvbGame game = scene.game;
		// Turning off the ball's collider lets it pass through gates, so the course keeps spawning
		// as it climbs.
		game.ball.GetComponent<CircleCollider2D>().enabled = false;
		SortedSet<int> gates = new SortedSet<int>();
		for (int second = 0; second < 30; second++) {
			scene.Run(1);
			IEnumerable<bvbBrick> live = game.bricks.Where(b => b.Life > 0);
			// A row with five live bricks counts as a gate.
			gates.UnionWith(live.GroupBy(b => b.PosY).Where(row => row.Count() == 5).Select(row => row.Key));
			int top = live.Select(b => b.PosY).Concat(game.extraBalls.Where(e => e.Alive).Select(e => e.PosY)).Concat(game.bars.Concat(game.barLongs).Where(b => b.Alive).Select(b => b.PosY)).Max();
			// Something in play must always lie more than 3 units above the ball.
			Assert.True(top > game.ball.rigidBody2d.position.y + 3);
			Assert.True(live.Min(b => b.PosY) >= bvbGame.minY - 1);
		}
		int[] rows = gates.ToArray();
		Assert.Equal(6, rows[0]);
		Assert.True(rows.Length >= 5);
		// Each gate is paired with the one before it; for example, gates at 6 and 15 give a gap of
		// 9, inside the allowed 8 to 13.
		Assert.All(rows.Skip(1).Zip(rows), pair => Assert.InRange(pair.First - pair.Second, 8, 13));
		// Freed bricks are reused, so the pool stays at 30 over the 30 seconds.
		Assert.Equal(30, game.bricks.Length);
		Screen.height = 2400;
		scene.Frame();
		// maxY is recomputed each frame from the camera's top edge plus 0.7.
		Assert.Equal(Camera.main.transform.position.y + Camera.main.orthographicSize + 0.7f, bvbGame.maxY, 3);
	}

	[Fact]
	public void BrickPoolGrowsWhenAllAreInPlay() {
		Scene scene = Start("StartGame 2");
		foreach (bvbBrick brick in scene.game.bricks) {
			brick.Life = 1;
			// All bricks are live and far above the ball, so none can be reused and the next spawn
			// has to add at least five.
			brick.PosY = 1000;
		}
		scene.Run(1);
		Assert.True(scene.game.bricks.Length >= 35);
	}

	[Fact]
	public void TailHasASpritePerBallAlongTheHeadsPath() {
		Scene scene = Start("StartGame 0");
		scene.Run(2.5f);
		Vector2 head = scene.game.ball.rigidBody2d.position;
		SpriteRenderer[] tail = scene.game.ballSpriteContainer.objects.Where(s => s.gameObject.activeSelf).ToArray();
		// One tail sprite for each of the four starting balls.
		Assert.Equal(4, tail.Length);
		for (int i = 0; i < tail.Length; i++) {
			Assert.Equal(head.x, tail[i].transform.position.x, 3);
			// Each sprite sits 0.25 below the one before it; for example, the third (i = 2) sits
			// at head.y - 0.5.
			Assert.Equal(head.y - 0.25f * i, tail[i].transform.position.y, 2);
			Assert.Same(scene.game.animalSkinz.spritez[4], tail[i].sprite);
		}
	}

	[Fact]
	public void SpacePlaysTheShockwave() {
		Scene scene = Start("StartGame 2");
		scene.Command("key space");
		// The wave is visible right after Space, and its scale is back to 0 within half a second.
		Assert.True(scene.game.shockWave.transform.localScale.x > 0);
		scene.Run(0.5f);
		Assert.Equal(0, scene.game.shockWave.transform.localScale.x);
	}

	[Fact]
	public void KeyRAddsFiveBallsInTheEditorOnly() {
		Application.isEditor = true;
		Scene scene = Start("StartGame 2");
		scene.Command("key r");
		// 4 starting balls plus 5 gives 9.
		Assert.Equal(9, scene.game.ballCount);
		Application.isEditor = false;
		scene.Command("key r");
		Assert.Equal(9, scene.game.ballCount);
	}

	[Fact]
	public void ColorPreviewShowsTheColorOfPreviewInt() {
		Scene scene = new Scene();
		// The scene supplies no preview image, so the test attaches one.
		scene.game.ColorPreview = new GameObject("ColorPreview").AddComponent<Image>();
		scene.game.previewInt = 30;
		scene.Frame();
		Assert.Equal(scene.game.GetColor(30), scene.game.ColorPreview.color);
	}

	[Fact]
	public void GetColorStepsThroughTheColorsEveryTwentyFiveAndStopsAtTheLast() {
		bvbGame game = new Scene().game;
		Assert.Equal(game.colors[0], game.GetColor(0));
		// 35 lies 10 into the 25-wide step from colors[1], giving 10 / 25 = 0.4.
		Assert.Equal(Color.Lerp(game.colors[1], game.colors[2], 0.4f), game.GetColor(35));
		// Values past the last step stay on colors[4].
		Assert.Equal(game.colors[4], game.GetColor(500));
	}

	[Fact]
	public void BrickPopsABallEachTimeTheTimerRunsOutUntilItIsGone() {
		Scene scene = Start("StartGame 2");
		bvbGame game = scene.game;
		bvbBrick brick = GateBrick(scene, 3);
		RunUntil(scene, () => game.gameScore > 0);
		// One of the four balls has been spent on the brick.
		Assert.Equal(3, game.ballCount);
		Assert.Equal("2", brick.text.text);
		Assert.Equal(game.GetColor(2), brick.spriteRenderer.color);
		Assert.Contains(game.explodeContainer.systems, s => s.isPlaying);
		scene.Run(0.05f);
		// After another 0.05 seconds the score is still 1, so the timer has not yet popped another
		// ball.
		Assert.Equal(1, game.gameScore);
		RunUntil(scene, () => !brick.gameObject.activeSelf);
		Assert.Equal(3, game.gameScore);
		// Three pops bring the score to 3 and leave 1 ball.
		Assert.Equal(1, game.ballCount);
		Assert.Contains(game.brickExplodeContainer.systems, s => s.isPlaying);
		float y = game.ball.rigidBody2d.position.y;
		scene.Run(0.2f);
		// Once the brick is gone the ball climbs again, more than 0.4 units in 0.2 seconds.
		Assert.True(game.ball.rigidBody2d.position.y > y + 0.4f);
	}

	[Fact]
	public void SteeringIntoAnExtraBallAddsItsBallsOnceWithItsSkin() {
		Scene scene = Start("StartGame 0");
		bvbGame game = scene.game;
		Spawn(game, "SpawnExtraBall", -1f, 0f, 3);
		bvbExtraBall extraBall = game.extraBalls.First(e => e.Alive);
		Sprite skin = game.animalSkinz.spritez[extraBall.SpriteID];
		scene.Command("drag 130");
		scene.Run(2);
		// 4 balls plus the extra ball's 3.
		Assert.Equal(7, game.ballCount);
		Assert.False(extraBall.gameObject.activeSelf && extraBall.PosY == 0, "hidden, or reused for a new row");
		SpriteRenderer[] tail = game.ballSpriteContainer.objects.Where(s => s.gameObject.activeSelf).ToArray();
		Assert.Equal(7, tail.Length);
		// The first three tail sprites take the extra ball's skin.
		Assert.All(tail.Take(3), s => Assert.Same(skin, s.sprite));
	}

	[Fact]
	public void BarBesideTheBallStopsASidewaysDrag() {
		Scene scene = Start("StartGame 2");
		Spawn(scene.game, "SpawnBar", 2, -2f);
		scene.Command("drag 216");
		// Short of the target x of 1 because the bar blocks the move; the range allows for the
		// stub's 0.05-unit steps.
		Assert.InRange(scene.game.ball.rigidBody2d.position.x, 0.27f, 0.33f);
	}

	[Fact]
	public void GameOverStopsTheBallThenShowsTheScoreAndTheNewBest() {
		// A best of 3 makes a score of 5 a new best.
		PlayerPrefs.SetInt("HHH", 3);
		// With "RRR" at 1 the test expects GAME_OVER rather than RATE.
		PlayerPrefs.SetInt("RRR", 1);
		Scene scene = Start("StartGame 2");
		bvbGame game = scene.game;
		bvbBrick brick = GateBrick(scene, 15);
		game.SetBallCount(5);
		RunUntil(scene, () => game.ballCount == 0);
		float y = game.ball.rigidBody2d.position.y;
		scene.Run(0.6f);
		Assert.Equal(STATE.GAME, GameState.CurrentState);
		Assert.Equal(y, game.ball.rigidBody2d.position.y);
		// 15 - 5 = 10: the brick stopped losing life once the balls ran out.
		Assert.Equal(10, brick.Life);
		scene.Run(0.15f);
		// GAME_OVER comes between 0.6 and 0.75 seconds after the last ball.
		Assert.Equal(STATE.GAME_OVER, GameState.CurrentState);
		Assert.Equal("5", game.gameOverScoreText.text);
		Assert.Equal("5", game.gameOverHighScoreText.text);
		Assert.Equal(5, PlayerPrefs.GetInt("HHH", 0));
		// A score of exactly 5 shows no ad.
		Assert.DoesNotContain("ShowInterstitial", printed.ToString());
	}

	[Fact]
	public void AdIsShownAfterAGameThatScoredOverFive() {
		PlayerPrefs.SetInt("RRR", 1);
		PlayToGameOver(new Scene(), 6);
		// The stub builds this text from the Java class name, the static field and the method
		// called.
		Assert.Contains("Android: com.unity3d.player.UnityPlayer.currentActivity.ShowInterstitial()", printed.ToString());
	}

	[Fact]
	public void RatePromptYesOpensTheStorePageAndIsRemembered() {
		PlayerPrefs.SetInt("RRR", 0);
		Scene scene = new Scene();
		// A score of 43 is over 42, so with "RRR" at 0 the rate prompt opens.
		PlayToGameOver(scene, 43);
		Assert.Equal(STATE.RATE, GameState.CurrentState);
		scene.Command("Rate yes");
		Assert.Equal(STATE.GAME_OVER, GameState.CurrentState);
		Assert.Contains("open URL: http://store-link.example/rate", printed.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("RRR", 0));
	}

	[Fact]
	public void RatePromptComesOnceAfterAScoreOverFortyTwo() {
		PlayerPrefs.SetInt("RRR", 0);
		Scene scene = new Scene();
		PlayToGameOver(scene, 42);
		Assert.Equal(STATE.GAME_OVER, GameState.CurrentState);
		scene.Command("ResetGame");
		PlayToGameOver(scene, 43);
		Assert.Equal(STATE.RATE, GameState.CurrentState);
		scene.Command("Rate no");
		Assert.Equal(STATE.GAME_OVER, GameState.CurrentState);
		// "no" leaves "RRR" at 0.
		Assert.Equal(0, PlayerPrefs.GetInt("RRR", 1));
		scene.Command("ResetGame");
		PlayToGameOver(scene, 43);
		// Even so, there is no third prompt in the same scene.
		Assert.Equal(STATE.GAME_OVER, GameState.CurrentState);
	}

	[Fact]
	public void ResetFromGameOverClearsTheCourseAndOpensTheMenu() {
		PlayerPrefs.SetInt("RRR", 1);
		Scene scene = new Scene();
		bvbGame game = scene.game;
		PlayToGameOver(scene, 4);
		scene.Command("ResetGame");
		Assert.Equal(STATE.MENU, GameState.CurrentState);
		Assert.Equal(4, game.ballCount);
		Assert.Equal(string.Empty + PlayerPrefs.GetInt("HHH", 0), game.menuHighScoreText.text);
		// Reset parks every brick at PosY -10.
		Assert.All(game.bricks, b => Assert.Equal(-10, b.PosY));
		Assert.All(game.bars.Concat(game.barLongs), b => Assert.False(b.Alive));
		scene.Command("ResetGame");
		scene.Command("StartGame 2");
		scene.Command("ResetGame");
		// ResetGame is ignored both on the menu and during play.
		Assert.Equal(STATE.GAME, GameState.CurrentState);
		// Across the whole test, gameplay included, exactly three sounds are printed.
		Assert.Equal(3, printed.ToString().Split("sound").Length - 1);
	}
}
