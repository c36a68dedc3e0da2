// The scenes of the game as the scripts expect them (their GetComponent, GameObject.Find and public fields say
// where each part sits): scene 0 "Loading", scene 1 "Game". Built in code with blank placeholder art.
using UnityEngine;

/// <summary>
/// Builds the scenes named Loading and Game as plain object graphs. Each method creates
/// GameObjects, adds the scripts' components and fills their public fields, so every reference a
/// script reads is set here. Game builds the audio objects, the spawn lanes, the player with its
/// managers, the two cameras and the other rider before the Game object, because the Game object's
/// components are wired to those.
/// </summary>
static class GameScene
{
	/// <summary>
	/// Lanes puts lane i at x = (i - 1) * LANE, so the three lanes sit at x -1.2, 0 and 1.2, with
	/// index 0 on the left.
	/// </summary>
	public const float LANE = 1.2f;			// metres between the lanes of the road
	public const float PICKUP_LINE = 45f;	// where pickups, ramps and coins come onto the road
	public const float CAR_LINE = 50f;		// where cars do
	public const float NPC_LINE = 30f;		// where the other rider does

	/// <summary>
	/// Art.Anim pairs clips[i] with clipLengths[i], so the two arrays must keep the same length and
	/// order. Both hold 14 entries, and a shorter clipLengths would throw IndexOutOfRangeException.
	/// </summary>
	static readonly string[] clips = {
		AnimationController.IDLE, AnimationController.BOOST_BEGIN, AnimationController.BOOST, AnimationController.BOOST_END,
		AnimationController.HIGHCHAIR_BEGIN, AnimationController.HIGHCHAIR, AnimationController.HIGHCHAIR_END,
		AnimationController.DRIFT_L_BEGIN, AnimationController.DRIFT_L, AnimationController.DRIFT_L_END,
		AnimationController.DRIFT_R_BEGIN, AnimationController.DRIFT_R, AnimationController.DRIFT_R_END, AnimationController.RAMP_JUMP };
	/// <summary>
	/// Read against clips: IDLE lasts 1 s, BOOST_BEGIN 0.5 s, each drift begin and end clip 0.4 s,
	/// and RAMP_JUMP, the last entry, 1.2 s.
	/// </summary>
	static readonly float[] clipLengths = { 1f, 0.5f, 1f, 0.5f, 0.5f, 1f, 0.5f, 0.4f, 0.8f, 0.4f, 0.4f, 0.8f, 0.4f, 1.2f };

	/// <summary>
	/// Scene 0 holds one object. Its skin carries the custom styles MiddleCenter, MiddleRight and
	/// MiddleLeft, the same three the menu's skinLoading gets in the Game scene.
	/// </summary>
	public static void Loading()
	{
		Loading loading = new GameObject("Loading").AddComponent<Loading>();
		loading.mySkin = Art.Skin("LoadingSkin", "MiddleCenter", "MiddleRight", "MiddleLeft");
		loading.bg = Art.Tex("bg", 1024, 768);
	}

