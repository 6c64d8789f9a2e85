/*
 * Runs a vertical scroller in which a ball climbs at a steady rate while horizontal mouse drags
 * steer it, and rows of bricks, extra-ball pickups and bars are spawned one world unit at a time
 * up to the top of the padded screen bounds. Awake builds a number-string cache and the object
 * pools, then Start and OnOpenMenu lay out the menu. A start button picks a sprite theme and
 * switches GameState to GAME. During play, Update spawns rows and runs the game-over countdown,
 * FixedUpdate moves the ball's rigidbody, and LateUpdate moves the camera and redraws the trailing
 * balls from a ring buffer of past positions.
 */
using UnityEngine;
using UnityEngine.UI;
public class bvbGame : MonoBehaviour {
	public Image ColorPreview;
	/// <summary>
	/// LateUpdate feeds this value through GetColor to tint ColorPreview, so the life-to-colour
	/// ramp can be inspected.
	/// </summary>
	[Range(0, 60)]
	public int previewInt;
	public Color[] colors;
    /// <summary>
    /// LateUpdate scales the first tail gap by this value and uses it to choose where the count
    /// text goes; OnOpenMenu resets it to 0.
    /// </summary>
    public static float bvbPopTimer = 0;
	public bvbBall ball;
	public Transform cameraPivot;
	public Shockwave shockWave;
	public ParticleSystem explodePrefab;
	public ParticleSystem emojiExplodePrefab;
	public ParticleSystem flagExplodePrefab;
	public ParticleSystem brickExplodePrefab;
	public psContainer explodeContainer;
	public psContainer emojiExplodeContainer;
	public psContainer flagExplodeContainer;
	public psContainer brickExplodeContainer;
	public bvbExtraBall extraBallPrefab;
	public bvbBar barPrefab;
	public bvbBar barLongPrefab;
    public bvbBrick brickPrefab;
	public Text extraBallTextPrefab;
	public Text brickTextPrefab;
	public Text ballCountText;
	public Text gameOverScoreText;
	public Text gameOverHighScoreText;
	public SpriteSkinz customSkinz;
	public SpriteSkinz emojiSkinz;
	public SpriteSkinz flagSkinz;
	public SpriteSkinz foodSkinz;
	public SpriteSkinz animalSkinz;
	
	/// <summary>
	/// These four pools are built with 30 entries each in InitPool and grow by one element whenever
	/// a GetFresh method finds no free entry.
	/// </summary>
	public bvbBar[] bars;
	public bvbBar[] barLongs;
	public bvbBrick[] bricks;
	public bvbExtraBall[] extraBalls;
	public SpriteRenderer ballSpritePrefab;
	public SpriteRendererContainer ballSpriteContainer;
	/// <summary>
	/// lastX and currentX hold mouse x in screen pixels, and FixedUpdate turns their difference
	/// into sideways movement. inputUp makes a new press start from its own position instead of
	/// jumping.
	/// </summary>
	private float lastX = 0;
	private float currentX;
	private bool inputUp = false;
	/// <summary>
	/// Counts the rows left until the next gate. It starts at 0, so the first row spawned is always
	/// a gate.
	/// </summary>
	private int nextGate = 0;
	public Image buttonStart0;
	public Image buttonStart1;
	public Image buttonStart2;
	public Image buttonStart3;
	public Image buttonStart4;
	public Transform [] BallTextStart;
	/// <summary>
	/// Holds the strings "0" to "999", filled in Awake, so score and count labels avoid building
	/// new strings.
	/// </summary>
	static public string [] NUMBER_TEXT;
	public int ballCount = 0;
	public int gameScore = 0;
	private Vector3 offset;
	public Text menuHighScoreText;
	public Text gameScoreText;
	/// <summary>
	/// OnOpenMenu sets this to the first row above the screen. Update also uses it as the base
	/// spacing between gates.
	/// </summary>
	public int minBallSpawnY;
	public int spriteHeadIndex;
	/// <summary>
	/// Holds the y of the next row to fill. Update keeps spawning while this is at or below maxY,
	/// and the start value lies above any screen bound until OnOpenMenu resets it.
	/// </summary>
	private int spawnY = 10000;
	/// <summary>
	/// Ring buffer of recent ball positions. tailPlacesIndex points at the newest entry, and
	/// LateUpdate walks backwards from it.
	/// </summary>
	private Vector2 [] tailPlaces = new Vector2[1024];
	private int tailPlacesIndex = 0;
	/// <summary>
	/// Theme sprite ID for each tail slot, read modulo its length starting from spriteHeadIndex.
	/// </summary>
	public int[] spriteIds = new int[1024];
	public int actualHeadIndex = 3;
	public float gameOverTime = -1;
	/// <summary>
	/// Number of tail balls currently drawn. LateUpdate raises it one at a time toward ballCount -
	/// 1, animating each step with grow.
	/// </summary>
	private int ShowTail = 1;
	private int [] StartIDs = new int[5];
    private int Highscore = 0;
    public Color defaultColor;
	public Sprite defaultSprite;
	public int themeIndex = 2;
	/// <summary>
	/// path is the lane (0..4) kept free of bricks in normal rows. nextMove counts rows until path
	/// moves to another lane.
	/// </summary>
	private int path = 2;
	private int nextMove = 1;
	/// <summary>
	/// spawnz has one flag per lane (1 means items may spawn there). The four wall arrays index the
	/// gaps between the five lanes. lastWallz and placedWallz remember the previous row's bars, so
	/// a bar directly above another uses the long prefab.
	/// </summary>
	private int [] spawnz = new int [5];
	private int [] wallz = new int[4];
	private int [] lastWallz = new int[4];
	private int [] placedWallz = new int[4];
	private int [] gateLanes = new int[5];
	private bool showOnce = true;
	private bool showAdOnce = true;
	public RectTransform CameraStartRect;

