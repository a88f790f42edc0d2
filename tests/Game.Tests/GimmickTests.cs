using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The stage gimmicks, driven by "advanceState" from the waves' events (EnemySpawnManager -> LevelManager.levelEvent).
[Collection("Host")]
public class GimmickTests
{
	/// <summary>
	/// Counts only enemies that are active in the hierarchy and have a solid collider. Tagged
	/// objects with a trigger collider are left out, and every enemy-tagged object needs a
	/// collider.
	/// </summary>
	static GameObject[] Enemies() { return GameObject.FindGameObjectsWithTag("enemy").Where(e => e.activeInHierarchy && !e.collider.isTrigger).ToArray(); }

	// Shoots at the nearest enemy until none is left (or the time is up)
	static void ShootAll(int maxFrames)
	{
		for (int i = 0; i < maxFrames; i++)
		{
			GameObject[] enemies = Enemies();
			// The check for i > 0 makes at least one frame run even when nothing is out yet.
			if (enemies.Length == 0 && i > 0) break;
			if (enemies.Length > 0) StageDrive.AimAt(enemies[0].transform.position);
			// Fire is held only while there is something to aim at.
			StageDrive.Fire(enemies.Length > 0);
			Host.Frame();
		}
		// Fire is released so later steps do not keep shooting.
		StageDrive.Fire(false);
	}

	// Runs frames until an enemy is out, then gives where it is
	static Vector3 NextSpawn(int maxFrames)
	{
		// The wait is bounded by maxFrames. If nothing spawns, the assert below fails instead of
		// the loop spinning.
		for (int i = 0; i < maxFrames && Enemies().Length == 0; i++) Host.Frame();
		GameObject[] enemies = Enemies();
		Assert.NotEmpty(enemies);
		return enemies[0].transform.position;
	}

	[Fact]
	public void ClearedWaveMovesTheSpawnersOfATravelStage()
	{
		Host.Reset();
		Transform keg = Prefabs.Keg();
		GameObject first = null, second = null;
		StageSetup setup = new StageSetup {
			enemyKinds = new[] { keg },
			waves = new[] { StageScene.Wave(1, 0.5f, 1, 1, StageScene.Enemies(keg, 1, 2)), StageScene.Wave(-1, 0.5f, 1, 1, StageScene.Enemies(keg, 2, 2)) },
			emitterPositions = new Vector3[0],
			levelScript = go => {
				first = StageScene.Emitter(new Vector3(-5f, 0f, 5f), spawnMethodType.drop, 0f, 30f, keg);
				second = StageScene.Emitter(new Vector3(5f, 0f, -5f), spawnMethodType.drop, 0f, 30f, keg);
				travelScript travel = go.AddComponent<travelScript>();
				travel.m_firstSpawns = new[] { first };
				travel.m_secondSpawns = new[] { second };
				travel.m_thirdSpawns = travel.m_firstInstantSpawns = travel.m_secondInstantSpawns = travel.m_thirdInstantSpawns = new GameObject[0];
				travel.m_deactivateDistance = 100f;
			},
		};
		StageScene.Register(setup);
		StageDrive.Players(new[] { inputType.keyboard });
		Host.LoadScene(setup.scene);
		// The first wave comes from the first emitter, at x -5.
		Assert.Equal(-5f, NextSpawn(600).x, 1);
		ShootAll(1200);
		// Clearing the wave switches the first emitter off within 300 frames.
		for (int i = 0; i < 300 && first.activeSelf; i++) Host.Frame();
		Assert.False(first.activeSelf);
		Assert.True(second.activeSelf);
		// The next wave comes from the second emitter, at x 5.
		Assert.Equal(5f, NextSpawn(600).x, 1);
		Assert.Empty(Host.Exceptions);
	}

	// blockBehaviour: a dropped block asked again once its neighbours have fallen stays dropped
	[Fact]
	public void ADroppedBlockStaysDroppedWhenItsNeighboursFall()
	{
		Host.Reset();
		blockBehaviour block = GimmickScenes.Block(0f, 0f);
		// Four diagonal neighbours at (±1, ±1).
		blockBehaviour[] around = { GimmickScenes.Block(1f, 1f), GimmickScenes.Block(-1f, 1f), GimmickScenes.Block(-1f, -1f), GimmickScenes.Block(1f, -1f) };
		Host.Frame();
		Assert.True(block.dropBlock(0, 0f));
		// Two neighbours lose their layer-11 ground, which is what the dropped block checks.
		around[0].groundCollision.gameObject.SetActive(false);
		around[1].groundCollision.gameObject.SetActive(false);
		Assert.False(block.dropBlock(0, 0f));
		Assert.Equal(-1, block.checkBlock());
		Assert.Empty(Host.Exceptions);
	}

	// blockScriptEscalator: switching asked again while the earlier switching waits runs one switching loop, whose
	// low and high spells each last their 2 s
	[Fact]
	public void EscalatorSwitchingAskedAgainKeepsOneLoop()
	{
		Host.Reset();
		blockScriptEscalator block = GimmickScenes.EscalatorBlock();
		Host.Frame();
		block.StartCoroutine(block.changeState(0, 2f, 0, true));
		Host.Frames(66);
		// Asked again 66 frames in, while the first switching still waits.
		block.StartCoroutine(block.changeState(0, 2f, 0, true));
		bool high = false;
		// Changes of the pillar are timed from the second call. Every spell must last at least 120
		// frames (2 s). If two loops ran, they would interleave and switch sooner.
		for (int i = 1, last = 0; i <= 900; i++)
		{
			Host.Frame();
			if (block.m_pillarCollision.gameObject.activeSelf == high) continue;
			high = !high;
			Assert.True(i - last >= 120, "changed after " + (i - last) + " frames");
			last = i;
		}
		Assert.Empty(Host.Exceptions);
	}
}