	public static void Game()
	{
		// sound first: Menu.Awake starts the menu music
		GameObject bgmGo = new GameObject("BGM");
		// The music script and its AudioSource share one object, as do the effects script and its
		// source; Menu is given both sources further down.
		BGM bgm = bgmGo.AddComponent<BGM>();
		AudioSource bgmSource = bgmGo.AddComponent<AudioSource>();
		bgm.menuClip = Art.Clip("menuClip");
		bgm.gameClip = Art.Clip("gameClip");
		GameObject sfxGo = new GameObject("SFX");
		SFX sfx = sfxGo.AddComponent<SFX>();
		AudioSource sfxSource = sfxGo.AddComponent<AudioSource>();
		// Seven start clips, each named after the SFX.SFXType member whose value is the index, so
		// the placeholders can be told apart by name. An index with no member would be named by
		// its number instead.
		sfx.motorStart = new AudioClip[7];
		for (int i = 0; i < sfx.motorStart.Length; i++) sfx.motorStart[i] = Art.Clip(((SFX.SFXType)i).ToString());

		// the road's lanes, where things come onto it
		Transform points = new GameObject("SpawnPoints").transform;
		// Each call makes three lane points under SpawnPoints at one depth: pickups at z 45, cars
		// at z 50 and the other rider at z 30.
		GameObject[] pickupLanes = Lanes("PickupLane", points, PICKUP_LINE);
		GameObject[] carLanes = Lanes("CarLane", points, CAR_LINE);
		GameObject[] npcLanes = Lanes("NPCLane", points, NPC_LINE);
		// the wheel on fire takes the place of a coin layout: its spawn point by SpawnManager's coin position ids
		GameObject left = pickupLanes[0], middle = pickupLanes[1], right = pickupLanes[2];
		// The ten entries cover coin position ids 0 to 9. For example, id 0 gives the middle lane,
		// 1 the left, 2 the right, and ids 6 and 7 both give the middle.
		GameObject[] byCoinId = { middle, left, right, middle, left, right, middle, middle, left, right };

		// Player puts every road manager on the player object itself, so the lines below and Npc
		// reach them through player.GetComponent.
		GameObject player = Player(pickupLanes, carLanes, byCoinId);
		MotorcycleController mc = player.GetComponent<MotorcycleController>();

		GameObject cameraGo = new GameObject("Main Camera");
		cameraGo.tag = "MainCamera";
		cameraGo.AddComponent<Camera>().far = 60f;
		CameraController cameraController = cameraGo.AddComponent<CameraController>();
		cameraController.target = player.transform;
		// The link runs both ways: the controller follows the player's transform, and the
		// motorcycle holds the controller.
		mc.cameraController = cameraController;

		GameObject menuCamera = new GameObject("Menu Camera");
		menuCamera.AddComponent<Camera>();
		// The menu model hangs under the menu camera, 3 units along z. Its renderer starts with
		// Skin1Hi, and ScreenCustom receives it below together with the six high materials.
		GameObject skinModel = Art.Go("SkinModel", menuCamera.transform, new Vector3(0, 0, 3));
		MeshRenderer hi = skinModel.AddComponent<MeshRenderer>();
		hi.sharedMaterial = Art.Mat("Skin1Hi");

		// Npc must come after Player, because it reads the player's RampManager, CarManager and
		// SpawnManager and hands itself to that SpawnManager.
		NPCController npc = Npc(mc, player, npcLanes);

		GameObject game = new GameObject("Game");
		Game g = game.AddComponent<Game>();
		// the achievements are read (with the saved server version) before Menu.Start asks the server
		game.AddComponent<AchievementManager>();
		Menu menu = game.AddComponent<Menu>();
		ServerManager server = game.AddComponent<ServerManager>();
		IngameMessage ingameMessage = game.AddComponent<IngameMessage>();
		ScreenCustom custom = game.AddComponent<ScreenCustom>();
		ScrollingList list = game.AddComponent<ScrollingList>();
		HUD hud = game.AddComponent<HUD>();
		TimeOver timeOver = game.AddComponent<TimeOver>();
		Achievement achievement = game.AddComponent<Achievement>();
		MessageBox messageBox = game.AddComponent<MessageBox>();
		ScreenLeaderboard leaderboard = game.AddComponent<ScreenLeaderboard>();
		ScreenInviteFriend invite = game.AddComponent<ScreenInviteFriend>();
		GuiFPS fps = game.AddComponent<GuiFPS>();
		FacebookTaskWrapper fb = game.AddComponent<FacebookTaskWrapper>();
		FileInspector inspector = game.AddComponent<FileInspector>();
		FacebookFriendImageHandler images = game.AddComponent<FacebookFriendImageHandler>();
		game.AddComponent<AppVersion>();
		game.AddComponent<AdsHandler>();

		// These give Game the same instances the player and the other rider use.
		// animationController is the player's rider, not the other rider's.
		g.spawnManager = player.GetComponent<SpawnManager>();
		g.mc = mc;
		g.fmm = player.GetComponent<FreeMovementMotor>();
		g.player = player;
		g.animationController = mc.animationController;
		g.npcController = npc;
		g.ingameMessage = ingameMessage;
		// The AchievementManager is not kept in a variable, so the other rider and ServerManager
		// both fetch the one instance from the Game object.
		npc.am = game.GetComponent<AchievementManager>();
		server.am = game.GetComponent<AchievementManager>();

		menu.gameCameras = new GameObject[] { cameraGo };
		menu.menuCameras = new GameObject[] { menuCamera };
		menu.cornerBanner = Art.Tex("cornerBanner", 300, 120);
		menu.blackBG = Art.Tex("blackBG");
		menu.blackSolid = Art.Tex("blackSolid");
		menu.bottomStrip = Art.Tex("bottomStrip", 1024, 60);
		menu.bgTouchToStart = Art.Tex("bgTouchToStart", 1024, 768);
		menu.imgPause = Art.Tex("imgPause", 80, 80);
		menu.imgHowToPlay = Art.Tex("imgHowToPlay", 800, 500);
		menu.imgHowToPlay2 = Art.Tex("imgHowToPlay2", 800, 500);
		menu.imgModeButtons = Art.Tex("imgModeButtons", 445, 207);
		// A skin given no style names still gets blank backgrounds for its button, label, box,
		// slider and scrollbar styles from Art.Skin.
		menu.mySkin = Art.Skin("mySkin");
		menu.mainMenuSkin = Art.Skin("mainMenuSkin", "TTxRevolutionVersion");
		menu.skinLoading = Art.Skin("skinLoading", "MiddleCenter", "MiddleRight", "MiddleLeft");
		menu.skinHowToPlay = Art.Skin("skinHowToPlay", "HelpNext", "HelpPrev");
		menu.skinBlackButton = Art.Skin("skinBlackButton");
		menu.skinSettings = Art.Skin("skinSettings");
		menu.skinChooseMode = Art.Skin("skinChooseMode", "Classic", "Stunt", "InviteFriend");
		menu.skinFileInspector = Art.Skin("skinFileInspector");
		menu.soundBGMSource = bgmSource;
		menu.soundFXSource = sfxSource;

		ingameMessage.bgInfo = Art.Tex("bgInfo", 600, 100);
		ingameMessage.signs = Art.Tex("signs", 128, 64);
		ingameMessage.skin = Art.Skin("ingameMessageSkin");

		custom.modelTransform = skinModel.transform;
		custom.hiMeshRenderer = hi;
		// Art.Mats names these SkinHi1 to SkinHi6 (and SkinLo1 to SkinLo6 below), six apiece, as
		// many as the list's six skin images.
		custom.hiMaterials = Art.Mats("SkinHi", 6);
		// This needs Player to have set mc.model to the rider's object first, since the renderer
		// is looked up there.
		custom.loMeshRenderer = mc.model.GetComponent<SkinnedMeshRenderer>();	// the rider's animated model
		custom.loMaterials = Art.Mats("SkinLo", 6);
		custom.frame = Art.Tex("frame", 1024, 768);
		custom.info = Art.Tex("info", 600, 400);
		custom.mySkin = Art.Skin("customSkin", ScreenCustom.GUISKIN_BALANCE_LABEL, "Facebook");
		custom.buttonSkin = Art.Skin("customButtonSkin");
		custom.settingSkin = Art.Skin("customSettingSkin");
		// ScreenCustom and ScreenInviteFriend start disabled, while the other components on the
		// Game object start enabled.
		custom.enabled = false;

		// The six MotorSkin styles run parallel to the six images below.
		list.mySkin = Art.Skin("skinList", "MotorSkin01", "MotorSkin02", "MotorSkin03", "MotorSkin04", "MotorSkin05", "MotorSkin06", "Arrow Up", "Arrow Down", "TextMiddleCenter");
		list.images = new Texture2D[6];
		// "MotorSkin0" + (i + 1) yields MotorSkin01 to MotorSkin06. The fixed 0 would turn a tenth
		// image into MotorSkin010.
		for (int i = 0; i < list.images.Length; i++) list.images[i] = Art.Tex("MotorSkin0" + (i + 1), 180, 160);
		// Three of the six images show at a time.
		list.numDisplayImages = 3;
		list.imgLock = Art.Tex("imgLock", 80, 80);
		list.arrowUp = Art.Tex("arrowUp", 100, 50);
		list.arrowDown = Art.Tex("arrowDown", 100, 50);
		list.imgUse = Art.Tex("imgUse", 60, 40);
		list.imgTTx = Art.Tex("imgTTx", 300, 40);

		hud.mySkin = Art.Skin("hudSkin", "TextMiddleCenter");
		hud.imgStuntHUD = Art.Tex("imgStuntHUD", 320, 160);
		hud.imgCooldownCircle = Art.Tex("imgCooldownCircle", 160, 160);

		timeOver.mySkin = Art.Skin("timeOverSkin", "Small");
		timeOver.buttonSkin = Art.Skin("timeOverButtonSkin", "Facebook");
		timeOver.blackBG = Art.Tex("blackBG");
		timeOver.bg = Art.Tex("timeOverBG", 800, 600);
		timeOver.imgTextTimeOver = Art.Tex("imgTextTimeOver", 200, 60);
		// This medal texture is 48 pixels square. Achievement gets a separate 100-pixel texture
		// under the same name.
		timeOver.medalIcon = Art.Tex("medalIcon", 48, 48);

		achievement.mySkin = Art.Skin("achievementSkin", "MiddleLeftGrey", "Small", "SmallGrey");
		achievement.buttonSkin = Art.Skin("achievementButtonSkin");
		achievement.medalIcon = Art.Tex("medalIcon", 100, 100);
		achievement.lockIcon = Art.Tex("lockIcon", 100, 100);

		messageBox.mySkin = Art.Skin("messageBoxSkin", "MessageContent");
		messageBox.bg = Art.Tex("messageBoxBG", 600, 400);
		messageBox.fullscreenBG = Art.Tex("fullscreenBG");

		leaderboard.bg = Art.Tex("leaderboardBG", 800, 700);
		leaderboard.recordBG = Art.Tex("recordBG", 400, 60);
		leaderboard.myselfBG = Art.Tex("myselfBG", 400, 60);
		leaderboard.imgTextLeaderboard = Art.Tex("imgTextLeaderboard", 250, 60);
		leaderboard.skinTimeOver = Art.Skin("leaderboardSkin", "MiddleCenter", "MiddleRight", "MiddleLeft", "LBHeader", "LBMiddleCenter", "LBMiddleLeft", "LBMiddleRight");
		leaderboard.skinButton = Art.Skin("leaderboardButtonSkin");
		// The leaderboard and the invite screen share one FacebookFriendImageHandler, and the
		// invite screen uses the same FacebookTaskWrapper that sits on the Game object.
		leaderboard.ffiHandler = images;

		invite.skin = Art.Skin("inviteSkin");
		invite.bg = Art.Tex("inviteBG", 500, 650);
		invite.fb = fb;
		invite.ffiHandler = images;
		invite.enabled = false;

		fps.skin = Art.Skin("fpsSkin");
		fb.skin = Art.Skin("facebookSkin");
		inspector.skin = Art.Skin("fileInspectorSkin");
	}