	/// <summary>
	/// Progress from 0 to 1 of the tail ball being added; 1 means no addition is in progress.
	/// </summary>
	public float grow = 1;

	/// <summary>
	/// Theme 2 uses defaultColor. Every other theme returns white, which leaves the skin sprite's
	/// own colours untinted.
	/// </summary>
	public Color GetThemeColor(int index){
		if (themeIndex == 2) {
			return defaultColor;
		}
		else return Color.white;
	}

	/// <summary>
	/// Theme 2 is checked first because OnButtonPressed_StartGame sets customSkinz to null for it.
	/// Otherwise the ID wraps through mod, so with 10 sprites an ID of -1 selects sprite 9.
	/// </summary>
	public Sprite GetThemeSprite(int index){
		if (themeIndex == 2) {
			return defaultSprite;
		}
		else return customSkinz.spritez [(int)mod(index, customSkinz.spritez.Length)];
	}

	public int GetThemeRandomID(){
		if (themeIndex == 2) {
			return 0;
		}
		return customSkinz.GetRandomID();
	}

	static public float minX = 0;
	static public float maxX = 0;
	static public float minY = 0;
	static public float maxY = 0;

	/// <summary>
	/// Moves one colour along the colors array for every 25 life. For amt 60: A = 2, B = 3, t =
	/// mod(60, 25) / 25 = 0.4. Past the last colour, both indices clamp to the last one.
	/// </summary>
	public Color GetColor(int amt) {
        int colorIndexA = Mathf.Max(Mathf.Clamp(amt / 25, 0, colors.Length - 1), 0);
        int colorIndexB = Mathf.Clamp(colorIndexA + 1, 0, colors.Length - 1);
        return Color.Lerp(colors[colorIndexA], colors[colorIndexB], mod(amt, 25) / 25);
    }

    /// <summary>
    /// Scores below 1000 come from the cache and larger ones are concatenated. The label is hidden
    /// at 0.
    /// </summary>
    public void SetScore(int newScore) {
		gameScore = newScore;
		if (newScore < NUMBER_TEXT.Length) {
			gameScoreText.text = NUMBER_TEXT[newScore];
		} else {
			gameScoreText.text = string.Empty + newScore;
		}
		gameScoreText.enabled = newScore > 0;
	}

    public void SetBallCount(int newCount) {
		ballCount = newCount;
		// Display clamps to 0..999 even though ballCount itself is not clamped.
		ballCountText.text = NUMBER_TEXT[Mathf.Clamp(newCount, 0, NUMBER_TEXT.Length - 1)];
		ballCountText.enabled = newCount > 0;
	}


	/// <summary>
	/// Awake runs before Start, so NUMBER_TEXT exists before OnOpenMenu calls SetBallCount and
	/// SetScore.
	/// </summary>
	void Awake() {
		NUMBER_TEXT = new string[1000];
		for (int i = 0; i < NUMBER_TEXT.Length; i++) {
			NUMBER_TEXT[i] = string.Empty + i;
		}
		ballSpriteContainer = new SpriteRendererContainer(ballSpritePrefab, 20, 20);
		InitPool();
	}

	void Start() {
		Application.targetFrameRate = 60;
		// Dividing by the aspect ratio keeps the visible width at 2 * size * aspect = 5 world
		// units on every screen. The five lanes at x = -2..2 and the ±2.375 clamp in FixedUpdate
		// fit inside that width.
		Camera.main.orthographicSize = 2.5f / ((float)Screen.width / Screen.height);
		UpdateScreenBound();
		OnOpenMenu();
	}

