// The menu scenes as the project held them, built from the game's classes with placeholder art: the intro (scene 0,
// fadeUp: loads scene 1), "MainMenu" (title, main, options and tutorial prompt pages under menuManagerScript),
// "LevelSelect" (character select: characterSelectManagerScript and its holders, then the stage grid of
// levelSelectTextTemp), "WeaponSelect" (the older per-player weapon select of LevelSelectManager: weaponSelectSetup,
// characterSelectBehaviour, characterChoiceBehaviour, weapon and character icons) and "demoQuit" (menuBehaviour's
// quit loads it; its greenlight item quits). Every scene holds MainGameObjectLoader with the GameManager prefab.
using UnityEngine;

/// <summary>
/// Builds the five menu scenes from code. The static material arrays must be set before Page or
/// Item runs in a scene.
/// </summary>
public static class MenuScenes
{
	// Registration order is the scene index (Application.LoadLevel(int)): fadeUp and DebugScript load 1.
	public static void Register()
	{
		// Moving a registration changes every later scene's index. Anything loading index 1
		// expects MainMenu to stay second.
		Host.RegisterScene("Intro", Intro);
		Host.RegisterScene("MainMenu", MainMenu);
		Host.RegisterScene("LevelSelect", LevelSelect);
		Host.RegisterScene("WeaponSelect", WeaponSelect);
		Host.RegisterScene("demoQuit", DemoQuit);
	}

	/* === Parts every scene holds ====================================== */

	public static void Loader()
	{
		// GameManagerPrefab.Get builds the prefab once and then returns the cached one, so every
		// scene's loader points at the same prefab.
		Prefabs.Obj("MainGameObjectLoader").AddComponent<MainGameObjectLoader>().gameManagerObject = GameManagerPrefab.Get();
	}

	public static Camera MainCamera(float x, float y, float z)
	{
		GameObject go = Prefabs.Obj("Main Camera", null, x, y, z);
		// The MainCamera tag is what Camera.main looks up.
		go.tag = "MainCamera";
		go.AddComponent<AudioListener>();
		return go.AddComponent<Camera>();
	}

	// A text with a mesh (TextMesh and its renderer), clickable when it has a collider
	public static GameObject Text(string name, Transform parent, float x, float y, string text, float width = 0f)
	{
		GameObject go = Prefabs.Obj(name, parent, x, y, 0f);
		go.AddComponent<TextMesh>().text = text;
		Prefabs.Mesh(go);
		// Only a positive width adds a collider, 0.6 high and 0.2 deep. With width 0 the text
		// can't be clicked.
		if (width > 0f) go.AddComponent<BoxCollider>().size = new Vector3(width, 0.6f, 0.2f);
		return go;
	}

	static Transform LoadingScreen()
	{
		// Each call makes a new loading-screen prefab. MainMenu builds one and hands the same one
		// to all four pages.
		return Host.Prefab(() => Text("loadingScreen", null, 0f, 0f, "loading")).transform;
	}

	/* === Intro ========================================================= */

	static void Intro()
	{
		Loader();
		MainCamera(0f, 0f, -10f);
		Text("logo", null, 0f, 0f, "quarantine bay");
		GameObject fade = Prefabs.Obj("fade");
		// fadeUp shares this object with the GUITexture it is given.
		fade.AddComponent<GUITexture>();
		fade.AddComponent<fadeUp>();
	}

	/* === Main menu ===================================================== */

	static Material[] s_selected, s_unselected;