	static GameObject[] Lanes(string name, Transform parent, float z)
	{
		// The objects are named name0 to name2, all at depth z: i = 0 gives x -1.2, i = 1 gives 0
		// and i = 2 gives 1.2.
		GameObject[] lanes = new GameObject[3];
		for (int i = 0; i < 3; i++) lanes[i] = Art.Go(name + i, parent, new Vector3((i - 1) * LANE, 0, z));
		return lanes;
	}

	static GameObject Player(GameObject[] pickupLanes, GameObject[] carLanes, GameObject[] byCoinId)
	{
		GameObject player = new GameObject("Player");
		MotorcycleController mc = player.AddComponent<MotorcycleController>();
		player.AddComponent<FreeMovementMotor>();
		BoxCollider box = player.AddComponent<BoxCollider>();
		// The collider is 0.5 wide, 1 high and 1.5 long. Its centre is raised by half the height
		// so its bottom lies at the player's origin.
		box.center = new Vector3(0, 0.5f, 0);
		box.size = new Vector3(0.5f, 1f, 1.5f);
		player.AddComponent<Rigidbody>();
		TileManager tiles = player.AddComponent<TileManager>();
		CarManager cars = player.AddComponent<CarManager>();
		SpawnManager spawn = player.AddComponent<SpawnManager>();
		OilManager oil = player.AddComponent<OilManager>();
		CoinManager coins = player.AddComponent<CoinManager>();
		WheelOnFireManager wheelOnFire = player.AddComponent<WheelOnFireManager>();
		RampManager ramps = player.AddComponent<RampManager>();
		CoinOnRampManager coinsOnRamps = player.AddComponent<CoinOnRampManager>();

		// This is the player's own rider model, marked as the player. The motorcycle keeps both
		// its AnimationController and its transform.
		AnimationController anim = Rider("Model", player.transform, "Skin1Lo", mc, true);
		mc.animationController = anim;
		mc.model = anim.transform;

		// Each season has an A tile, which gets a TilePlan, and a B tile, which gets only the
		// billboard handler.
		tiles.springTemplates = new GameObject[] { Tile("SpringTileA", true), Tile("SpringTileB", false) };
		tiles.summerTemplates = new GameObject[] { Tile("SummerTileA", true), Tile("SummerTileB", false) };
		tiles.winterTemplates = new GameObject[] { Tile("WinterTileA", true), Tile("WinterTileB", false) };
		// The first tile's transform sits 10 units behind the origin on z, with no parent.
		tiles.tileInitialTransform = Art.Go("TileStart", null, new Vector3(0, 0, -10)).transform;
		tiles.tileSize = new Vector2(10, 30);
		tiles.lights = new Light[] { new GameObject("Sun").AddComponent<Light>(), new GameObject("Fill Light").AddComponent<Light>() };
		tiles.rain = new GameObject("Rain");

		cars.templates = new GameObject[] { Car("CarRed"), Car("CarBlue") };
		// Cars come in at the three car lanes, in left, middle, right order.
		cars.spawnPoints = new Transform[] { carLanes[0].transform, carLanes[1].transform, carLanes[2].transform };
		cars.rampManager = ramps;
		spawn.mc = mc;

		oil.template = Pickup<Oil>("Oil");
		// Oil can appear in any of the three pickup lanes, while loose coins appear only in the
		// middle one, 30 at a time. The ramp coins reuse the coin template, 9 of them over all
		// three lanes.
		oil.spawnPoints = pickupLanes;
		coins.template = Pickup<Coin>("Coin");
		coins.numInstances = 30;
		coins.spawnPoints = new GameObject[] { pickupLanes[1] };
		coinsOnRamps.template = coins.template;
		coinsOnRamps.numInstances = 9;
		coinsOnRamps.spawnPoints = pickupLanes;
		// The ramp is 1.2 wide (one LANE), 0.5 high and 3 long, with three copies spread over the
		// pickup lanes.
		ramps.template = Art.Box("Ramp", null, Vector3.zero, new Vector3(1.2f, 0.5f, 3f));
		Host.Prefab(ramps.template);
		ramps.numInstances = 3;
		ramps.spawnPoints = pickupLanes;

		GameObject fire = Art.Box("WheelOnFire", null, Vector3.zero, Vector3.one);
		WheelOnFire wof = fire.AddComponent<WheelOnFire>();
		// The flames emitter sits on a child object at the box's origin.
		wof.emitter_optimizable = Art.Go("Flames", fire.transform, Vector3.zero).AddComponent<ParticleEmitter>();
		Host.Prefab(fire);
		wheelOnFire.template = fire;
		wheelOnFire.numInstances = 2;
		// Indexing these spawn points by coin position id puts a wheel on fire where that coin
		// layout would go.
		wheelOnFire.spawnPoints = byCoinId;
		return player;
	}