	/// <summary>
	/// Resets play to the menu layout. Every pooled object is moved off-screen and marked free, the
	/// tail, score and pickups are reset, and the ball count goes back to 4.
	/// </summary>
	public void OnOpenMenu() {
		for (int i = 0; i < bricks.Length; i++) {
			bvbBrick brick = bricks[i];
			brick.transform.position = new Vector3(0, -10, 0);
			brick.text.transform.position = new Vector3(0, -10, 0);
			brick.PosY = -10;
		}
		for (int i = 0; i < extraBalls.Length; i++) {
			bvbExtraBall extraBall = extraBalls[i];
			extraBall.transform.position = new Vector3(0, -10, 0);
			extraBall.text.transform.position = new Vector3(0, -10, 0);
			extraBall.PosY = -10;
		}
		for (int i = 0; i < bars.Length; i++) {
			bvbBar bar = bars[i];
			bar.transform.position = new Vector3(-10, 0, 0);
			bar.Alive = false;
		}
		for (int i = 0; i < barLongs.Length; i++) {
			bvbBar bar = barLongs[i];
			bar.transform.position = new Vector3(-10, 0, 0);
			bar.Alive = false;
		}
		for (int i = 0; i < lastWallz.Length; i++){
			lastWallz [i] = wallz [i] = placedWallz [i] = 0;
		}
		tailPlacesIndex = 0;
		ShowTail = 1;
		SetBallCount(4);
		menuHighScoreText.text = "ASDF";
		// The pivot goes back to the origin first, so the start rect is converted to world space
		// from the unmoved camera. LateUpdate adds offset back, so the ball appears where
		// CameraStartRect sits.
		cameraPivot.transform.position = Vector3.zero;
		offset = -Camera.main.ScreenToWorldPoint(CameraStartRect.position); 
		offset.z = 0;
		nextGate = 0;
		SetBallPosition(-offset);
		// Buttons 0, 2 and 4 get fixed ID 4, while 1 and 3 show a random emoji and flag.
		StartIDs[0] = 4;
		StartIDs[1] =Random.Range(0,emojiSkinz.spritez.Length);
		StartIDs[2] = 4;
		StartIDs[3] =Random.Range(0,flagSkinz.spritez.Length);
		StartIDs[4] = 4;

		buttonStart1.sprite = emojiSkinz.spritez [StartIDs [1]];
		buttonStart2.sprite = defaultSprite;
		buttonStart3.sprite = flagSkinz.spritez [StartIDs [3]];
		buttonStart1.transform.position = new Vector3(-0.8f, -offset.y    , 0);
		buttonStart2.transform.position = new Vector3(0, -offset.y        , 0);
		buttonStart3.transform.position = new Vector3(0.8f, -offset.y     , 0);
		buttonStart1.gameObject.SetActive(true);
		buttonStart2.gameObject.SetActive(true);
		buttonStart3.gameObject.SetActive(true);
		// Starting at 1 and stopping before the end skips the first and last labels.
		for(int i=1; i< BallTextStart.Length-1;i++){
			BallTextStart[i].gameObject.SetActive(true);
		}
		InitStartTextPos ();

		SetScore(0);
		// Filling the whole buffer with the start point makes the tail collapse onto the ball, so
		// no stretched segment is drawn on the first frame.
		for (int i = 0; i < tailPlaces.Length; i++) {
			tailPlaces [i] = -offset;
		}
		spriteHeadIndex = 1;
		actualHeadIndex = ballCount - 1;
		int n=GetThemeRandomID();
		for (int i = 0; i < ballCount; i++) {
			spriteIds[i] = n;
		}
		ball.enabled = false;
		grow = 1;


		inputUp = true;
		// Bounds are refreshed before spawnY is set, so spawnY = (int)maxY + 1 starts one row
		// above the screen and nothing spawns until the camera rises.
		UpdateScreenBound();
		spawnY = minBallSpawnY = (int)maxY + 1;
		bvbPopTimer = 0;

		// Equal values make the first FixedUpdate drag zero.
		lastX = currentX = Input.mousePosition.x;
		Highscore = PlayerPrefs.GetInt ("HHH", 0);
		menuHighScoreText.text = string.Empty + Highscore;

		//**THEME FOR MODELS**
		ballSpriteContainer.StartOfFrame();
		for (int i = 0; i < ballCount; i++) {
			SpriteRenderer spriteRenderer = ballSpriteContainer.GetObject();
			spriteRenderer.sprite = GetThemeSprite(n);
			spriteRenderer.color = GetThemeColor(n);
		}
		ballSpriteContainer.EndOfFrame();

	}

	void InitStartTextPos(){
		for (int i = 0; i < BallTextStart.Length; i++)
			BallTextStart [i].transform.position = new Vector3((i - 2) * 0.8f, 0.32f - offset.y, 0);
	}
	
	void SetBallPosition(Vector3 newPos) {
		ball.transform.position = newPos;
		// The count label sits 0.32 above the ball, the same offset LateUpdate uses.
		ballCountText.transform.position = newPos + new Vector3(0, 0.32f, 0);
	}

	/// <summary>
	/// Starts the 0.7 s countdown that Update turns into the RATE or GAME_OVER state. The high
	/// score is saved immediately.
	/// </summary>
	public void OnGameOver() {
		gameOverTime = 0.7f;
		if (gameScore > Highscore){
			PlayerPrefs.SetInt("HHH", gameScore);
			Highscore = gameScore;
		}
	}

