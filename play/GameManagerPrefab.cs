// The GameManager prefab as the project held it: GameManager, levelList, weaponList, DebugGUI and FPSCounter
// (disabled) on one object tagged "gamemanager". MainGameObjectLoader (and LevelManager) instantiate it once as
// "GameManager(Clone)". An asset: made once per world (Host.Reset drops it) and shared by every scene that holds it.
using UnityEngine;

public static class GameManagerPrefab
{
	static GameObject s_prefab;

	// The stages of levelList (the stage grid of levelSelectTextTemp, next level at stage clear)
	public static readonly levelEntry[] Levels = {
		new levelEntry { m_name = "Tutorial", m_scene = "tutorial", m_type = levelType.tutorial },
		new levelEntry { m_name = "Quarantine Bay", m_scene = "level1", m_type = levelType.normal },
		new levelEntry { m_name = "Hive Deck", m_scene = StageScene.HiveName, m_type = levelType.normal },
		new levelEntry { m_name = "Embryo", m_scene = StageScene.EmbryoName, m_type = levelType.boss },
		new levelEntry { m_name = "Queen", m_scene = StageScene.QueenName, m_type = levelType.boss },
	};

	public static GameObject Get()
	{
		if (s_prefab) return s_prefab;
		Transform assault = Prefabs.Assault(), blaster = Prefabs.Weapon("weapon_blaster", fireType.emitter, false, g => { g.fireRate = 0.15f; });
		Transform stream = Prefabs.Stream(), burner = Prefabs.Weapon("weapon_burner", fireType.emitter, true, g => { g.fuelRate = 2f; });
		// the weapons of each fire type: primaries in the hand, fuel weapons on the back (play/WeaponPrefabs.cs)
		Transform scattershot = WeaponPrefabs.Scattershot(), spreadshot = WeaponPrefabs.Spreadshot(), carbine = WeaponPrefabs.Carbine(), homing = WeaponPrefabs.Homing(), laser = WeaponPrefabs.Laser();
		Transform grenade = WeaponPrefabs.Grenade(true, true), mine = WeaponPrefabs.Grenade(false, true), cannon = WeaponPrefabs.Cannon(), rocket = WeaponPrefabs.Rocket(), missiles = WeaponPrefabs.MicroMissiles();
		avatarType[] avatars = {
			Avatar("cactus", new Color(0.3f, 0.9f, 0.3f, 1f), 0, carbine, rocket),
			Avatar("agave", new Color(0.3f, 0.6f, 1f, 1f), 0, spreadshot, cannon),
			Avatar("saguaro", new Color(1f, 0.6f, 0.2f, 1f), 0, homing, grenade),
			Avatar("yucca", new Color(1f, 0.9f, 0.3f, 1f), 0, scattershot, mine),
			Avatar("ocotillo", new Color(0.9f, 0.3f, 0.8f, 1f), 1, laser, missiles),	// unlocked by the first boss
		};
		s_prefab = Host.Prefab(() => {
			GameObject go = new GameObject("GameManager");
			go.tag = "gamemanager";
			go.AddComponent<GameManager>();
			levelList levels = go.AddComponent<levelList>();
			levels.m_mainLevels = Levels;
			weaponList weapons = go.AddComponent<weaponList>();
			weapons.avatarCharacters = avatars;
			weapons.primaryWeapon = new Transform[] { assault, blaster, scattershot, spreadshot, carbine, homing, laser };
			weapons.secondaryWeapon = new Transform[] { stream, burner, grenade, mine, cannon, rocket, missiles };
			DebugGUI debug = go.AddComponent<DebugGUI>();
			debug.fpsPlayer = CameraAvatar("cactus_fps", false);
			debug.shoulderPlayer = CameraAvatar("cactus_shoulder", true);
			go.AddComponent<FPSCounter>().enabled = false;
			return go;
		});
		return s_prefab;
	}

	// The debug panel's fps and shoulder avatars: the avatar holding the camera its mode looks through
	// (cactus_behaviour.fpsCamera, the main camera while the stage's own is off), behind it in shoulder mode
	static Transform CameraAvatar(string name, bool thirdPerson)
	{
		return Host.Prefab(() => {
			cactus_behaviour cactus = Prefabs.Avatar(name).GetComponent<cactus_behaviour>();
			GameObject cam = Prefabs.Obj("fpsCamera", cactus.transform, 0f, 1f, 0f);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>().fieldOfView = 70f;
			cam.AddComponent<AudioListener>();
			cam.AddComponent<AudioLowPassFilter>();
			cam.AddComponent<lowpassEffectScript>();
			cactus.fpsCamera = cam.transform;
			cactus.thirdPerson = thirdPerson;
			return cactus.gameObject;
		}).transform;
	}

	// One avatarType: the stage avatar (play/Prefabs.cs), the character-select preview (selectNew, with the
	// holder's cs_* poses), the older weapon-select model (select: characterSelectBehaviour), icon, colour, unlock
	// level ("unlockCharacter" at least this) and its two weapons with their badges.
	static avatarType Avatar(string name, Color color, int unlock, Transform primary, Transform secondary)
	{
		avatarType a = new avatarType();
		a.name = name;
		a.color = color;
		a.m_unlock = unlock;
		a.avatar = Prefabs.Avatar(name);
		a.selectNew = Host.Prefab(() => {
			GameObject go = Prefabs.Obj(name + "_preview");
			Prefabs.Mesh(go);
			Animation anim = go.AddComponent<Animation>();
			anim.clip = new AnimationClip("cs_idle", 1f, WrapMode.Loop);
			anim.AddClip(new AnimationClip("cs_idle_to_ready", 0.5f, WrapMode.Once), "cs_idle_to_ready");
			anim.AddClip(new AnimationClip("cs_ready", 1f, WrapMode.Loop), "cs_ready");
			anim.AddClip(new AnimationClip("cs_ready_to_idle", 0.5f, WrapMode.Once), "cs_ready_to_idle");
			return go;
		}).transform;
		a.select = Host.Prefab(() => {
			GameObject go = Prefabs.Obj(name + "_select");
			Prefabs.Mesh(go);
			characterSelectBehaviour model = go.AddComponent<characterSelectBehaviour>();
			model.weaponAttach1 = Prefabs.Obj("weaponAttach1", go.transform, 0.2f, 0.5f, 0f).transform;
			model.weaponAttach2 = Prefabs.Obj("weaponAttach2", go.transform, -0.2f, 0.5f, 0f).transform;
			Animation anim = go.AddComponent<Animation>();
			anim.AddClip(new AnimationClip("weapon_select_swap_primary", 0.666f, WrapMode.Once), "weapon_select_swap_primary");
			anim.AddClip(new AnimationClip("weapon_select_swap_secondary", 0.666f, WrapMode.Once), "weapon_select_swap_secondary");
			return go;
		}).transform;
		a.texture = Prefabs.Texture(name + "_icon");
		a.primaryWeapon = primary;
		a.primaryBadge = Prefabs.Texture(primary.name + "_badge");
		a.secondaryWeapon = secondary;
		a.secondaryBadge = Prefabs.Texture(secondary.name + "_badge");
		return a;
	}
}
