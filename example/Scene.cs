// The start: does Unity's part for the game's scripts and no more. It builds the scene as the Unity scene
// and its prefabs would hold it (blank placeholder sprites), runs the frames, passes on typed input and
// shows the state.
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the game and the leftover fixed-step time; Command changes the game and View reads it back
/// as text.
/// </summary>
public class Scene {
	public bvbGame game;
	/// <summary>
	/// Time not yet spent on a fixed step; after each Frame it is below fixedDeltaTime.
	/// </summary>
	private float fixedTime = 0;

	public Scene() {
		// The scene list and game state are static, so they are reset first; otherwise a second
		// Scene would also run the first one's objects.
		GameObject.all.Clear();
		GameState.SetState(STATE.MENU);
		Screen.width = 1080;
		Screen.height = 1920;
		Time.deltaTime = 1f / 60;
		Time.fixedDeltaTime = 1f / 50;
		Input.mousePosition = new Vector3(540, 960, 0);

		Transform cameraPivot = Make<Transform>("CameraPivot");
		Camera.main = Make<Camera>("Main Camera");
		Camera.main.transform.SetParent(cameraPivot);
		// Set after SetParent, so the position is kept relative to the pivot and moves with it.
		Camera.main.transform.position = new Vector3(0, 0, -10);

		AudioGun audioGun = Make<AudioGun>("AudioGun");
		audioGun.audioSource = audioGun.gameObject.AddComponent<AudioSource>();
		audioGun.acButton = new AudioClip { name = "button" };

		game = Make<bvbGame>("bvbGame");
		game.ball = Make<bvbBall>("Ball");
		game.ball.game = game;
		game.ball.spriteRenderer = game.ball.gameObject.AddComponent<SpriteRenderer>();
		game.ball.rigidBody2d = game.ball.gameObject.AddComponent<Rigidbody2D>();
		game.ball.gameObject.AddComponent<CircleCollider2D>().radius = 0.125f;
		game.shockWave = Make<Shockwave>("Shockwave");
		// Parented to the ball so it follows the head; scale zero keeps it hidden until played,
		// and View names it only while its scale is above zero.
		game.shockWave.transform.SetParent(game.ball.transform);
		game.shockWave.transform.localScale = Vector3.zero;
		game.cameraPivot = cameraPivot;
		game.CameraStartRect = Make<RectTransform>("CameraStartRect");
		game.CameraStartRect.position = new Vector3(540, 400, 0);

		game.explodePrefab = Prefab<ParticleSystem>("Explode");
		game.emojiExplodePrefab = Prefab<ParticleSystem>("EmojiExplode");
		game.flagExplodePrefab = Prefab<ParticleSystem>("FlagExplode");
		game.brickExplodePrefab = Prefab<ParticleSystem>("BrickExplode");
		game.brickPrefab = Prefab<bvbBrick>("Brick");
		// Components go on the prefab before any clone exists, since Instantiate copies only what
		// is there and repoints fields like spriteRenderer at the clone's own.
		game.brickPrefab.spriteRenderer = game.brickPrefab.gameObject.AddComponent<SpriteRenderer>();
		game.brickPrefab.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
		game.extraBallPrefab = Prefab<bvbExtraBall>("ExtraBall");
		game.extraBallPrefab.MySpriteRenderer = game.extraBallPrefab.gameObject.AddComponent<SpriteRenderer>();
		CircleCollider2D extraBallCollider = game.extraBallPrefab.gameObject.AddComponent<CircleCollider2D>();
		extraBallCollider.radius = 0.25f;
		// As a trigger the pick-up lets the ball pass and sends OnTriggerStay2D; with the ball's
		// 0.125 radius they touch when the centres are within 0.375.
		extraBallCollider.isTrigger = true;
		game.barPrefab = Bar("Bar", 1);
		game.barLongPrefab = Bar("BarLong", 2);
		game.brickTextPrefab = Prefab<Text>("BrickText");
		game.extraBallTextPrefab = Prefab<Text>("ExtraBallText");
		game.ballSpritePrefab = Prefab<SpriteRenderer>("BallSprite");

		game.animalSkinz = Skin("animal");
		game.emojiSkinz = Skin("emoji");
		game.flagSkinz = Skin("flag");
		game.foodSkinz = Skin("food");
		game.defaultSprite = new Sprite { name = "plain" };
		game.defaultColor = new Color(1, 0.8f, 0.2f);
		game.ball.spriteRenderer.sprite = game.defaultSprite;
		game.colors = new[] { new Color(1, 0.9f, 0.2f), new Color(0.3f, 0.9f, 0.3f), new Color(0.2f, 0.6f, 1), new Color(0.8f, 0.3f, 0.9f), new Color(1, 0.2f, 0.2f) };

		game.buttonStart1 = Make<Image>("ButtonStart1");
		game.buttonStart2 = Make<Image>("ButtonStart2");
		game.buttonStart3 = Make<Image>("ButtonStart3");
		game.BallTextStart = new Transform[5];
		for (int i = 0; i < game.BallTextStart.Length; i++) {
			game.BallTextStart[i] = Make<Text>("BallTextStart" + i).transform;
		}
		game.ballCountText = Make<Text>("BallCount");
		game.gameScoreText = Make<Text>("GameScore");
		game.menuHighScoreText = Make<Text>("MenuHighScore");
		game.gameOverScoreText = Make<Text>("GameOverScore");
		game.gameOverHighScoreText = Make<Text>("GameOverHighScore");

		// Awake goes to all active objects before any Start, so AudioGun.Instance, set in Awake,
		// exists by Start.
		Send("Awake");
		Send("Start");
	}