	/// <summary>
	/// Acts only from MENU. The button index sets the start x, the theme and the skin set, and
	/// hides that button's label.
	/// </summary>
	public void OnButtonPressed_StartGame(int index) {
		if (GameState.CurrentState == STATE.MENU) {
			themeIndex = index;
			Vector3 startPos = -offset;
			if (index == 0) {
				startPos.x = -1.6f;
			}
			if (index == 1) {
				startPos.x = -0.8f;
			}
			if (index == 2) {
				startPos.x = 0;
			}
			if (index == 3) {
				startPos.x = 0.8f;
			}
			if (index == 4) {
				startPos.x = 1.6f;
			}
			if (index == 1)
				buttonStart1.gameObject.SetActive (false);
			if (index == 2)
				buttonStart2.gameObject.SetActive (false);
			if (index == 3)
				buttonStart3.gameObject.SetActive (false);
			BallTextStart [index].gameObject.SetActive (false);
			int n=StartIDs [themeIndex];

			if (index == 0) {
				customSkinz = animalSkinz;
			}
			if (index == 1) {
				customSkinz = emojiSkinz;
			}
			if (index == 2) {
				customSkinz = null;
			}
			if (index == 3) {
				customSkinz = flagSkinz;
			}
			if (index == 4) {
				customSkinz = foodSkinz;
			}


			// Every tail slot gets the chosen button's sprite ID, so the starting chain looks
			// uniform.
			for (int i = 0; i < ballCount; i++) {
				spriteIds [i] = n;
			}
			ball.spriteRenderer.sprite = GetThemeSprite(n);
			ball.spriteRenderer.color = GetThemeColor(n);
			ball.enabled = true;

			//**THEME FOR MODELS**
			ballSpriteContainer.StartOfFrame();
			for (int i = 0; i < ballCount; i++) {
				SpriteRenderer spriteRenderer = ballSpriteContainer.GetObject();
				spriteRenderer.sprite = GetThemeSprite(n);
				spriteRenderer.color = GetThemeColor(n);
			}
			ballSpriteContainer.EndOfFrame();

			SetBallPosition(startPos);
			// Resetting the buffer to startPos keeps the tail from stretching back to the menu
			// position.
			for (int i = 0; i < tailPlaces.Length; i++) {
				tailPlaces [i] = startPos;
			}

			GameState.SetState(STATE.GAME);
			AudioGun.Shoot(AudioGun.Instance.acButton, 1.0f, 0.8f);
		}
	}

	public void OnButtonPressed_RateGame() {
		if (GameState.CurrentState == STATE.MENU) {
			AudioGun.Shoot(AudioGun.Instance.acButton, 1.0f, 0.8f);
			Application.OpenURL("http://store-link.example/rate");
		}
	}

	public void OnButtonPressed_ResetGame() {
		if (GameState.CurrentState == STATE.GAME_OVER) {
			GameState.SetState(STATE.MENU);
			OnOpenMenu();
			AudioGun.Shoot(AudioGun.Instance.acButton, 1.0f, 0.8f);
		}
	}

	/// <summary>
	/// Lane i sits at x = i - 2 and wall i at x = i - 1.5, between lanes i and i+1. nextMove starts
	/// at 1, so the path moves every second row: 1 to 0 keeps it, then 0 to -1 moves it.
	/// </summary>
	void SpawnRow () {
		for (int i = 0; i < spawnz.Length; i++) {
			spawnz [i] = 1;
		}
		for (int o = 0; o < wallz.Length; o++) {
			wallz [o] = 1;
		}
		spawnz[path] = 0;


		if ((nextMove -= 1) < 0)
		{
			// The walk toward the new lane clears each lane and wall it crosses. From 3 to 1, it
			// clears wall 2, lane 2, wall 1 and lane 1, so an open route always links old and new
			// path.
			int n =path;
			while(n==path)
				n = Random.Range(0,spawnz.Length);

			while (path > n) {
				path--;
				wallz [path] = 0;
				spawnz[path]=0;
			}
			while (path < n) {
				wallz [path] = 0;

				path++;
				spawnz[path]=0;
			}
			nextMove = 1;
		}


		// A free lane gets a brick with life 0..ballCount+39 with chance 0.4 * 0.6 = 24%, and an
		// extra ball with chance 0.6 * 0.3 = 18%. Path lanes only get an extra ball, 10% of the
		// time.
		for (int i = 0; i < spawnz.Length; i++) {
			if (spawnz [i] == 1){
				if(Random.Range(0f,1f) > 0.6f){
					if (Random.Range (0f, 1f) < 0.6f) {
						SpawnBrick(i - 2, spawnY, Random.Range(0,ballCount+40));
					}
				}else
				if (Random.Range (0f, 1f) < 0.3f) {
					SpawnExtraBall(i - 2, spawnY, GetExtraBallNumber());
				}
			}
			else
				if (Random.Range (0f, 1f) < 0.1f) {
					SpawnExtraBall(i - 2, spawnY, GetExtraBallNumber());
				}
		}

		// Each wall not crossed by the path gets a bar 60% of the time.
		for (int i = 0; i < wallz.Length; i++) {
			if (wallz [i] == 1) {
				if (Random.Range (0f, 1f) < 0.6f) {
					SpawnBar(i, spawnY);
				}
			}
		}
	}

