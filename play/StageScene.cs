// The stage scenes: the normal stages ("level1", "level2"), the tutorial stage ("tutorial") and the boss stages
// ("bossEmbryo", "bossQueen"), built from the project's own classes as the Unity scenes hold them. A stage holds what
// the scripts find by name and tag: MainGameObjectLoader (the GameManager prefab, so a stage can be started directly),
// "LevelManager" (levelmanager, with its music manager), "spawnmanager" (EnemySpawnManager and its CSpawnWave waves),
// the spawn emitters (spawnemitter), "pathmanager" and the path nodes (path), "itemManager" (itemSpawnBehaviour with
// the volt, battery and powerup prefabs), "hud" (HUDBehaviour and its nodes, the HUD camera tagged HUDCamera),
// "Main Camera Mover" / "Main Camera Shake" / "Main Camera" (MainCamera), the shared emitters, a floor (layer 11) and
// walls (layer 9), and the lobby avatar that LevelManager clears.
// Tests and other helpers build "a stage made the same way" with StageSetup: one enemy kind, one weapon, N players.
using System;
using System.Collections.Generic;
using UnityEngine;

// What a stage holds that a test may want to change (defaults: the normal stage)
public class StageSetup
{
	public string scene = StageScene.NormalName;
	public bool tutorial;
	public float levelTime = 60f;
	// the waves (null: StageScene.DefaultWaves of the kinds below); enemy kinds are prefabs (Prefabs.Keg(), ...)
	public CSpawnWave[] waves;
	public Transform[] enemyKinds;
	// spawn emitters: position and the kinds each emits (null: every kind in the waves)
	public Vector3[] emitterPositions = {
		new Vector3(-5f, 0f, 5f), new Vector3(5f, 0f, 5f), new Vector3(-5f, 0f, -5f), new Vector3(5f, 0f, -5f),
		new Vector3(0f, 0f, 6f), new Vector3(-6f, 0f, 0f), new Vector3(6f, 0f, 0f), new Vector3(0f, 0f, -6f) };
	public spawnMethodType spawnMethod = spawnMethodType.drop;
	public float minSpawnDistance = 2f;
	public Vector3[] pathNodes = {
		new Vector3(0f, 0f, 0f), new Vector3(-4f, 0f, 4f), new Vector3(4f, 0f, 4f), new Vector3(-4f, 0f, -4f), new Vector3(4f, 0f, -4f) };
	public bool spawnEnabled = true;
	// the level script that receives "advanceState" from the waves' events (null: none; the tutorial sets its own)
	public Action<GameObject> levelScript;
	// anything else, after the stage's objects are made (still inside the build)
	public Action<GameObject> extra;
}

public static class StageScene
{
	public const string NormalName = "level1";
	public const string TutorialName = "tutorial";
	public const string HiveName = "level2";
	public const string EmbryoName = "bossEmbryo";
	public const string QueenName = "bossQueen";

	// The GameManager prefab that every scene's MainGameObjectLoader holds (made once per Host.Reset)
	public static Func<GameObject> GameManagerPrefabSource = GameManagerPrefab.Get;

	/// <summary>Registers the stages by the names in the GameManager prefab's levelList: the normal stage, the tutorial,
	/// the stage of the other regular kinds and the two boss stages (the Embryo's clear unlocks the fifth avatar).</summary>
	public static void Register()
	{
		Host.RegisterScene(NormalName, BuildNormal);
		Host.RegisterScene(TutorialName, BuildTutorial);
		Host.RegisterScene(HiveName, () => Build(HiveSetup()));
		Host.RegisterScene(EmbryoName, () => Build(BossSetup(EmbryoName, EnemyPrefabs.Egg(30), 1)));
		Host.RegisterScene(QueenName, () => Build(BossSetup(QueenName, EnemyPrefabs.Queen(40), 0)));
	}

	/// <summary>Registers a stage of this setup under its scene name.</summary>
	public static void Register(StageSetup setup)
	{
		Host.RegisterScene(setup.scene, () => Build(setup));
	}