	static void MainMenu()
	{
		Loader();
		MainCamera(0f, 0f, -10f);
		// There are three materials per state, matching the three colours per state in Page. Pages
		// hold these array objects, so replacing the static arrays later, as DemoQuit does, leaves
		// built pages on their own arrays.
		s_selected = new Material[] { new Material { name = "menuSelected" }, new Material { name = "menuSelectedBack" }, new Material { name = "menuSelectedOption" } };
		s_unselected = new Material[] { new Material { name = "menuUnselected" }, new Material { name = "menuUnselectedBack" }, new Material { name = "menuUnselectedOption" } };
		Transform loading = LoadingScreen();
		GameObject manager = Prefabs.Obj("menuManager");
		manager.tag = "menuManager";
		menuManagerScript menus = manager.AddComponent<menuManagerScript>();
		menus.m_cursor = Prefabs.Texture("cursor");

		// All pages are made before any item, because the items take other pages' transforms as
		// their targets.
		menuBehaviour title = Page("title", manager.transform, loading);
		menuBehaviour main = Page("main", manager.transform, loading);
		menuBehaviour options = Page("options", manager.transform, loading);
		menuBehaviour prompt = Page("tutorialPrompt", manager.transform, loading);

		// title: any device's advance or start takes player one to the main page on that device
		title.m_acceptStart = true;
		Text("name", title.transform, 0f, 2f, "quarantine bay");
		// The single item navigates to the main page.
		title.menuItems = new selectMenu[] { Item(title, "press start", 0f, -1f, menuFunctionType.menuNavigate, main.transform) };

		// Campaign targets the tutorial prompt page, and quit has no target.
		main.menuItems = new selectMenu[] {
			Item(main, "campaign", 0f, 1f, menuFunctionType.startCampaign, prompt.transform),
			Item(main, "options", 0f, 0f, menuFunctionType.menuNavigate, options.transform),
			Item(main, "quit", 0f, -1f, menuFunctionType.quit, null),
		};

		// options: a row per setting (label item linked to its value), volumes, apply, defaults, clear, back
		selectMenu back = Item(options, "back", 0f, -4.5f, menuFunctionType.menuNavigate, main.transform);
		// The back item is the same selectMenu as the last entry of menuItems.
		options.m_backItem = back;
		options.menuItems = new selectMenu[] {
			Option(options, "fullscreen", 3.5f, menuOptionsType.fullscreen),
			Option(options, "resolution", 2.75f, menuOptionsType.resolution),
			Option(options, "quality", 2f, menuOptionsType.quality),
			Option(options, "vsync", 1.25f, menuOptionsType.vsync),
			Option(options, "vibration", 0.5f, menuOptionsType.vibration),
			Option(options, "input", -0.25f, menuOptionsType.input),
			Volume(options, "sound effects", -1f, volumeType.sfx),
			Volume(options, "voices", -1.75f, volumeType.voice),
			Volume(options, "music", -2.5f, volumeType.music),
			Item(options, "apply", -3f, -3.5f, menuFunctionType.apply, null),
			Item(options, "defaults", 0f, -3.5f, menuFunctionType.reset, null),
			Item(options, "clear settings", 3f, -3.5f, menuFunctionType.clearSettings, null),
			back,
		};
		// the vibration row is for XInput pads only
		options.menuItems[4].gameObject.AddComponent<menuHideScript>().m_hideCritera = menuHideCritera.xinput;

		// tutorial prompt (startCampaign while "tutorialPlayed" is 0), over the main page
		Text("prompt1", prompt.transform, 0f, 3f, "new recruit?");
		Text("prompt2", prompt.transform, 0f, 2.4f, "the green stage of the stage select is the tutorial");
		// The prompt's back item returns to the main page and also serves as its m_backItem.
		selectMenu promptBack = Item(prompt, "back", 3f, -2.5f, menuFunctionType.menuNavigate, main.transform);
		prompt.m_backItem = promptBack;
		prompt.menuItems = new selectMenu[] { Item(prompt, "continue", -3f, -2.5f, menuFunctionType.characterSelect, null), promptBack };

		// The order here is the order of the pages held by menuManagerScript.
		menus.m_menus = new Transform[] { title.transform, main.transform, options.transform, prompt.transform };
	}

	static menuBehaviour Page(string name, Transform parent, Transform loading)
	{
		GameObject go = Prefabs.Obj(name, parent);
		menuBehaviour page = go.AddComponent<menuBehaviour>();
		page.m_materialSelected = s_selected;
		page.m_materialUnselected = s_unselected;
		// There are three colours per state, in the same order as the three materials.
		page.m_colorSelected = new Color[] { Color.white, new Color(1f, 0.8f, 0.6f, 1f), new Color(0.8f, 1f, 1f, 1f) };
		page.m_colorUnselected = new Color[] { Color.grey, new Color(0.6f, 0.4f, 0.3f, 1f), new Color(0.4f, 0.5f, 0.5f, 1f) };
		// Each page plays its select, advance and back clips through its own AudioSource.
		page.m_audioSource = go.AddComponent<AudioSource>();
		page.m_audioSelect = Prefabs.Clip("menuSelect");
		page.m_audioAdvance = Prefabs.Clip("menuAdvance");
		page.m_audioBack = Prefabs.Clip("menuBack");
		page.loadingScreen = loading;
		GameObject icons = Prefabs.Obj("joypadIcons", go.transform, 0f, -5f, 0f);
		Text("iconAdvance", icons.transform, -1f, 0f, "(A) select");
		Text("iconBack", icons.transform, 1f, 0f, "(B) back");
		// The joypad hints sit five units below the page centre.
		page.m_joypadItems = icons.transform;
		return page;
	}