	/// <summary>
	/// Integer Random.Range excludes its upper bound. Under 10 balls this gives 1-4. From 10 balls
	/// up, it gives 5-19 one time in ten and 3-7 otherwise.
	/// </summary>
	int GetExtraBallNumber() {
		if (ballCount < 10) {
			return Random.Range(1, 5);
		}
		
		if (Random.Range(0f, 1f) < 0.1f) {
			return Random.Range(5, 20);
		}
		
		return Random.Range(3, 8);
	}

	/// <summary>
	/// Puts a brick in every lane. The rotation puts the path lane at slot 0, for example path 2
	/// gives 2,3,4,0,1. The shuffle only touches slots 1-4, so the path lane always gets the
	/// weakest life range. With 8 balls, that range is 2 to 4.
	/// </summary>
	void SpawnGate() {
		
		for (int i = 0; i < gateLanes.Length; i++) {
			gateLanes[i] = (path + i) % gateLanes.Length;
		}
		for (int i = 1; i < gateLanes.Length; i++) {
			int temp = gateLanes[i];
			int randomIndex = Random.Range(i, gateLanes.Length);
			gateLanes[i] = gateLanes[randomIndex];
			gateLanes[randomIndex] = temp;
		}
		
		for (int i = 0; i < gateLanes.Length; i++) {
			float life = 0;

			if (ballCount < 22) {
				if (i == 0) {
					life = Random.Range (ballCount * 0.25f, ballCount * 0.5f);
				}
				if (i == 1) {
					life = Random.Range (ballCount * 0.95f, ballCount * 1.5f);
				}
				if (i == 2) {
					life = Random.Range (ballCount * 1.25f, ballCount * 1.75f);
				}
				if (i == 3) {
					life =  Random.Range (ballCount * 1.5f, ballCount * 2f);
				}
				if (i == 4) {
					life = Random.Range (ballCount *1.75f,ballCount * 3f);
				}
			}else{
				if (i == 0) {
					life = Random.Range (ballCount * 0.25f, ballCount * 0.75f);
				}
				if (i == 1) {
					life = Random.Range (ballCount * 0.95f, ballCount * 1.5f);
				}
				if (i == 2) {
					life = Random.Range (ballCount * 1.1f, ballCount * 1.3f+10f);
				}
				if (i == 3) {
					life =  Random.Range (ballCount * 1.1f, ballCount * 1.5f+20f);
				}
				if (i == 4) {
					life = Random.Range (ballCount *1.1f,ballCount * 1.7f+30f);
				}
			}
			SpawnBrick(gateLanes[i] - 2, spawnY, (int)life);
		}
		
		// Each wall independently gets a bar 20% of the time.
		for (int i = 0; i < wallz.Length; i++) {
			wallz [i] = (Random.Range (0f, 1f) < 0.2f) ? 1 : 0;
		}
		for (int i = 0; i < wallz.Length; i++) {
			if (wallz [i] == 1) {
				SpawnBar(i, spawnY);
			}
		}
	}


	void SpawnBrick(float x, float y, int life) {
		bvbBrick brick = GetFreshBrick();
		// Life is at least 1 because GetFreshBrick treats Life <= 0 as free, so a zero-life brick
		// would be handed out again at once.
		brick.SetLive(Mathf.Max(life, 1));
		brick.transform.position = new Vector3(x, y, 0);
		brick.text.transform.position = new Vector3(x, y, 0);
		brick.PosY = (int)y;
		SetBrickColor(brick);
	}

	void SpawnExtraBall(float x, float y, int life) {
		bvbExtraBall extraBall = GetFreshExtraBall();
		extraBall.SetLive(life);
		extraBall.transform.position = new Vector3(x, y, 0);
		// The label sits 0.32 above the pickup.
		extraBall.text.transform.position = new Vector3(x, y + 0.32f, 0);
		extraBall.PosY = (int)y;
		extraBall.Alive = true;
		extraBall.SpriteID = GetThemeRandomID();
		extraBall.MySpriteRenderer.sprite = GetThemeSprite(extraBall.SpriteID);
		extraBall.MySpriteRenderer.color = GetThemeColor(extraBall.SpriteID);
	}

	void SpawnBar(int index, float y) {
		placedWallz[index] = 1;
		bvbBar bar;
		// If the previous row placed a bar at this wall, the long bar is used instead.
		if (lastWallz[index] != 1) {
			bar = GetFreshBar();
		} else {
			bar = GetFreshBarLong();
		}
		bar.Alive = true;
		bar.transform.position = new Vector3(index - 1.5f, y, 0);
		bar.PosY = (int)y;
	}

	/// <summary>
	/// Acts only from RATE. Rating stores 1 under the rate flag key and opens the rating page;
	/// either way the state moves on to GAME_OVER.
	/// </summary>
	public void OnRatePressed(bool rate) {
		if (GameState.CurrentState == STATE.RATE) {
			GameState.SetState(STATE.GAME_OVER);
			AudioGun.Shoot(AudioGun.Instance.acButton, 1.0f, 0.8f);
			if (rate) {
				PlayerPrefs.SetInt("RRR", 1);
				Application.OpenURL("http://store-link.example/rate");
			}
		}
	}