	public static void BuildNormal() { Build(new StageSetup()); }
	public static void BuildTutorial() { Build(TutorialSetup()); }

	/* === Waves ======================================================== */

	// An entry of a wave: a kind, how many in all, the pool (pooled copies made at start) and the group size
	public static CEnemy Enemies(Transform kind, int total, int pool = 4, int group = 1)
	{
		return new CEnemy { enemyType = kind, totalToSpawn = total, numInPool = pool, groupSize = group };
	}

	public static CSpawnWave Wave(int eventID, float spawnRate, int minCount, int maxCount, params CEnemy[] enemies)
	{
		return new CSpawnWave { waveEventID = eventID, spawnRate = spawnRate, minEnemyCount = minCount, maxEnemyCount = maxCount, spawnList = enemies };
	}

	// The normal stage's waves: a few waves of the regular kinds, growing
	public static CSpawnWave[] DefaultWaves(Transform[] kinds)
	{
		List<CSpawnWave> waves = new List<CSpawnWave>();
		waves.Add(Wave(1, 1.5f, 2, 3, Enemies(kinds[0], 3, 3, 1)));
		List<CEnemy> second = new List<CEnemy>();
		foreach (Transform k in kinds) second.Add(Enemies(k, 2, 3, 1));
		waves.Add(Wave(2, 1.5f, 2, 4, second.ToArray()));
		waves.Add(Wave(3, 1f, 3, 5, Enemies(kinds[0], 5, 5, 2)));
		return waves.ToArray();
	}

	// The regular kinds of the normal stage: keg and drone (Prefabs.Bomber() and Prefabs.Bomb() too, but their bombs
	// call a morph animation script that is not in the project: "no receiver" lines)
	public static Transform[] DefaultKinds() { return new Transform[] { Prefabs.Keg(), Prefabs.Drone() }; }

	// The stage of the other regular kinds: the melee keg and the wasp; the bomber (its mines) and the dog (its mortar);
	// the red bomber, the turret and the laser turret
	public static StageSetup HiveSetup()
	{
		Transform melee = EnemyPrefabs.MeleeKeg(), wasp = EnemyPrefabs.Wasp(), bomber = Prefabs.Bomber(), dog = EnemyPrefabs.Dog();
		Transform red = EnemyPrefabs.BomberRed(), turret = EnemyPrefabs.Turret(), laserTurret = EnemyPrefabs.Turret(true, "enemyTurretLaser");
		StageSetup s = new StageSetup();
		s.scene = HiveName;
		s.waves = new CSpawnWave[] {
			Wave(1, 1.5f, 2, 3, Enemies(melee, 3, 3, 1), Enemies(wasp, 3, 3, 1)),
			Wave(2, 1.5f, 2, 3, Enemies(bomber, 2, 2, 1), Enemies(dog, 2, 2, 1)),
			Wave(3, 1.5f, 2, 3, Enemies(red, 2, 2, 1), Enemies(turret, 1, 1, 1), Enemies(laserTurret, 1, 1, 1)) };
		s.extra = EnemyPrefabs.SceneParts;
		return s;
	}

	// A boss stage: the boss alone in its wave, a longer battery; its clear unlocks the avatar of this unlock level (0: none)
	public static StageSetup BossSetup(string scene, Transform boss, int unlock)
	{
		StageSetup s = new StageSetup();
		s.scene = scene;
		s.levelTime = 90f;
		CEnemy one = Enemies(boss, 1, 1, 1);
		one.singleSpawn = true;	// one boss however many players join: not scaled by GameManager.GetEnemyFactor()
		s.waves = new CSpawnWave[] { Wave(1, 1f, 1, 1, one) };
		s.extra = level => {
			EnemyPrefabs.SceneParts(level);
			level.GetComponent<LevelManager>().m_characterUnlockOnComplete = unlock;
		};
		return s;
	}

	/* === The stage ==================================================== */