	static selectMenu Item(menuBehaviour page, string text, float x, float y, menuFunctionType function, Transform target)
	{
		GameObject go = Text(text, page.transform, x, y, text, 2.5f);
		// Every item starts with the first unselected material.
		go.renderer.sharedMaterial = s_unselected[0];
		selectMenu item = go.AddComponent<selectMenu>();
		item.m_function = function;
		item.m_target = target;
		return item;
	}

	// A setting: its label item and, linked, the value with arrows either side (menuArrowScript)
	static selectMenu Option(menuBehaviour page, string text, float y, menuOptionsType type)
	{
		// The input row uses getInput instead of menuNavigate.
		selectMenu item = Item(page, text, -3f, y, type == menuOptionsType.input ? menuFunctionType.getInput : menuFunctionType.menuNavigate, null);
		// The value sits 6 units right of its label. With the label at x -3 it lands at x 3 on the
		// page, and its 2.5-wide collider makes it clickable.
		GameObject value = Text("value", item.transform, 6f, 0f, "", 2.5f);
		menuOptionSelectScript option = value.AddComponent<menuOptionSelectScript>();
		option.m_optionType = type;
		option.m_colorSelected = Color.white;
		option.m_colorUnselected = Color.grey;
		option.m_changeMaterialHighlight = new Material { name = "menuChangedSelected" };
		option.m_changeMaterial = new Material { name = "menuChanged" };
		// The input row keeps this empty array and gets no arrows, so m_arrows is never null.
		option.m_arrows = new Transform[0];
		if (type != menuOptionsType.input)
		{
			// The arrows sit 1.75 to each side of the value and step it by -1 and +1.
			option.m_arrows = new Transform[] { Arrow(value.transform, "arrowLeft", -1.75f, -1), Arrow(value.transform, "arrowRight", 1.75f, 1) };
		}
		item.m_linkedItem = value.transform;
		return item;
	}

