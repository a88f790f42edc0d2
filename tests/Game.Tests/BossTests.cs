using UnityEngine;
using Xunit;

// The bosses as their prefabs hold them (play/EnemyPrefabs.cs) on a stage made as the start builds one: the
// Embryo spawned by its wave fights through its phases and its death ends the stage; so does the Queen, through her
// balls of wasps and her standing phases; the prototype queen keeps its wasps orbiting; the avatar waits through the
// Embryo's intro; a boss stage with two players holds one boss. (The Embryo's ownerless hit is in CombatTests.)
[Collection("Host")]
public class BossTests
{
	// Embryo: after its intro dialogue (advanced by fire presses) it attacks the player (barrage, thump); the player's
	// fire takes it through its six phases (jumps between them, the boss bar falls), its death credits the shooter
	// and, the wave's last enemy gone, the stage clears
	[Fact]
	public void EmbryoFightsThroughItsPhasesAndItsDeathClearsTheStage()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(EnemyPrefabs.Egg(2), new Vector3(0f, 0f, 3f), spawnMethodType.drop)[0];
		GameObject egg = GameObject.FindWithTag("enemy");
		bossEggBehaviour script = egg.GetComponent<bossEggBehaviour>();
		HUDBehaviour hud = StageScene.HudScript();
		GameObject catcher = script.bulletCatcher.gameObject;
		bool hurt = false;
		float bar = 0f;
		// The loop is capped at 3600 frames and ends early once the stage-clear node shows, so a
		// stuck fight fails the asserts instead of hanging.
		for (int i = 0; i < 3600 && !hud.m_stageClearNode.gameObject.activeInHierarchy; i++)
		{
			StageDrive.Fire(i % 20 < 2);	// dialogue lines advance on fire presses
			// Shots only go out while the bullet catcher is on the enemy catcher layer, and then
			// every sixth frame. Each shot starts 1.5 units left of the egg and 0.5 up, and aims
			// at its centre height.
			if (i % 6 == 0 && catcher.layer == Prefabs.LayerCatcherEnemy)
				EnemyScene.Shoot(player, egg.transform.position + new Vector3(-1.5f, 0.5f, 0f), egg.transform.position + new Vector3(0f, 0.5f, 0f));
			Host.Frame();
			// Once set, hurt stays true for the rest of the fight.
			hurt |= EnemyScene.Health(player) < 5f;
			// Only the largest mask offset is kept. Above 0.5, more than half the boss bar has
			// gone.
			bar = Mathf.Max(bar, hud.enemyCounter.renderer.materials[0].GetTextureOffset("_MaskTex").x);
		}
		Assert.True(hurt);
		Assert.True(bar > 0.5f);
		Assert.True(hud.m_stageClearNode.gameObject.activeInHierarchy);
		Assert.Equal(6, EnemyScene.Stats(0).kills);	// each phase's break is credited by damage share
		// At least 5000 points per phase across six phases.
		Assert.True(EnemyScene.Stats(0).score >= 6 * 5000);
		Assert.Empty(Host.Exceptions);
	}

	// The Embryo's stage as the start registers it, with two players: its wave spawns one Embryo, not one per the
	// enemy factor
	[Fact]
	public void ABossStageWithTwoPlayersHoldsOneBoss()
	{
		Host.Reset();
		StageScene.Register();
		StageDrive.Players(new[] { inputType.key_and_joypad, inputType.joypad1 });
		Host.LoadScene(StageScene.EmbryoName);
		Host.Frames(600);
		Assert.Single(Object.FindObjectsOfType(typeof(bossEggBehaviour)));
	}

	// Embryo's intro: the avatar dropped in waits in its dialogue state, so fire held through it does the boss no harm
	[Fact]
	public void FireHeldThroughTheEmbryosIntroDoesItNoHarm()
	{
		Host.Reset();
		// Fire is already held when the stage starts, so it stays down through the whole intro.
		StageDrive.Fire(true);
		GameObject player = EnemyScene.Stage(EnemyPrefabs.Egg(), new Vector3(0f, 0f, 3f), spawnMethodType.drop)[0];
		Host.Frames(60);
		Assert.Equal(avatarState.dialogue, (avatarState)player.GetComponent<cactus_behaviour>().getCharacterState());
		// 60 is taken as the Embryo's unhurt hit points.
		Assert.Equal(60, ((bossEggBehaviour)Object.FindObjectOfType(typeof(bossEggBehaviour))).hitPoints);
	}

	// Queen: spawned by her wave, she balls up with her wasps, which sting the player; each wasp the player's fire
	// downs hurts her (the boss bar falls). Standing between balls she fires burst pods (their rings and bodies hit),
	// then slashes a player next to her and grows vines toward him. The end of her third standing phase is her death:
	// each standing phase's break is credited to the shooter and the stage clears.
	[Fact]
	public void QueenFightsThroughHerBallsAndStandsAndHerDeathClearsTheStage()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(EnemyPrefabs.Queen(40), new Vector3(0f, 0f, 4f), spawnMethodType.drop)[0];
		GameObject queen = ((Component)Object.FindObjectOfType(typeof(enemyBossQueenBehaviour))).gameObject;
		HUDBehaviour hud = StageScene.HudScript();
		bool[] hurtInPhase = new bool[6];
		bool stung = false;
		// Capped at 4000 frames, ending early on stage clear.
		for (int i = 0; i < 4000 && !hud.m_stageClearNode.gameObject.activeInHierarchy; i++)
		{
			StageDrive.Fire(i % 10 < 5);	// knocked down, the player mashes back up
			// The player only starts shooting after the first hit, and then only every fourth
			// frame.
			if (stung && i % 4 == 0)
			{
				if (queen.CompareTag("enemy"))	// standing; balled up she is untagged and her wasps take the hits
					EnemyScene.Shoot(player, queen.transform.position + new Vector3(-1.5f, 0.5f, 0f), queen.transform.position + new Vector3(0f, 0.5f, 0f));
				else foreach (Object w in Object.FindObjectsOfType(typeof(waspBehaviour)))
					EnemyScene.Shoot(player, ((Component)w).transform.position + new Vector3(-1f, 0f, 0f), ((Component)w).transform.position);
			}
			// Health is read before the frame, so a drop during the frame is charged to the phase
			// the bar shows after it.
			float health = EnemyScene.Health(player);
			Host.Frame();
			// For example, an offset of 0.3333 gives 1.9998 + 0.01, which is phase 2. The 0.01
			// keeps a value just under a sixth from falling a phase short. An offset of 1 would
			// give 6, and Min keeps that inside the six-slot array.
			int phase = Mathf.Min(5, (int)(hud.enemyCounter.renderer.materials[0].GetTextureOffset("_MaskTex").x * 6f + 0.01f));	// the bar: 1/6 a phase
			if (EnemyScene.Health(player) < health) hurtInPhase[phase] = stung = true;
		}
		Assert.True(hurtInPhase[0]);	// her ball's wasps
		Assert.True(hurtInPhase[1]);	// burst pods
		Assert.True(hurtInPhase[3]);	// her slash (or vines)
		Assert.True(hud.m_stageClearNode.gameObject.activeInHierarchy);
		Assert.Equal(3, EnemyScene.Stats(0).kills);
		// At least 8000 points for each of the three standing phases.
		Assert.True(EnemyScene.Stats(0).score >= 3 * 8000);
		Assert.Empty(Host.Exceptions);
	}

	// Prototype queen: its wasps come in and keep circling it
	[Fact]
	public void PrototypeQueenKeepsItsWaspsOrbiting()
	{
		Host.Reset();
		// The keg stage gives the scene its players. The prototype is instantiated apart from any
		// wave.
		EnemyScene.Stage(Prefabs.Keg(), new Vector3(6f, 0f, 6f), spawnMethodType.drop);
		GameObject queen = ((Transform)Object.Instantiate(EnemyPrefabs.QueenPrototype(3), new Vector3(0f, 0f, 3f), Quaternion.identity)).gameObject;
		Host.Frames(600);
		Object[] wasps = Object.FindObjectsOfType(typeof(waspBehaviour));
		Assert.Equal(3, wasps.Length);
		foreach (Object w in wasps)
			Assert.True((((Component)w).transform.position - queen.transform.position).magnitude < 4.5f);
		Assert.Empty(Host.Exceptions);
	}
}
