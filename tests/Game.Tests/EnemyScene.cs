using System.Reflection;
using UnityEngine;

// A stage for one enemy kind (play/StageScene.cs, play/EnemyPrefabs.cs): one wave of one enemy at an emitter, the
// players at the middle; and what the tests read back (the players' kills and score, their health).
static class EnemyScene
{
	// (after Host.Reset: the kind is an asset made for this run)
	public static GameObject[] Stage(Transform kind, Vector3 at, spawnMethodType method, params inputType[] players)
	{
		StageScene.Register(new StageSetup {
			waves = new[] { StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(kind, 1, 1, 1)) },
			emitterPositions = new[] { at },
			spawnMethod = method,
			minSpawnDistance = 0f,
			extra = EnemyPrefabs.SceneParts,
		});
		// With no players given, one keyboard player.
		StageDrive.Players(players.Length > 0 ? players : new[] { inputType.keyboard });
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);	// the stage starts, the avatars drop in
		return Players();
	}

	// The avatars, in player order
	public static GameObject[] Players()
	{
		var list = new System.Collections.Generic.List<GameObject>();
		foreach (GameObject p in GameObject.FindGameObjectsWithTag("player"))
			if (p.GetComponent<cactus_behaviour>() != null) list.Add(p);
		// Sorted by player id, since FindGameObjectsWithTag returns the avatars in no set order.
		list.Sort((a, b) => a.GetComponent<cactus_behaviour>().getPlayerID().CompareTo(b.GetComponent<cactus_behaviour>().getPlayerID()));
		return list.ToArray();
	}

	public static float Health(GameObject player) { return player.GetComponent<cactus_behaviour>().hitPoints; }

	// Runs frames until the player is hurt (or the frames run out)
	public static bool UntilHurt(GameObject player, int frames)
	{
		// Anything below 5 hit points counts as hurt.
		for (int i = 0; i < frames && Health(player) >= 5f; i++) Host.Frame();
		return Health(player) < 5f;
	}

	public static playerStatsType Stats(int player)
	{
		// playerStats is private to LevelManager and read by reflection. Renaming it breaks this
		// at run time, not at compile time.
		FieldInfo f = typeof(LevelManager).GetField("playerStats", BindingFlags.NonPublic | BindingFlags.Instance);
		return ((playerStatsType[])f.GetValue(StageDrive.Level()))[player];
	}

	// One of the player's own bullets (its gun's emitter, with its bullet id) fired from `from` through `to` (it lives
	// 0.2 s: 5 units)
	public static void Shoot(GameObject player, Vector3 from, Vector3 to)
	{
		ParticleEmitter fire = player.GetComponentInChildren<gun_behaviour>().fireParticles.particleEmitter;
		fire.Emit(from, (to - from).normalized * 25f, 0.1f, 0.2f, Color.white);
	}

	// Shoots the enemy from beside it, at height y, until the player (index) is credited a kill or frames run out
	public static void ShootUntilKill(GameObject player, int index, GameObject enemy, int frames, float y = 0.3f)
	{
		for (int i = 0; i < frames && Stats(index).kills == 0; i++)
		{
			Vector3 at = enemy.transform.position;
			// A shot every fourth frame, starting 1.5 to the enemy's left and aimed at where it
			// stands now.
			if (i % 4 == 0) Shoot(player, new Vector3(at.x - 1.5f, y, at.z), new Vector3(at.x, y, at.z));
			Host.Frame();
		}
	}
}