	void Update() {
		if (GameState.CurrentState == STATE.GAME) {

			// Editor-only shortcut that adds five balls.
			if (Input.GetKeyDown(KeyCode.R)){
				if (Application.isEditor) {
					SetBallCount(ballCount + 5);
				}
			}

			if (gameOverTime > 0) {
				gameOverTime -= Time.deltaTime;

				// The interstitial shows once per countdown, and only for scores over 5.
				// showAdOnce is rearmed only on the GAME_OVER branch.
				if(gameOverTime<0.2f){
					if(showAdOnce){
						if (gameScore > 5) {
							ShowInterstitial ();
						}
						showAdOnce=false;
					}
				}
				if (gameOverTime <= 0) {
					gameOverHighScoreText.text = string.Empty + Highscore;
					gameOverScoreText.text = string.Empty + gameScore;
					// The flag defaults to 1, so the rating screen appears only after 0 has been
					// stored. It also needs a score over 42 and shows at most once per session.
					if (PlayerPrefs.GetInt ("RRR", 1) == 0 && showOnce && gameScore > 42) {
						GameState.SetState (STATE.RATE);
						showOnce = false;
					} else {
						showAdOnce=true;
						GameState.SetState (STATE.GAME_OVER);
					}
				}
			}
			// Several rows may spawn in one frame if the camera jumped. Before each row, objects
			// below minY are freed so the pools can reuse them.
			while (spawnY <= (int)maxY) {
				for (int i = 0; i < lastWallz.Length; i++){
					lastWallz[i] = placedWallz[i];
				}
				for (int i = 0; i < placedWallz.Length; i++){
					placedWallz[i] = 0;
				}

				for (int i = 0; i < bricks.Length; i++) {
					if (bricks[i].PosY < minY) bricks[i].Life = 0;
				}
				for (int i = 0; i < extraBalls.Length; i++) {
					if (extraBalls[i].PosY < minY) extraBalls[i].Alive = false;
				}
				for (int i = 0; i < bars.Length; i++) {
					if (bars[i].PosY < minY) bars[i].Alive = false;
				}
				for (int i = 0; i < barLongs.Length; i++) {
					if (barLongs[i].PosY < minY) barLongs[i].Alive = false;
				}

				nextGate--;
				if (nextGate <= 0) {
					SpawnGate();
					// The next gate comes after minBallSpawnY + 2 to + 7 rows.
					nextGate = minBallSpawnY + 2 + Random.Range(0, 6);
				} else {
					SpawnRow();
				}
				spawnY++;
			}


			Cursor.visible = !Input.GetMouseButton(0);
			if (Input.GetMouseButton(0)) {
				currentX = Input.mousePosition.x;
				// On the first pressed frame lastX snaps to currentX, so pressing at a new spot
				// does not teleport the ball.
				lastX = (inputUp) ? currentX : lastX;
				inputUp = false;
			} else {
				inputUp = true;
			}
			if (Input.GetKeyDown(KeyCode.Space)) {
				shockWave.Play();
			}
		}
		// These run in every state, so changes in resolution or orientation are picked up each
		// frame.
		Camera.main.orthographicSize = 2.5f / ((float)Screen.width / Screen.height);
		UpdateScreenBound();
	}

	public void IncreaseActualHeadIndex () {
		actualHeadIndex = (int)mod(actualHeadIndex + 1, spriteIds.Length);
	}

	/// <summary>
	/// Movement stops outside GAME and during the game-over countdown. Dragging 108 px on a 1080 px
	/// screen moves 0.5 units, because the view is 5 units wide. Speed is 2.5 + 0.003 * score,
	/// reaching the cap of 4 at score 500.
	/// </summary>
	void FixedUpdate() {
		if (GameState.CurrentState != STATE.GAME || gameOverTime > 0) {
			return;
		}
		float dist=((currentX - lastX)/Screen.width)*5;
		lastX = currentX;
		float speed =  Mathf.Clamp(2.5f + 0.03f * (gameScore / 10f), 2.5f, 4);
		Vector2 newPos = ball.rigidBody2d.position;
		newPos.y = newPos.y +  Time.fixedDeltaTime * speed;
		newPos.x = newPos.x + dist;
		newPos.x = Mathf.Clamp(newPos.x, -2.375f, 2.375f);

		ball.rigidBody2d.MovePosition(newPos);
	}

	/// <summary>
	/// Floored modulo with the sign of b: mod(-1, 1024) = 1023, where % would give -1. This is what
	/// lets ring-buffer indices step backwards.
	/// </summary>
	float mod(float a, float b) {
		return a - b * Mathf.Floor(a / b);
	}