	// a rider's model: its clips and the AnimationController that plays them
	static AnimationController Rider(string name, Transform parent, string skin, MotorcycleController mc, bool isPlayer)
	{
		// The model gets a SkinnedMeshRenderer with a material named after the skin, plus the
		// clips above. Only IDLE, BOOST, HIGHCHAIR, DRIFT_L and DRIFT_R loop, so the begin and end
		// clips and RAMP_JUMP play once.
		GameObject model = Art.Go(name, parent, Vector3.zero);
		model.AddComponent<SkinnedMeshRenderer>().sharedMaterial = Art.Mat(skin);
		Art.Anim(model, clips, clipLengths, AnimationController.IDLE, AnimationController.BOOST, AnimationController.HIGHCHAIR, AnimationController.DRIFT_L, AnimationController.DRIFT_R);
		AnimationController anim = model.AddComponent<AnimationController>();
		anim.isPlayer = isPlayer;
		// Both riders get the player's MotorcycleController, since Npc passes the same mc.
		anim.mc = mc;
		return anim;
	}

	/// <summary>
	/// Builds a unit box carrying one pickup component T; the same helper makes the oil and coin
	/// templates.
	/// </summary>
	static GameObject Pickup<T>(string name) where T : Pickup, new()
	{
		GameObject go = Art.Box(name, null, Vector3.zero, Vector3.one);
		go.AddComponent<T>();
		Host.Prefab(go);
		return go;
	}