	public static void Build(StageSetup s)
	{
		Transform[] kinds = s.enemyKinds ?? DefaultKinds();
		CSpawnWave[] waves = s.waves ?? DefaultWaves(kinds);
		List<Transform> used = new List<Transform>();
		foreach (CSpawnWave w in waves)
			foreach (CEnemy e in w.spawnList)
				if (e.enemyType != null && !used.Contains(e.enemyType)) used.Add(e.enemyType);

		// first: the loader (makes GameManager(Clone) when the stage is started directly)
		GameObject loader = Prefabs.Obj("MainGameObjectLoader");
		loader.AddComponent<MainGameObjectLoader>().gameManagerObject = GameManagerPrefabSource();

		// the lobby remnant: an avatar left in the scene, which LevelManager untags and removes
		GameObject lobby = Prefabs.Obj("lobbyAvatar");
		lobby.tag = "player";

		Ground(8f);
		Camera();
		Hud();
		Prefabs.SharedEmitters();

		GameObject items = Prefabs.Obj("itemManager");
		Prefabs.Emitter(items);
		itemSpawnBehaviour ism = items.AddComponent<itemSpawnBehaviour>();
		ism.voltItem = Prefabs.Volt();
		ism.timerItem = Prefabs.Battery();
		ism.powerupItem = Prefabs.Powerup();
		ism.voltSound = Prefabs.Clip("volt");
		ism.dispenseColour = new Color(0.3f, 0.6f, 1f, 1f);
		ism.timeDispenseColour = new Color(0.1f, 1f, 0.2f, 1f);
		ism.m_tutorialSpawn = s.tutorial;

		GameObject paths = Prefabs.Obj("pathmanager");
		paths.tag = "pathmanager";
		paths.AddComponent<pathBehaviour>();
		for (int i = 0; i < s.pathNodes.Length; i++)
		{
			GameObject node = Prefabs.Obj("pathNode" + i, null, s.pathNodes[i].x, s.pathNodes[i].y, s.pathNodes[i].z);
			node.tag = "path";
			node.AddComponent<pathNode>();
		}

		GameObject spawn = Prefabs.Obj("spawnmanager");
		spawn.tag = "spawnmanager";
		EnemySpawnManager esm = spawn.AddComponent<EnemySpawnManager>();
		esm.m_spawnWaves = waves;
		esm.m_spawnEnabled = s.spawnEnabled;
		for (int i = 0; i < s.emitterPositions.Length; i++)
			Emitter(s.emitterPositions[i], s.spawnMethod, s.minSpawnDistance, 30f, used.ToArray());

		GameObject level = Prefabs.Obj("LevelManager");
		level.tag = "levelmanager";
		LevelManager lm = level.AddComponent<LevelManager>();
		lm.tutorialMode = s.tutorial;
		lm.levelTime = s.levelTime;
		lm.levelGoalTime = 120;
		lm.m_levelGoalScore = 300000;
		lm.timeToWaitForComplete = 5f;
		lm.m_audioController = AudioCategories.Prefab();
		lm.m_musicLevels = new string[] { "MusicStage", "MusicStageMid", "MusicStageHigh" };
		lm.m_musicManager = Music();
		lm.m_effectLowpass = new LowpassEffect[] {
			new LowpassEffect { m_start = 22000f, m_startTime = 0.1f, m_hold = 800f, m_holdTime = 0.5f, m_end = 22000f, m_endTime = 1f },
			new LowpassEffect { m_start = 22000f, m_startTime = 0.1f, m_hold = 400f, m_holdTime = 1f, m_end = 22000f, m_endTime = 1.5f } };
		lm.levelTimeWarning = Prefabs.Clip("time_warning");
		lm.levelTimeOver = Prefabs.Clip("time_over");
		lm.levelTimeIncrease = Prefabs.Clip("time_increase");
		lm.crownPrefab = Crown();
		lm.ringPrefab = Prefabs.Effect("playerRing");
		lm.iconPrefab = PlayerIcon();
		lm.iconTextures = new Texture2D[] { Prefabs.Texture("p1"), Prefabs.Texture("p2"), Prefabs.Texture("p3"), Prefabs.Texture("p4") };
		if (s.levelScript != null)
		{
			GameObject script = Prefabs.Obj("levelScript");
			s.levelScript(script);
			lm.levelScript = script;
		}
		if (s.extra != null) s.extra(level);
	}