	/// <summary>
	/// The camera follows only the ball's height. A new tail point is stored after the ball moves
	/// more than about 0.003 units. Walking back from the newest point, a sprite is placed every
	/// 0.25 units of path, with the first gap scaled by bvbPopTimer or grow.
	/// </summary>
	void LateUpdate() {
		if (ColorPreview != null) {
			ColorPreview.color = GetColor(previewInt);
		}

		ballSpriteContainer.StartOfFrame();
		for (int i = 0; i < extraBalls.Length; i++) {
			if (extraBalls[i].AnimationTime < 1) {
				extraBalls[i].UpdateAnimation();
			}
		}

		if (GameState.CurrentState == STATE.GAME) {

		var newCameraPos = (Vector3)ball.rigidBody2d.position;
		newCameraPos.x = 0;
		cameraPivot.position = newCameraPos + offset;

		Vector2 p1 = ball.rigidBody2d.position;
		Vector2 p0 = tailPlaces[tailPlacesIndex];

		if ((p1 - p0).sqrMagnitude > 0.00001f) {
			tailPlacesIndex = (tailPlacesIndex + 1) % tailPlaces.Length;
			tailPlaces[tailPlacesIndex] = ball.rigidBody2d.position;
		}

		Vector2 p0prev = tailPlaces[tailPlacesIndex];
			float popValue = bvbPopTimer * 0.25f;
		int showTailIndex = ballCount - 1;

		// An extra ball starts growing only when none is in progress. Growth at 15 per second
		// takes about 0.07 s. A shrink happens at once.
		if (ShowTail < showTailIndex && grow >= 1) {
			grow = 0;
		}
		if (ShowTail > showTailIndex) {
			ShowTail = showTailIndex;
			grow = 1;
		}
		int anAddition = 0;
		if (grow < 1) {
			grow = Mathf.Clamp01(grow + Time.deltaTime * 15);
			popValue = grow * 0.25f;
			// On the completing frame, anAddition = -1 cancels the increments just made, so that
			// frame draws the old count and sprite indices.
			if (grow >= 1) {
				ShowTail ++;
				spriteHeadIndex ++;
				anAddition = -1;
			}
		}
			showTailIndex = ShowTail + anAddition;
		bool broken = false;
		int count = 0;
		int bcount = 0;
		int spid = 0;
		Vector3 newCountPos = Vector3.zero;
		bool foundNewPos = false;
		while (!broken && showTailIndex >= 0) {
			count ++;
			int p0i = (int)mod(tailPlacesIndex - count, tailPlaces.Length);
			Vector2 p1i = tailPlaces[p0i];
			Vector2 div = p1i - p0prev;
			float distance = div.magnitude;
			// Stops after wrapping the whole buffer, so 1024 stored points bound the tail length.
			if (p0i == tailPlacesIndex) {
				break;
			}
			int spi = spriteHeadIndex + 1 + anAddition;
			ball.spriteRenderer.sprite = GetThemeSprite(spriteIds[(int)mod(spi, spriteIds.Length)]);
			ball.spriteRenderer.color = GetThemeColor(spriteIds[(int)mod(spi, spriteIds.Length)]);


			// A segment shorter than the remaining gap is used up, and the rest of the gap carries
			// into the next segment.
			if (distance < popValue) {
					popValue -= distance;
					p0prev = p1i;
			} else {
					while (distance >= popValue) {
					distance -= popValue;
					p0prev += div.normalized * popValue;
					SpriteRenderer spriteRenderer = ballSpriteContainer.GetObject();
							// Tail sprite k uses spriteIds[spriteHeadIndex - k + anAddition],
							// wrapped with mod.
							int spInd = spriteHeadIndex - bcount + anAddition;
							spriteRenderer.sprite = GetThemeSprite(spriteIds[(int)mod(spInd, spriteIds.Length)]);
							spriteRenderer.color = GetThemeColor(spriteIds[(int)mod(spInd, spriteIds.Length)]);
					spriteRenderer.transform.position = p0prev;
							bcount ++;
							if (!foundNewPos) {
								newCountPos = p0prev;
								foundNewPos = true;
							}
								// Sprites stop below the screen or once showTailIndex + 1 have
								// been placed.
								if (p0prev.y < minY) {
									broken = true;
									break;
								}
							popValue = 0.25f;
							if (++spid > showTailIndex) {
									broken = true;
									break;
							}
			        }
            }
		}

			if (showTailIndex > 0) {
				if (p1.y < 2) {
					SpriteRenderer spriteRenderer = ballSpriteContainer.GetObject();
					spriteRenderer.transform.position = p0prev;
				}
			}
			if (bvbPopTimer > 0) {
				ballCountText.transform.position = newCountPos + new Vector3(0, 0.32f, 0);
			} else {
				ballCountText.transform.position = ball.transform.position + new Vector3(0, 0.32f, 0);
			}
		}
		ballSpriteContainer.EndOfFrame();
	}

	/// <summary>
	/// Thirty of each pooled object and ten of each particle effect are created up front.
	/// </summary>
	void InitPool() {
		bricks = new bvbBrick[30];
		for (int i = 0; i < bricks.Length; i++) {
			bricks[i] = MakeBrick();
		}
		extraBalls = new bvbExtraBall[30];
		for (int i = 0; i < extraBalls.Length; i++) {
			extraBalls[i] = MakeExtraBall();
		}
		bars = new bvbBar[30];
		for (int i = 0; i < bars.Length; i++) {
			bars[i] = MakeBar();
		}
		barLongs = new bvbBar[30];
		for (int i = 0; i < barLongs.Length; i++) {
			barLongs[i] = MakeBarLong();
		}

		explodeContainer = new psContainer(explodePrefab, 10);
		emojiExplodeContainer = new psContainer(emojiExplodePrefab, 10);
		flagExplodeContainer = new psContainer(flagExplodePrefab, 10);
		brickExplodeContainer = new psContainer(brickExplodePrefab, 10);
	}