	static Transform Arrow(Transform menu, string name, float x, int value)
	{
		GameObject go = Prefabs.Obj(name, menu, x, 0f, 0f);
		Prefabs.Mesh(go);
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.2f);
		menuArrowScript arrow = go.AddComponent<menuArrowScript>();
		// The arrow's menu is the value object it sits under.
		arrow.m_menu = menu;
		arrow.m_value = value;
		return go.transform;
	}

	// A volume: its label item and, linked, the slider bar (turned to face the camera: its local -x is screen right)
	static selectMenu Volume(menuBehaviour page, string text, float y, volumeType type)
	{
		selectMenu item = Item(page, text, -3f, y, menuFunctionType.volume, null);
		GameObject bar = Prefabs.Obj("volume", item.transform, 6f, 0f, 0f);
		bar.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		// The collider is 1 by 1 in local units, so with this scale it covers the 3 by 0.5 bar.
		bar.transform.localScale = new Vector3(3f, 0.5f, 1f);
		Prefabs.Mesh(bar);
		bar.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
		menuVolumeControlScript volume = bar.AddComponent<menuVolumeControlScript>();
		volume.m_volumeType = type;
		volume.m_colorSelected = Color.white;
		volume.m_colorUnselected = Color.grey;
		AudioSource source = bar.AddComponent<AudioSource>();
		source.playOnAwake = false;
		// Only the music slider's test sound loops, on the menu music. The other sliders play a
		// one-shot test clip.
		source.loop = type == volumeType.music;
		source.clip = Prefabs.Clip(type == volumeType.music ? "menuMusic" : "volumeTest");
		volume.m_source = source;
		// The bar's one background child is the only renderer m_bars gets.
		volume.m_bars = new Renderer[] { Prefabs.MeshChild("barBack", bar.transform) };
		item.m_linkedItem = bar.transform;
		return item;
	}

	/* === Character select and stage grid (LevelSelect) ================ */

	static void LevelSelect()
	{
		Loader();
		Camera camera = MainCamera(0f, 0.8f, -2.5f);
		Animation moves = camera.gameObject.AddComponent<Animation>();
		// The two camera moves between weapon select and stage grid each last one second.
		moves.AddClip(new AnimationClip("weaponToLevelSelect", 1f, WrapMode.Once), "weaponToLevelSelect");
		moves.AddClip(new AnimationClip("levelToWeaponSelect", 1f, WrapMode.Once), "levelToWeaponSelect");
		Transform loading = LoadingScreen();

		GameObject manager = Prefabs.Obj("levelSelectManager");
		manager.tag = "levelselectmanager";
		LevelSelectManager screens = manager.AddComponent<LevelSelectManager>();
		screens.loadingScreen = loading;
		screens.characterSetupList = new Transform[0];	// the holders below took over from the weapon select rigs
		// The heading has to exist in the scene, because LevelSelectManager labels it by its
		// state.
		Heading();

		GameObject select = Prefabs.Obj("characterSelect", null, 0f, 0f, 0f);
		// This object carries the AudioSource and the join, ready, back and unlock clips given to
		// characterSelectManagerScript. Each player's holder comes from the Holder prefab.
		characterSelectManagerScript players = select.AddComponent<characterSelectManagerScript>();
		select.AddComponent<AudioSource>();
		players.m_holderPrefab = Holder();
		players.m_audioJoin = Prefabs.Clip("join");
		players.m_audioReady = Prefabs.Clip("ready");
		players.m_audioBack = Prefabs.Clip("back");
		players.m_audioUnlock = Prefabs.Clip("unlock");

		GameObject grid = Prefabs.Obj("levelSelect");
		levelSelectTextTemp stages = grid.AddComponent<levelSelectTextTemp>();
		grid.AddComponent<AudioSource>();
		stages.m_characterSelect = select.transform;
		stages.levelSelectTextPrefab = StageButton();
		stages.m_loadingScreen = loading;
		GameObject backText = Text("select", grid.transform, 0.5f, 0.2f, "back", 0.3f);
		// The back text's button points at the grid it sits in.
		backText.AddComponent<menuButtonScript>().m_menu = grid.transform;
		stages.m_selectText = backText.transform;
		GameObject icons = Prefabs.Obj("joypadIcons", grid.transform, 0f, 0.1f, 0f);
		Text("iconAdvance", icons.transform, -0.3f, 0f, "(A) play");
		Text("iconBack", icons.transform, 0.3f, 0f, "(B) back");
		stages.m_joypadItems = icons.transform;
		stages.m_audioSelect = Prefabs.Clip("stageSelect");
		stages.m_audioAdvance = Prefabs.Clip("stageAdvance");
		stages.m_audioBack = Prefabs.Clip("stageBack");
		players.m_levelSelect = stages;
		// The grid starts inactive. The character select holds it in m_levelSelect.
		grid.SetActive(false);
	}

	// The screen's heading, which LevelSelectManager labels by its state
	static void Heading()
	{
		GameObject heading = Text("textLevelSelect", null, 0f, 1.5f, "");
		heading.AddComponent<select3DWeapons>();
		// The heading starts with an empty text and a single 0.25-second press clip.
		heading.AddComponent<Animation>().clip = new AnimationClip("headingPress", 0.25f, WrapMode.Once);
	}

	// One player's holder: avatar preview, name, weapon badges, arrows, ready and back
	static Transform Holder()
	{
		return Host.Prefab(() => {
			GameObject go = Prefabs.Obj("characterHolder");
			characterSelectHolderScript holder = go.AddComponent<characterSelectHolderScript>();
			// The background, avatar attach point, name and weapons hang under the scale node. The
			// arrows and buttons hang under the holder root, so they are not scaled with it.
			Transform scale = Prefabs.Obj("scale", go.transform).transform;
			holder.m_scaleNode = scale;
			holder.m_background = Prefabs.MeshChild("background", scale);
			holder.m_characterAttach = Prefabs.Obj("characterAttach", scale, 0f, 0.3f, 0f).transform;
			GameObject nameHolder = Prefabs.Obj("nameHolder", scale, 0f, 0.05f, 0f);
			holder.m_nameHolder = nameHolder;
			holder.m_nameLabel = Prefabs.Obj("name", nameHolder.transform).AddComponent<UILabel>();
			Transform weapons = Prefabs.Obj("weapons", scale, 0f, -0.1f, 0f).transform;
			holder.m_weaponScaleNode = weapons;
			holder.m_weaponPrimary = Prefabs.MeshChild("weaponPrimary", weapons).transform;
			holder.m_weaponSecondary = Prefabs.MeshChild("weaponSecondary", weapons).transform;
			holder.m_arrowLeft = HolderButton(go.transform, "arrowLeft", -0.3f, 0.3f, null).transform;
			holder.m_arrowLeft.gameObject.AddComponent<menuArrowScript>().m_value = -1;
			holder.m_arrowRight = HolderButton(go.transform, "arrowRight", 0.3f, 0.3f, null).transform;
			holder.m_arrowRight.gameObject.AddComponent<menuArrowScript>().m_value = 1;
			// Both arrows and, below, both buttons get the holder root as their menu in one
			// chained assignment.
			holder.m_arrowLeft.GetComponent<menuArrowScript>().m_menu = holder.m_arrowRight.GetComponent<menuArrowScript>().m_menu = go.transform;
			holder.m_menuAdvance = HolderButton(go.transform, "ready", 0.15f, -0.25f, "ready").transform;
			// Ready sends 1 and the back button, labelled "menu", sends 0.
			holder.m_menuAdvance.gameObject.AddComponent<menuButtonScript>().m_value = 1;
			holder.m_menuBack = HolderButton(go.transform, "back", -0.15f, -0.25f, "menu").transform;
			holder.m_menuBack.gameObject.AddComponent<menuButtonScript>().m_value = 0;
			holder.m_menuAdvance.GetComponent<menuButtonScript>().m_menu = holder.m_menuBack.GetComponent<menuButtonScript>().m_menu = go.transform;
			holder.m_joypadAdvance = Prefabs.MeshChild("joypadAdvance", go.transform, 1, -0.32f).transform;
			holder.m_joypadBack = Prefabs.MeshChild("joypadBack", go.transform, 1, -0.32f).transform;
			holder.m_audioSelect = Prefabs.Clip("avatarSelect");
			return go;
		}).transform;
	}

	static GameObject HolderButton(Transform parent, string name, float x, float y, string text)
	{
		// A button with text gets a TextMesh through Text. One without text gets a plain mesh.
		// Both get the same 0.12 by 0.08 collider, because Text is called without a width and adds
		// none.
		GameObject go = text != null ? Text(name, parent, x, y, text) : Prefabs.Obj(name, parent, x, y, 0f);
		if (text == null) Prefabs.Mesh(go);
		go.AddComponent<BoxCollider>().size = new Vector3(0.12f, 0.08f, 0.05f);
		return go;
	}

	// A stage button of the grid: the block, its "icon_level" (selectLevel, clickable; levelSelectRank with a hidden
	// icon per mark, as the stage results name them) and the stage's name
	static Transform StageButton()
	{
		return Host.Prefab(() => {
			GameObject go = Prefabs.Obj("levelButton");
			GameObject name = Text("levelName", go.transform, 0f, 0f, "");	// first: the start's report reads the button's first text
			GameObject icon = Prefabs.Obj("icon_level", go.transform);
			Prefabs.Mesh(icon);
			icon.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.1f, 0.05f);
			icon.AddComponent<selectLevel>().levelNameText = name;
			// The marks run from "-" up to "S++". Each becomes a hidden text named "rank" plus its
			// mark, for example "rankS++", and the array order is the rank index.
			string[] marks = { "-", "C", "B", "A", "S", "S++" };
			GameObject[] ranks = new GameObject[marks.Length];
			for (int i = 0; i < marks.Length; i++)
			{
				ranks[i] = Text("rank" + marks[i], icon.transform, 0.12f, 0f, marks[i]);
				ranks[i].SetActive(false);
			}
			icon.AddComponent<levelSelectRank>().m_rankIcons = ranks;
			return go;
		}).transform;
	}

	/* === The older weapon select (WeaponSelect) ======================= */

	static void WeaponSelect()
	{
		Loader();
		Camera camera = MainCamera(0f, 0.5f, -6f);
		Animation moves = camera.gameObject.AddComponent<Animation>();
		moves.AddClip(new AnimationClip("weaponToLevelSelect", 1f, WrapMode.Once), "weaponToLevelSelect");
		moves.AddClip(new AnimationClip("levelToWeaponSelect", 1f, WrapMode.Once), "levelToWeaponSelect");
		GameObject manager = Prefabs.Obj("levelSelectManager");
		manager.tag = "levelselectmanager";
		LevelSelectManager screens = manager.AddComponent<LevelSelectManager>();
		screens.loadingScreen = LoadingScreen();
		Heading();
		// This reads the weapon lists of the cached GameManager prefab, so the icon counts follow
		// the lists of primary and secondary weapons.
		weaponList weapons = GameManagerPrefab.Get().GetComponent<weaponList>();
		screens.characterSetupList = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			// With i from 0 to 3 the four setups stand at x -3, -1, 1 and 3.
			screens.characterSetupList[i] = WeaponSetup(i, -3f + 2f * i, weapons).transform;
		}
	}

	static weaponSelectSetup WeaponSetup(int player, float x, weaponList weapons)
	{
		// The setups are named weaponSetup1 to weaponSetup4, while playerID runs from 0 to 3.
		GameObject go = Prefabs.Obj("weaponSetup" + (player + 1), null, x, 0f, 0f);
		go.AddComponent<BoxCollider>().size = new Vector3(1f, 1.5f, 0.5f);
		weaponSelectSetup setup = go.AddComponent<weaponSelectSetup>();
		setup.playerID = player;
		setup.characterModel = Prefabs.Obj("model", go.transform).transform;
		setup.primaryText = Text("primaryText", go.transform, 0f, -1f, "").GetComponent<TextMesh>();
		setup.secondaryText = Text("secondaryText", go.transform, 0f, -1.3f, "").GetComponent<TextMesh>();
		for (int type = 0; type < 2; type++)
		{
			Transform[] list = type == 0 ? weapons.primaryWeapon : weapons.secondaryWeapon;
			for (int id = 0; id < list.Length; id++)
			{
				// Icon id n sits at x -0.3 + 0.6n: id 0 at -0.3, id 6 at 3.3. Primaries are at y
				// -1.7 and secondaries 0.4 lower.
				GameObject icon = Prefabs.Obj((type == 0 ? "primaryIcon" : "secondaryIcon") + id, go.transform, -0.3f + 0.6f * id, -1.7f - 0.4f * type, 0f);
				Prefabs.Mesh(icon);
				icon.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.3f, 0.1f);
				weaponIconSelect weaponIcon = icon.AddComponent<weaponIconSelect>();
				weaponIcon.iconIndex = id;
				weaponIcon.weaponType = type;
				// The icon index and the weapon id are both the position in the list.
				weaponIcon.weaponID = id;
				weaponIcon.weaponScript = setup;
			}
		}
		GameObject choices = Prefabs.Obj("characterChoice", go.transform, 0f, 1.2f, 0f);
		choices.tag = "characterchoice";
		characterChoiceBehaviour choice = choices.AddComponent<characterChoiceBehaviour>();
		// There is one character icon per avatar, stacked upward 0.35 apart.
		choice.iconsCharacters = new Transform[weapons.getAvatarCount()];
		for (int i = 0; i < choice.iconsCharacters.Length; i++)
		{
			GameObject icon = Prefabs.Obj("characterIcon" + i, choices.transform, 0f, 0.35f * i, 0f);
			Prefabs.Mesh(icon, 2);
			icon.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.3f, 0.1f);
			icon.AddComponent<characterIconSelect>().iconIndex = i;
			choice.iconsCharacters[i] = icon.transform;
		}
		setup.characterChoice = choice;
		return setup;
	}

	/* === demoQuit ====================================================== */

	static void DemoQuit()
	{
		Loader();
		MainCamera(0f, 0f, -10f);
		// The one-element arrays are set before Page and Item run, since both read them. Page
		// still assigns three colours per state.
		s_selected = new Material[] { new Material { name = "menuSelected" } };
		s_unselected = new Material[] { new Material { name = "menuUnselected" } };
		// This page has no parent and no loading screen.
		menuBehaviour page = Page("thanks", null, null);
		Text("thanks", page.transform, 0f, 2f, "thanks for playing the demo");
		// The page has a single item, with no target.
		page.menuItems = new selectMenu[] { Item(page, "vote for us on greenlight", 0f, 0f, menuFunctionType.greenlight, null) };
	}
}