	// "musicManager": the stage music's layers (beat, bass, lead), each fading in above its intensity and out below
	static MusicManagerScript Music()
	{
		MusicManagerScript music = Prefabs.Obj("musicManager").AddComponent<MusicManagerScript>();
		music.m_layers = new MusicLayer[] { Layer("beat", 0f, -1f), Layer("bass", 0.3f, 0.2f), Layer("lead", 0.9f, 0.6f) };
		return music;
	}

	static MusicLayer Layer(string clip, float on, float off)
	{
		return new MusicLayer { m_audio = new AudioClip[] { Prefabs.Clip(clip) }, m_thresholdOn = on, m_thresholdOff = off, m_fadeTimeOn = 0.5f, m_fadeTimeOff = 1f };
	}

	// A spawn emitter (tag spawnemitter) for these kinds
	public static GameObject Emitter(Vector3 position, spawnMethodType method, float minDistance, float maxDistance, params Transform[] kinds)
	{
		GameObject go = Prefabs.Obj("spawnEmitter", null, position.x, position.y, position.z);
		go.tag = "spawnemitter";
		SpawnEmitter em = go.AddComponent<SpawnEmitter>();
		em.sw.spawnMethod = method;
		List<CEnemyType> list = new List<CEnemyType>();
		foreach (Transform k in kinds) list.Add(new CEnemyType { enemyType = k, minSpawnDistance = minDistance, maxSpawnDistance = maxDistance });
		em.sw.enemyTypeList = list.ToArray();
		return go;
	}

	// Floor (layer 11) and four walls (layer 9) round a square arena of this half size
	static void Ground(float arena)
	{
		GameObject floor = Prefabs.Obj("floor", null, 0f, -0.5f, 0f);
		floor.layer = Prefabs.LayerFloor;
		floor.AddComponent<BoxCollider>().size = new Vector3(arena * 2f + 2f, 1f, arena * 2f + 2f);
		Prefabs.Mesh(floor);
		float[,] walls = { { 0f, arena + 0.5f, arena * 2f + 2f, 1f }, { 0f, -arena - 0.5f, arena * 2f + 2f, 1f },
			{ arena + 0.5f, 0f, 1f, arena * 2f + 2f }, { -arena - 0.5f, 0f, 1f, arena * 2f + 2f } };
		for (int i = 0; i < 4; i++)
		{
			GameObject wall = Prefabs.Obj("wall" + i, null, walls[i, 0], 1f, walls[i, 1]);
			wall.layer = Prefabs.LayerWall;
			wall.AddComponent<BoxCollider>().size = new Vector3(walls[i, 2], 2f, walls[i, 3]);
			Prefabs.Mesh(wall);
		}
	}

	// "Main Camera Mover" (cameraMoverBehaviour) > "Main Camera Shake" > "Main Camera" (MainCamera, the moved camera:
	// its stage start/clear animations, the mover sets its camera's fov/orthographic; the audio listener with the low-pass filter)
	static void Camera()
	{
		GameObject mover = Prefabs.Obj("Main Camera Mover");
		cameraMoverBehaviour cmb = mover.AddComponent<cameraMoverBehaviour>();
		GameObject shake = Prefabs.Obj("Main Camera Shake", mover.transform);
		GameObject cam = Prefabs.Obj("Main Camera", shake.transform, 0f, 9f, -6.5f);
		cam.AddComponent<Animation>();
		cmb.movedCamera = cam.transform;
		cam.transform.localRotation = Quaternion.Euler(55f, 0f, 0f);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().fieldOfView = 50f;
		cam.AddComponent<AudioListener>();
		cam.AddComponent<AudioLowPassFilter>();
		cam.AddComponent<lowpassEffectScript>();
	}