	/// <summary>
	/// Returns the first free pickup; if none is free, the array is copied into one a single slot
	/// longer. The caller must mark the result alive, or the next call returns it again.
	/// </summary>
	bvbExtraBall GetFreshExtraBall() {
		for (int i = 0; i < extraBalls.Length; i++) {
			if (!extraBalls[i].Alive) return extraBalls[i];
		}
		int newLength = extraBalls.Length;
		bvbExtraBall[] newExtraBalls = new bvbExtraBall[newLength + 1];
		bvbExtraBall newExtraBall  = newExtraBalls[newLength] = MakeExtraBall();
		for (int i = 0; i < newLength; i++) {
			newExtraBalls[i] = extraBalls[i];
		}
		extraBalls = newExtraBalls;
		return newExtraBall;
	}

	bvbBrick GetFreshBrick() {
		for (int i = 0; i < bricks.Length; i++) {
			// Bricks count as free when Life is 0 or less rather than through an Alive flag.
			if (bricks[i].Life <= 0) return bricks[i];
		}
		int newLength = bricks.Length;
		bvbBrick[] newBricks = new bvbBrick[newLength + 1];
		bvbBrick newBrick  = newBricks[newLength] = MakeBrick();
		for (int i = 0; i < newLength; i++) {
			newBricks[i] = bricks[i];
		}
		bricks = newBricks;
		return newBrick;
	}

	public void SetBrickColor(bvbBrick brick) {
		brick.spriteRenderer.color = GetColor(brick.Life);
	}

	bvbBar GetFreshBar() {
		for (int i = 0; i < bars.Length; i++) {
			if (!bars[i].Alive) return bars[i];
		}
		int newLength = bars.Length;
		bvbBar[] newBars = new bvbBar[newLength + 1];
		bvbBar newBar  = newBars[newLength] = MakeBar();
		for (int i = 0; i < newLength; i++) {
			newBars[i] = bars[i];
		}
		bars = newBars;
		return newBar;
	}

	bvbBar GetFreshBarLong() {
		for (int i = 0; i < barLongs.Length; i++) {
			if (!barLongs[i].Alive) return barLongs[i];
		}
		int newLength = barLongs.Length;
		bvbBar[] newBarLongs = new bvbBar[newLength + 1];
		bvbBar newBarLong = newBarLongs[newLength] = MakeBarLong();
		for (int i = 0; i < newLength; i++) {
			newBarLongs[i] = barLongs[i];
		}
		barLongs = newBarLongs;
		return newBarLong;
	}

	bvbExtraBall MakeExtraBall() {
		bvbExtraBall newExtraBall = Instantiate(extraBallPrefab);
		newExtraBall.text = Instantiate(extraBallTextPrefab);
		// The label is re-parented to the template label's parent, so it lives in the same UI
		// hierarchy.
		newExtraBall.text.transform.SetParent(extraBallTextPrefab.transform.parent);
		return newExtraBall;
	}

	bvbBrick MakeBrick() {
		bvbBrick newBrick = Instantiate(brickPrefab);
		newBrick.text = Instantiate(brickTextPrefab);
		newBrick.text.transform.SetParent(brickTextPrefab.transform.parent);
		return newBrick;
	}

	bvbBar MakeBar() {
		return Instantiate(barPrefab);
	}

	bvbBar MakeBarLong() {
		return Instantiate(barLongPrefab);
	}

	/// <summary>
	/// Projects the four screen corners onto the z = 0 plane, then pads x by 0.5 and y by 0.7.
	/// Update frees objects below minY and spawns rows up to maxY.
	/// </summary>
	void UpdateScreenBound() {
		Vector3 [] edgePoints = {
			new Vector3(0, 0),
			new Vector3(Screen.width, 0),
			new Vector3(Screen.width, Screen.height),
			new Vector3(0, Screen.height),
		};
		minX = float.MaxValue;
		maxX = float.MinValue;
		minY = float.MaxValue;
		maxY = float.MinValue;
		Plane plane = new Plane(Vector3.back, Vector3.zero);
		for (int i = 0; i < edgePoints.Length; i++) {
			float dist;
			Ray ray = Camera.main.ScreenPointToRay(edgePoints[i]);
			plane.Raycast(ray, out dist);
			Vector3 coord = ray.GetPoint(dist);
			minX = Mathf.Min(minX, coord.x);
			maxX = Mathf.Max(maxX, coord.x);
			minY = Mathf.Min(minY, coord.y);
			maxY = Mathf.Max(maxY, coord.y);
		}
		minX -= 0.5f;
		maxX += 0.5f;
		minY -= 0.7f;
		maxY += 0.7f;

	}



	public void ShowInterstitial()    {
		// Calls a Java method named ShowInterstitial on the current Android activity through
		// Unity's Android Java bridge.
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");  
		activity.Call("ShowInterstitial");
	}
}