	static GameObject Car(string name)
	{
		// Car boxes are 1 wide, 1.5 high and 2.5 long, and carry a Car component.
		GameObject go = Art.Box(name, null, Vector3.zero, new Vector3(1f, 1.5f, 2.5f));
		go.AddComponent<Car>();
		Host.Prefab(go);
		return go;
	}

	// a road tile with its ads billboards; the A kind plans its scenery, the B kind only shows ads
	static GameObject Tile(string name, bool planned)
	{
		GameObject tile = new GameObject(name);
		// Both tile kinds get left and right billboards at x -4 and 4, 10 along the tile; only the
		// component holding them differs.
		GameObject adsLeft = Art.Go("AdsLeft", tile.transform, new Vector3(-4, 0, 10));
		GameObject adsRight = Art.Go("AdsRight", tile.transform, new Vector3(4, 0, 10));
		if (planned)
		{
			TilePlan plan = tile.AddComponent<TilePlan>();
			plan.adsLeft = adsLeft;
			plan.adsRight = adsRight;
			plan.hiddenObjects = new GameObject[] { Art.Go("Kiosk", tile.transform, new Vector3(-4, 0, 20)) };
			plan.randomHiddenObjects = new GameObject[] { Art.Go("Tree", tile.transform, new Vector3(4, 0, 5)), Art.Go("Fence", tile.transform, new Vector3(-4, 0, 5)) };
			plan.rocks = new GameObject[] { Art.Go("Rock", tile.transform, new Vector3(5, 0, 15)) };
			plan.bushes = new GameObject[] { Art.Go("Bush", tile.transform, new Vector3(-5, 0, 25)) };
		}
		else
		{
			AdsBillboardHandler billboards = tile.AddComponent<AdsBillboardHandler>();
			billboards.adsLeft = adsLeft;
			billboards.adsRight = adsRight;
		}
		Host.Prefab(tile);
		return tile;
	}