	static UILabel Label(string name, Transform parent)
	{
		return Prefabs.Obj(name, parent).AddComponent<UILabel>();
	}

	// A HUD menu item (NGUI label with a collider for the mouse)
	static selectMenu MenuItem(Transform parent, string text, float y, menuFunctionType function, Transform target)
	{
		UILabel label = Label(text, parent);
		label.text = text;
		label.transform.localPosition = new Vector3(0f, y, 0f);
		label.gameObject.AddComponent<BoxCollider>().size = new Vector3(2.5f, 0.6f, 0.2f);
		selectMenu item = label.gameObject.AddComponent<selectMenu>();
		item.m_function = function;
		item.m_target = target;
		return item;
	}

	static menuBehaviour Menu(GameObject go, params selectMenu[] items)
	{
		menuBehaviour menu = go.AddComponent<menuBehaviour>();
		menu.menuItems = items;
		menu.m_colorSelected = new Color[] { Color.white, Color.white, Color.white };
		menu.m_colorUnselected = new Color[] { Color.grey, Color.grey, Color.grey };
		menu.m_audioSource = go.AddComponent<AudioSource>();
		menu.m_audioSelect = Prefabs.Clip("menu_select");
		menu.m_audioAdvance = Prefabs.Clip("menu_advance");
		menu.m_audioBack = Prefabs.Clip("menu_back");
		return menu;
	}