	static T Make<T>(string name) where T : Component, new() {
		return new GameObject(name).AddComponent<T>();
	}

	// A prefab is an asset, not in the scene: only its clones are.
	static T Prefab<T>(string name) where T : Component, new() {
		GameObject prefab = new GameObject(name);
		// Off the list, the prefab gets no messages and physics never finds its collider; its
		// clones join the list.
		GameObject.all.Remove(prefab);
		return prefab.AddComponent<T>();
	}

	static bvbBar Bar(string name, float length) {
		bvbBar bar = Prefab<bvbBar>(name);
		bar.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, length);
		return bar;
	}

	static SpriteSkinz Skin(string name) {
		SpriteSkinz skin = Make<SpriteSkinz>(name + "Skinz");
		skin.spritez = new Sprite[5];
		for (int i = 0; i < skin.spritez.Length; i++) {
			skin.spritez[i] = new Sprite { name = name + i };
		}
		return skin;
	}

	void Send(string message) {
		// A copy is walked, so objects made during a message get messages from the next Send on.
		foreach (GameObject gameObject in GameObject.all.ToArray()) {
			if (gameObject.activeSelf) gameObject.SendMessage(message);
		}
	}

	// One frame at 60 a second: FixedUpdate at 50 a second, then Update and LateUpdate.
	public void Frame() {
		// Leftover time carries over: at 1/60 against 1/50 the first frame runs no FixedUpdate and
		// the next ones mostly one each, about five in every six frames.
		for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime) {
			Send("FixedUpdate");
		}
		Send("Update");
		Send("LateUpdate");
	}

	public void Run(float seconds) {
		// Seconds times 60, rounded half up: run 1.5 gives 90 frames, zero or negative gives none.
		for (int i = 0; i < (int)(seconds * 60 + 0.5f); i++) {
			Frame();
		}
	}

	// Pressed, moved dx pixels over ten frames, released.
	void Drag(float dx) {
		float startX = Input.mousePosition.x;
		// Thirteen frames: the button is held for i 0 to 10 while x moves a tenth of dx a step,
		// e.g. dx 100 from 540 reaches 640, then two released frames follow; the pointer stays at
		// the end.
		for (int i = 0; i <= 12; i++) {
			Input.mouseButton = i <= 10;
			Input.mousePosition = new Vector3(startX + dx * System.Math.Min(i, 10) / 10, 960, 0);
			Frame();
		}
	}

	void Key(KeyCode key) {
		// Down for exactly one frame, then cleared so GetKeyDown is false again.
		Input.keyDown = key;
		Frame();
		Input.keyDown = KeyCode.None;
	}

	public string Command(string line) {
		// Only the first two words count; an unknown command or bad argument, such as StartGame 5,
		// returns the help line and runs nothing.
		string[] words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
		string command = words.Length > 0 ? words[0] : "";
		string argument = words.Length > 1 ? words[1] : "";
		if (command == "StartGame" && int.TryParse(argument, out int theme) && theme >= 0 && theme < 5) game.OnButtonPressed_StartGame(theme);
		else if (command == "RateGame") game.OnButtonPressed_RateGame();
		else if (command == "ResetGame") game.OnButtonPressed_ResetGame();
		else if (command == "Rate" && (argument == "yes" || argument == "no")) game.OnRatePressed(argument == "yes");
		else if (command == "drag" && float.TryParse(argument, out float dx)) Drag(dx);
		else if (command == "key" && (argument == "space" || argument == "r")) Key(argument == "space" ? KeyCode.Space : KeyCode.R);
		else if (command == "run" && float.TryParse(argument, out float seconds)) Run(seconds);
		else return "commands: StartGame 0-4, RateGame, ResetGame, Rate yes|no, drag DX, key space|r, run SECONDS";
		return View();
	}

	// The state, then a line per row in view: each lane's brick life or +extra balls, | for a bar, @ for the head.
	public string View() {
		StringBuilder view = new StringBuilder(GameState.CurrentState + "  score " + game.gameScore + "  balls " + game.ballCount);
		if (GameState.CurrentState == STATE.MENU) {
			view.Append("  best " + game.menuHighScoreText.text + "\nstart buttons:");
			Image[] buttons = { game.buttonStart1, game.buttonStart2, game.buttonStart3 };
			for (int i = 0; i < buttons.Length; i++) {
				if (buttons[i].gameObject.activeSelf) view.Append("  " + (i + 1) + " " + buttons[i].sprite.name);
			}
		}
		if (GameState.CurrentState == STATE.GAME_OVER) view.Append("  game over: score " + game.gameOverScoreText.text + " best " + game.gameOverHighScoreText.text);
		if (GameState.CurrentState == STATE.RATE) view.Append("  rate the game? Rate yes|no");
		Vector2 head = game.ball.rigidBody2d.position;
		// Top row first, from maxY truncated to an int down to minY.
		for (int y = (int)bvbGame.maxY; y >= bvbGame.minY; y--) {
			view.Append("\n" + y.ToString().PadLeft(4) + " ");
			for (int lane = 0; lane < 5; lane++) {
				string cell = ".";
				foreach (bvbBrick brick in game.bricks) {
					// Lanes 0 to 4 are x -2 to 2; a later match in the same cell overwrites an
					// earlier one.
					if (brick.Life > 0 && brick.PosY == y && brick.transform.position.x == lane - 2) cell = string.Empty + brick.Life;
				}
				foreach (bvbExtraBall extraBall in game.extraBalls) {
					if (extraBall.Alive && extraBall.PosY == y && extraBall.transform.position.x == lane - 2) cell = "+" + extraBall.Life;
				}
				// The head is drawn last, over bricks and pick-ups, at the nearest row and lane.
				if (System.Math.Round(head.y) == y && System.Math.Round(head.x) == lane - 2) cell = "@";
				view.Append(cell.PadLeft(4));
				// Bars lie between lanes at x lane minus 1.5, so a bar at x -0.5 prints after lane
				// 1; none prints after lane 4.
				bool bar = game.bars.Concat(game.barLongs).Any(b => b.Alive && b.PosY == y && b.transform.position.x == lane - 1.5f);
				view.Append(lane < 4 && bar ? " |" : "  ");
			}
		}
		view.Append("\nhead x " + head.x.ToString("0.00") + " y " + head.y.ToString("0.00") + "  sprite " + game.ball.spriteRenderer.sprite.name);
		// The tail is the number of the pool's sprite renderers active now.
		view.Append("  tail " + game.ballSpriteContainer.objects.Count(s => s.gameObject.activeSelf));
		if (game.shockWave.transform.localScale.x > 0) view.Append("  shockwave");
		return view.ToString();
	}
}