	static NPCController Npc(MotorcycleController mc, GameObject player, GameObject[] lanes)
	{
		GameObject go = new GameObject("NPC");
		NPCController npc = go.AddComponent<NPCController>();
		AnimationController anim = Rider("NPCModel", go.transform, "NPCSkin", mc, false);
		npc.mySkin = Art.Skin("npcSkin", "TextMiddleCenterOrange");
		npc.mc = mc;
		npc.myAnimController = anim;
		npc.rampManager = player.GetComponent<RampManager>();
		npc.carManager = player.GetComponent<CarManager>();
		// The other rider enters at the three NPC lanes (z 30), and its three way points are those
		// same lane transforms, from left to right.
		npc.spawnPoints = new Transform[] { lanes[0].transform, lanes[1].transform, lanes[2].transform };
		npc.wayPoints = new WaypointProp[3];
		for (int i = 0; i < 3; i++)
		{
			npc.wayPoints[i] = new WaypointProp();
			npc.wayPoints[i].transform = lanes[i].transform;
		}
		npc.leaningTransform = anim.transform;
		// The name box floats 1.6 units above the rider's origin.
		npc.nameBoxTransform = Art.Go("NameBox", go.transform, new Vector3(0, 1.6f, 0)).transform;
		player.GetComponent<SpawnManager>().npcController = npc;
		// The other rider starts inactive with all its references already set.
		go.active = false;
		return npc;
	}
}
