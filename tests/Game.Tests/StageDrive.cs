using System;
using UnityEngine;

// Drives a stage made with the stage kit (play/StageScene.cs) for the pickup, HUD and audio tests: a stage whose wave
// never spawns (the tests place their enemies), the keyboard-and-mouse player's fire and walk.
static class StageDrive
{
	// The stage started and the avatar dropped in (one player on the keyboard and mouse)
	public static void Stage(float levelTime = 60f, Action<GameObject> extra = null)
	{
		StageScene.Register(new StageSetup {
			waves = new[] { StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(Prefabs.Keg(), 20, 1, 1)) },
			spawnEnabled = false,
			levelTime = levelTime,
			extra = extra,
		});
		StageScene.Players(new[] { inputType.key_and_joypad }, 0);
		Host.LoadScene(StageScene.NormalName);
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
		for (int i = 0; i < frames && target.activeInHierarchy; i++)
		{
			StageScene.AimAt(target.transform.position);
			StageScene.Fire(true);
			Host.Frame();
		}
		StageScene.Fire(false);
	}

	// W A S D held towards the target until the avatar stands on it
	public static void WalkTo(Transform avatar, Vector3 target, int frames = 300)
	{
		for (int i = 0; i < frames; i++)
		{
			Vector3 d = target - avatar.position;
			d.y = 0f;
			bool there = d.magnitude < 0.15f;
			Host.SetKey(KeyCode.W, !there && d.z > 0.1f);
			Host.SetKey(KeyCode.S, !there && d.z < -0.1f);
			Host.SetKey(KeyCode.D, !there && d.x > 0.1f);
			Host.SetKey(KeyCode.A, !there && d.x < -0.1f);
			if (there) break;
			Host.Frame();
		}
		Host.SetKey(KeyCode.W, false); Host.SetKey(KeyCode.S, false); Host.SetKey(KeyCode.D, false); Host.SetKey(KeyCode.A, false);
	}

	public static cactus_behaviour Avatar() { return GameObject.FindWithTag("player").GetComponent<cactus_behaviour>(); }
}