	// "hud" (HUDBehaviour): the HUD camera, the top bar (battery, score, enemy counter, status), four player panels
	// (nodeType with their combo counters), the stage-clear and time-out screens, the dialogue box, the pause menu and
	// the mouse crosshair
	static void Hud()
	{
		GameObject hud = Prefabs.Obj("hud");
		hud.tag = "hud";
		HUDBehaviour h = hud.AddComponent<HUDBehaviour>();
		GameObject camNode = Prefabs.Obj("Camera", hud.transform, 0f, 0f, -0.8f);
		camNode.tag = "HUDCamera";
		camNode.AddComponent<Camera>().enabled = true;
		camNode.AddComponent<cameraIndicatorSet>().offscreenIndicatorParticles = Prefabs.EmitterChild("offscreenIndicators", camNode.transform);
		h.cameraNode = camNode.transform;
		Transform ui = camNode.transform;

		GameObject top = Prefabs.Obj("top", ui);
		top.AddComponent<Animation>();
		h.topNode = top.transform;
		h.batteryMeter = Prefabs.MeshChild("batteryMeter", top.transform).transform;
		GameObject extend = Prefabs.Obj("timerExtend", top.transform);
		h.timerExtend = extend.AddComponent<Animation>();
		h.scoreCounter = Label("scoreCounter", top.transform);
		Renderer enemies = Prefabs.MeshChild("enemyCounter", top.transform, 2);
		enemies.gameObject.AddComponent<Animation>();
		h.enemyCounter = enemies.transform;
		Renderer status = Prefabs.MeshChild("statusFrame", ui);
		status.gameObject.AddComponent<Animation>();
		status.gameObject.AddComponent<ringGUIScript>();
		Prefabs.EndEvent(status.gameObject, "hudStatusPulseIn", 0.5f, "rendererDisable");
		Prefabs.EndEvent(status.gameObject, "hudStatusPulseOut", 0.5f, "rendererDisable");
		Prefabs.EndEvent(status.gameObject, "hudStatusPulseOutHold", 0.5f, "pulseLoop");
		h.statusFrame = status.transform;
		h.statusColour = new Color[] { Color.red, Color.green, Color.blue, Color.yellow };
		h.addScorePrefab = ScorePopup("addScore");
		h.subScorePrefab = ScorePopup("subScore");
		h.bossHealthMaterial = new Material { name = "bossHealth" };
		h.bossHealthTextMaterial = new Material { name = "bossHealthText" };

		h.node = new nodeType[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject n = Prefabs.Obj("player" + (i + 1), ui, i % 2 == 0 ? -1f : 1f, i < 2 ? 0.5f : -0.5f, 1f);
			n.AddComponent<Animation>();
			nodeType nt = new nodeType();
			nt.node = n.transform;
			nt.iconAvatar = Prefabs.MeshChild("iconAvatar", n.transform, 2).transform;
			nt.iconPrimary = Prefabs.MeshChild("iconPrimary", n.transform).transform;
			nt.iconSecondary = Prefabs.MeshChild("iconSecondary", n.transform).transform;
			nt.meterHealth = Prefabs.MeshChild("meterHealth", n.transform).transform;
			nt.meterRank = Prefabs.MeshChild("meterRank", n.transform).transform;
			nt.meterRankBack = Prefabs.MeshChild("meterRankBack", n.transform).transform;
			nt.meterLevel = Prefabs.MeshChild("meterLevel", n.transform).transform;
			GameObject combo = Prefabs.Obj("combo", n.transform);
			combo.AddComponent<Animation>();
			Prefabs.EndEvent(combo, "comboFadeOff", 0.5f, "renderDisable");
			comboCountBehaviour cc = combo.AddComponent<comboCountBehaviour>();
			cc.m_side = i % 2 == 0 ? -1 : 1;
			cc.m_comboHolder = Prefabs.Obj("comboHolder", combo.transform);
			cc.m_comboBounce = Prefabs.Obj("comboBounce", cc.m_comboHolder.transform).transform;
			cc.m_comboCount = Label("comboCount", cc.m_comboBounce);
			cc.m_chainHolder = Prefabs.Obj("chainHolder", cc.m_comboHolder.transform);
			cc.m_comboMulti = Label("comboMulti", cc.m_chainHolder.transform);
			cc.m_comboRing = Prefabs.Obj("comboRing", cc.m_comboHolder.transform);
			cc.m_comboRing.AddComponent<UISprite>();
			nt.comboCounter = cc;
			h.node[i] = nt;
		}

		// stage clear
		GameObject clear = Prefabs.Obj("stageClear", ui);
		clear.AddComponent<Animation>();
		h.m_stageClearNode = clear.transform;
		h.scoreNumber = Label("scoreNumber", clear.transform);
		h.scoreTimeNumber = Label("scoreTimeNumber", clear.transform);
		h.scoreSeperate = new UILabel[] { Label("names", clear.transform), Label("scores", clear.transform), Label("chains", clear.transform), Label("kills", clear.transform), Label("deaths", clear.transform) };
		h.m_stageClearIcons = new Transform[] { Prefabs.Obj("iconScore", clear.transform).transform, Prefabs.Obj("iconChain", clear.transform).transform };
		h.m_stageClearNext = Label("next", clear.transform);
		selectMenu clearLevelSelect = MenuItem(clear.transform, "level select", -1f, menuFunctionType.levelSelect, null);
		h.m_stageClearLevelSelect = new GameObject[] { clearLevelSelect.gameObject };
		h.m_stageClearStats = Prefabs.Obj("stats", clear.transform).transform;
		GameObject rankHolder = Prefabs.Obj("rankHolder", clear.transform);
		h.m_stageClearRankHolder = rankHolder;
		h.m_stageClearRankAnim = rankHolder.AddComponent<Animation>();
		h.m_stageClearRank = Label("rank", rankHolder.transform);
		h.m_stageClearRing = Prefabs.Obj("rankRing", rankHolder.transform).AddComponent<UISprite>();
		GameObject best = Prefabs.Obj("highscore", clear.transform);
		best.AddComponent<Animation>();
		h.m_stageClearHighscoreHolder = best;
		h.m_stageClearHighscoreNumber = Label("highscoreNumber", best.transform);
		Menu(clear, h.m_stageClearNext.gameObject.AddComponent<selectMenu>(), clearLevelSelect).menuItems[0].m_function = menuFunctionType.nextLevel;
		h.m_stageClearNext.gameObject.AddComponent<BoxCollider>().size = new Vector3(2.5f, 0.6f, 0.2f);
		clear.SetActive(false);

		// time out
		GameObject timeOut = Prefabs.Obj("timeOut", ui);
		timeOut.AddComponent<Animation>();
		Menu(timeOut, MenuItem(timeOut.transform, "retry", 0f, menuFunctionType.restartLevel, null), MenuItem(timeOut.transform, "level select", -1f, menuFunctionType.levelSelect, null));
		h.timeOutNode = timeOut.transform;
		timeOut.SetActive(false);

		// pause
		GameObject pause = Prefabs.Obj("pause", ui);
		selectMenu quit = MenuItem(pause.transform, "quit", -1f, menuFunctionType.mainMenu, null);
		Menu(pause, MenuItem(pause.transform, "resume", 0f, menuFunctionType.pauseResume, hud.transform), quit);
		h.pauseNode = pause.transform;
		h.pauseBackground = Prefabs.Obj("pauseBackground", pause.transform).AddComponent<GUITexture>();
		h.m_pausePlayerOneOptions = new GameObject[] { quit.gameObject };
		pause.SetActive(false);

		// dialogue box
		GameObject dialogue = Prefabs.Obj("dialogue", ui, 0.6f, -0.6f, 1f);
		h.m_dialogueNode = dialogue;
		h.m_dialogueText = Label("dialogueText", dialogue.transform);
		GameObject dName = Prefabs.Obj("dialogueName", dialogue.transform, 0.4f, 0.2f, 0f);
		h.m_dialogueNodeName = dName;
		h.m_dialogueTextName = dName.AddComponent<UILabel>();
		h.m_dialoguePanels = new UISprite[] { Prefabs.Obj("panel", dialogue.transform).AddComponent<UISprite>() };
		h.m_dialogueColor = new Color[] { new Color(0.3f, 0.8f, 0.3f, 1f), new Color(0.9f, 0.2f, 0.2f, 1f), new Color(0.3f, 0.5f, 1f, 1f) };
		h.m_dialogueSound = new AudioClip[] { Prefabs.Clip("talk0"), Prefabs.Clip("talk1"), Prefabs.Clip("talk2") };
		h.m_dialogueAudio = dialogue.AddComponent<AudioSource>();
		GameObject dCam = Prefabs.Obj("dialogueCamera", dialogue.transform);
		dCam.AddComponent<Camera>();
		h.m_dialogueCamera = dCam.transform;
		dCam.SetActive(false);
		dialogue.SetActive(false);

		// crosshair
		GameObject aim = Prefabs.Obj("mouseAim", hud.transform);
		aim.AddComponent<Animation>();
		h.m_mouseAim = aim.transform;
		h.m_mouseAimMesh = Prefabs.MeshChild("mouseAimMesh", aim.transform);
		aim.SetActive(false);
		h.loadingScreen = Prefabs.Obj("loading", ui).transform;
	}

