using System;
using UnityEngine;

// Drives a stage made with the stage kit (play/StageScene.cs): the players as character select leaves them, a stage
// whose wave never spawns (the tests place their enemies), enemies placed, the keyboard-and-mouse player's aim, fire
// and walk.
static class StageDrive
{
	/// <summary>Sets the players as character select and level select leave them: GameManager(Clone) made if missing,
	/// each player's device (inputType) and avatar (PlayerPrefs "p{n}Avatar" = avatars[i], else i).</summary>
	public static GameManager Players(inputType[] inputs, params int[] avatars)
	{
		// The GameManager is made only on the first call. Later calls reuse it, so the reset below
		// has to clear the devices of the previous call.
		if (GameManager.Script() == null)
			Host.Build(() => UnityEngine.Object.Instantiate(StageScene.GameManagerPrefabSource()));
		GameManager gm = GameManager.Script();
		// Cleared first so that players set by an earlier, longer inputs array do not stay on.
		gm.resetPlayerInput();
		for (int i = 0; i < inputs.Length; i++)
		{
			gm.setPlayerInput(i, inputs[i]);
			// When avatars is shorter than inputs, player i falls back to avatar i.
			gm.setPlayerAvatar(i, i < avatars.Length ? avatars[i] : i);
		}
		return gm;
	}

	/// <summary>Points the mouse at a point of the stage (the keyboard-and-mouse player aims there).</summary>
	public static void AimAt(Vector3 world)
	{
		Host.SetMousePosition(Camera.main.WorldToScreenPoint(world));
	}

	/// <summary>Holds or releases fire for the keyboard-and-mouse player (mouse button 0).</summary>
	public static void Fire(bool down) { Host.SetMouseButton(0, down); }

	/// <summary>Places an enemy of this kind (a prefab) on the stage now, already spawned (spawnMethodType.instant).</summary>
	public static GameObject PlaceEnemy(Transform kind, Vector3 position)
	{
		// Instantiate on a Transform returns an Object, hence the cast.
		Transform t = (Transform)UnityEngine.Object.Instantiate(kind, position, Quaternion.identity);
		// The instant spawn type makes the enemy active now, without a spawn method. SendMessage
		// logs an error if no component takes setSpawnType.
		t.SendMessage("setSpawnType", spawnMethodType.instant);
		return t.gameObject;
	}

	/// <summary>
	/// Null when the scene has no object named "LevelManager".
	/// </summary>
	public static LevelManager Level() { GameObject g = GameObject.Find("LevelManager"); return g ? (LevelManager)g.GetComponent(typeof(LevelManager)) : null; }

	// The stage started and the avatar dropped in (one player on the keyboard and mouse)
	public static void Stage(float levelTime = 60f, Action<GameObject> extra = null)
	{
		// The wave holds 20 kegs, but spawnEnabled is false, so none come.
		StageScene.Register(new StageSetup {
			waves = new[] { StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(Prefabs.Keg(), 20, 1, 1)) },
			spawnEnabled = false,
			levelTime = levelTime,
			extra = extra,
		});
		// Players are set after Register and before the scene loads, which reads them.
		Players(new[] { inputType.key_and_joypad }, 0);
		Host.LoadScene(StageScene.NormalName);
		// The 150 frames cover the camera, the HUD and the avatar's drop, as in StageTests.
		Host.Frames(150);
	}

	// A keg that stands still and falls to one hit, dropping this many volts
	public static Transform Keg(int drops = 1, int points = 100)
	{
		return Prefabs.Keg("enemyKeg", k => { k.m_hitPoints = 1; k.m_moveSpeed = 0f; k.m_dropCount = drops; k.m_enemyPoints = points; });
	}

	// Fire held, aimed at the target, until it is down
	public static void ShootDown(GameObject target, int frames = 300)
	{
		// The loop stops as soon as the target is down. The frame cap keeps a target that never
		// dies from running forever.
		for (int i = 0; i < frames && target.activeInHierarchy; i++)
		{
			AimAt(target.transform.position);
			Fire(true);
			Host.Frame();
		}
		// Fire is released even when the target is still up after the cap.
		Fire(false);
	}

	// W A S D held towards the target until the avatar stands on it
	public static void WalkTo(Transform avatar, Vector3 target, int frames = 300)
	{
		for (int i = 0; i < frames; i++)
		{
			Vector3 d = target - avatar.position;
			// Height is ignored, so the avatar's y never stops it counting as there.
			d.y = 0f;
			// Within 0.15 m all keys come off. Each axis also has a 0.1 m dead zone, so a key is
			// not held for a small offset. For example, d = (0.12, 0, 0.05) has a magnitude of
			// 0.13, which counts as there.
			bool there = d.magnitude < 0.15f;
			Host.SetKey(KeyCode.W, !there && d.z > 0.1f);
			Host.SetKey(KeyCode.S, !there && d.z < -0.1f);
			Host.SetKey(KeyCode.D, !there && d.x > 0.1f);
			Host.SetKey(KeyCode.A, !there && d.x < -0.1f);
			// The loop breaks before Frame, so the released keys take effect on the next frame
			// run.
			if (there) break;
			Host.Frame();
		}
		// All four keys are released, including when the frames ran out first.
		Host.SetKey(KeyCode.W, false); Host.SetKey(KeyCode.S, false); Host.SetKey(KeyCode.D, false); Host.SetKey(KeyCode.A, false);
	}

	/// <summary>
	/// Throws if no object is tagged "player", since FindWithTag then returns null.
	/// </summary>
	public static cactus_behaviour Avatar() { return GameObject.FindWithTag("player").GetComponent<cactus_behaviour>(); }
}
