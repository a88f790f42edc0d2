using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The stage's enemy waves (EnemySpawnManager with its CSpawnWave/CEnemy pools and the spawn emitters) in a stage
// made with the stage kit (play/StageScene.cs); the level script is spawnGroupToggleScript (toggles on event 1).
[Collection("Host")]
public class WaveTests
{
	/// <summary>
	/// These are static because the level script lambda sets them while the scene builds, and the
	/// tests read them afterwards.
	/// </summary>
	static GameObject s_gateOpen, s_gateShut;

	// Two waves: two kegs (event 1), then one drone (event 2). Emitters: two for both kinds, one for both kinds but
	// too near the player (3 m at least), one for drones only. The player stands at the middle.
	static void Stage()
	{
		Transform keg = Prefabs.Keg(), d = Prefabs.Drone();
		StageScene.Register(new StageSetup {
			waves = new[] {
				StageScene.Wave(1, 0.2f, 1, 2, StageScene.Enemies(keg, 2, 2, 1)),
				StageScene.Wave(2, 0.2f, 1, 1, StageScene.Enemies(d, 1, 1, 1)) },
			emitterPositions = new[] { new Vector3(-5f, 0f, 5f), new Vector3(5f, 0f, 5f) },
			spawnMethod = spawnMethodType.instant,
			minSpawnDistance = 3f,
			levelScript = go => {
				spawnGroupToggleScript t = go.AddComponent<spawnGroupToggleScript>();
				s_gateOpen = Prefabs.Obj("gateOpen");
				s_gateShut = Prefabs.Obj("gateShut");
				t.m_startActive = new[] { s_gateOpen };
				t.m_startDeactivate = new[] { s_gateShut };
			},
			extra = level => {
				// Too near the player to be used.
				StageScene.Emitter(new Vector3(0f, 0f, 1f), spawnMethodType.instant, 3f, 30f, keg, d);
				// Drones only, so the second wave's drone has to come from here.
				StageScene.Emitter(new Vector3(0f, 0f, -6f), spawnMethodType.instant, 3f, 30f, d);
			},
		});
	}

	// Runs frames, noting where each enemy was first seen active (its spawn point)
	static void Run(int frames, Dictionary<GameObject, Vector3> spawns)
	{
		for (int i = 0; i < frames; i++)
		{
			Host.Frame();
			// FindGameObjectsWithTag returns only active objects, so the first position seen is
			// where the enemy spawned.
			foreach (GameObject e in GameObject.FindGameObjectsWithTag("enemy"))
				if (!spawns.ContainsKey(e)) spawns[e] = e.transform.position;
		}
	}

	static GameObject[] Active() { return GameObject.FindGameObjectsWithTag("enemy"); }

	static void KillAll()
	{
		// Each enemy is sent Die rather than shot.
		foreach (GameObject e in Active()) e.SendMessage("Die");
	}

	[Fact]
	public void TwoWavesSpawnAtValidEmittersRaiseTheClearedWavesEventAndClearTheStage()
	{
		Host.Reset();
		Stage();
		Host.LoadScene(StageScene.NormalName);
		var spawns = new Dictionary<GameObject, Vector3>();
		Run(60, spawns);

		// the first wave: both kegs, at the two emitters for kegs that are far enough from the player
		Assert.Equal(2, spawns.Count);
		var points = new List<Vector3>();
		foreach (var s in spawns)
		{
			Assert.StartsWith("enemyKeg", s.Key.name);
			points.Add(s.Value);
		}
		Assert.Contains(new Vector3(-5f, 0f, 5f), points);
		Assert.Contains(new Vector3(5f, 0f, 5f), points);
		Assert.True(s_gateOpen.activeSelf);
		Assert.False(s_gateShut.activeSelf);

		// the first wave down: its event (1) reaches the level script, and the second wave's drone comes
		KillAll();
		// Cleared so that only the second wave's spawns are counted.
		spawns.Clear();
		Run(30, spawns);
		Assert.False(s_gateOpen.activeSelf);
		Assert.True(s_gateShut.activeSelf);
		Assert.Single(spawns);
		foreach (var s in spawns)
		{
			Assert.StartsWith("enemyDrone", s.Key.name);
			Assert.Equal(new Vector3(0f, 0f, -6f), s.Value);
		}
		// No score is saved while a wave is still to come.
		Assert.False(PlayerPrefs.HasKey("level1Score0"));

		// the last enemy down: event 2 (nothing for this script) and the stage clear starts (score saved)
		KillAll();
		Run(30, spawns);
		Assert.Empty(Active());
		Assert.False(s_gateOpen.activeSelf);
		Assert.True(PlayerPrefs.HasKey("level1Score0"));
		// The clear node is shown some frames after the score is saved.
		Run(400, spawns);
		Assert.True(StageScene.HudScript().m_stageClearNode.gameObject.activeInHierarchy);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SpawningStopsWhileDisabled()
	{
		Host.Reset();
		Stage();
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(5);
		EnemySpawnManager spawner = StageScene.Spawner();
		Assert.Single(Active());	// the first keg; the second is due 0.2 s later
		spawner.setSpawnEnabled(false);	// as a level script or the tutorial does
		KillAll();
		// At 120 frames, well past the 0.2 s gap, the second keg would have come if spawning ran.
		Host.Frames(120);
		Assert.Empty(Active());
		Assert.True(s_gateOpen.activeSelf);	// the wave is not over: one keg still to come

		spawner.setSpawnEnabled(true);
		Host.Frames(30);
		Assert.Single(Active());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheTutorialRepeatsAClearedWaveAndEndsOneEarly()
	{
		Host.Reset();
		Stage();
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(60);
		EnemySpawnManager spawner = StageScene.Spawner();

		// tutorialManagerNew: spawning off at the wave's event; the objective unmet, the wave again
		spawner.setSpawnEnabled(false);
		KillAll();
		// The first wave's event has already toggled the gates.
		Host.Frames(5);
		Assert.False(s_gateOpen.activeSelf);
		// This makes the first wave run again from its first keg. The second keg is due 0.2 s
		// later, so only one is out after 5 frames.
		spawner.resetPreviousWave();
		spawner.setSpawnEnabled(true);
		Host.Frames(5);
		GameObject[] again = Active();
		Assert.Single(again);
		Assert.StartsWith("enemyKeg", again[0].name);

		// the objective met: the wave ends with the enemies it has out, then its event comes again
		spawner.endCurrentWave();
		Host.Frames(60);
		Assert.Single(Active());
		KillAll();
		Host.Frames(30);
		// Event 1 reaches the level script again and toggles the gates back.
		Assert.True(s_gateOpen.activeSelf);
		Assert.StartsWith("enemyDrone", Active()[0].name);
		Assert.Empty(Host.Exceptions);
	}
}