	static Transform ScorePopup(string name)
	{
		return Host.Prefab(() => {
			GameObject go = Prefabs.Obj(name);
			go.AddComponent<TextMesh>();
			return go;
		}).transform;
	}

	static Transform Crown()
	{
		return Host.Prefab(() => {
			GameObject go = Prefabs.Obj("crown");
			Prefabs.Mesh(go);
			go.AddComponent<crownBehaviour>();
			return go;
		}).transform;
	}

	// The player icon over an avatar: its "icon" child's material takes the player's texture and colour
	static Transform PlayerIcon()
	{
		return Host.Prefab(() => {
			GameObject go = Prefabs.Obj("playerIcon");
			go.AddComponent<Animation>();
			Prefabs.MeshChild("icon", go.transform);
			return go;
		}).transform;
	}

	/* === The tutorial ================================================= */

	// The tutorial (tutorialManagerNew as the level script): the avatar's opening, dialogue, then waves that each
	// raise event 1 (advanceState): shoot, collect volts to rank up, a big keg for the secondary weapon, pickups, the
	// battery and a last wave; tutorial dialogue boxes (TutorialDialogue) pause the game until their input.
	public static StageSetup TutorialSetup()
	{
		Transform keg = Prefabs.Keg(), big = BigKeg();
		StageSetup s = new StageSetup();
		s.scene = TutorialName;
		s.tutorial = true;
		s.spawnEnabled = false;
		s.enemyKinds = new Transform[] { keg, big };
		s.waves = new CSpawnWave[] {
			Wave(1, 1.5f, 1, 2, Enemies(keg, 3, 3, 1)),
			Wave(1, 1.5f, 2, 3, Enemies(keg, 4, 4, 1)),
			Wave(1, 1.5f, 2, 3, Enemies(keg, 3, 3, 1)),
			Wave(1, 1f, 1, 1, Enemies(big, 1, 1, 1)),
			Wave(1, 1.5f, 2, 3, Enemies(keg, 4, 4, 1)),
			Wave(1, 1.5f, 2, 3, Enemies(keg, 4, 4, 1)),
			Wave(1, 1f, 2, 4, Enemies(keg, 5, 5, 1)) };
		s.levelScript = go => {
			go.name = "tutorialManager";
			tutorialManagerNew t = go.AddComponent<tutorialManagerNew>();
			GameObject hudCam = GameObject.FindWithTag("HUDCamera");
			GameObject highlight = Prefabs.Obj("tutorialHighlight", hudCam.transform);
			Prefabs.Emitter(highlight);
			t.m_highlight = highlight.AddComponent<tutorialHighlightScript>();
			t.m_highlight.m_cameraMover = hudCam.transform;
			dialogueAdvanceType[] advance = { dialogueAdvanceType.fire, dialogueAdvanceType.any, dialogueAdvanceType.swap, dialogueAdvanceType.any, dialogueAdvanceType.any, dialogueAdvanceType.any };
			t.m_tutorialDialogue = new TutorialDialogue[advance.Length];
			for (int i = 0; i < advance.Length; i++)
			{
				GameObject box = Prefabs.Obj("tutorialDialogue" + i, hudCam.transform);
				Prefabs.Mesh(box);
				box.SetActive(false);
				t.m_tutorialDialogue[i] = new TutorialDialogue { m_dialogue = box, m_advanceInput = advance[i] };
			}
			t.m_tutorialObjectives = new GameObject[8];
			for (int i = 0; i < 8; i++)
			{
				GameObject objective = Prefabs.Obj("tutorialObjective" + i, hudCam.transform);
				objective.AddComponent<Animation>();
				Prefabs.Mesh(objective);
				objective.SetActive(false);
				t.m_tutorialObjectives[i] = objective;
			}
			t.cameraFollow = Prefabs.Obj("cameraFollow", go.transform).transform;
			t.cameraTarget = Prefabs.Obj("cameraTarget", go.transform).transform;
		};
		return s;
	}

	// The tutorial's big keg: a larger keg that takes the secondary weapon
	public static Transform BigKeg()
	{
		Transform t = Prefabs.Keg("enemyKegBig", k => { k.m_hitPoints = 60; k.m_enemyPoints = 500; k.m_moveSpeed = 0.7f; k.m_dropCount = 5; });
		t.localScale = new Vector3(1.6f, 1.6f, 1.6f);
		return t;
	}

	// The stage's objects
	public static EnemySpawnManager Spawner() { GameObject g = GameObject.FindWithTag("spawnmanager"); return g ? (EnemySpawnManager)g.GetComponent(typeof(EnemySpawnManager)) : null; }
	public static HUDBehaviour HudScript() { GameObject g = GameObject.FindWithTag("hud"); return g ? (HUDBehaviour)g.GetComponent(typeof(HUDBehaviour)) : null; }
}
