using UnityEngine;
using Xunit;

// The engine rules the game's jobs rest on, through the game's own scripts on a stage made as
// the project's scenes and prefabs hold it (play/StageScene.cs, play/Prefabs.cs).
[Collection("Host")]
public class EngineTests
{
	// A stage without waves, its players spawned and ready (targetable) at the middle
	static GameObject[] Stage(params inputType[] players)
	{
		// Each stage starts from a reset world, so nothing from an earlier test is left in the
		// scene.
		Host.Reset();
		StageScene.Register(new StageSetup { spawnEnabled = false });
		StageDrive.Players(players);
		Host.LoadScene(StageScene.NormalName);
		// 150 frames give the players time to finish spawning before they are looked up by the
		// "player" tag.
		Host.Frames(150);
		return GameObject.FindGameObjectsWithTag("player");
	}

	[Fact]
	public void PlayerBulletCrossingAnEnemyCatcherKillsThatEnemyOnly()
	{
		GameObject player = Stage(inputType.keyboard)[0];
		// One hit point, so a single bullet is enough to kill.
		Transform keg = Prefabs.Keg(configure: k => k.m_hitPoints = 1);
		// Both kegs are at z 4, three apart in x. A bullet fired straight along z from x 0 can
		// cross only the first.
		GameObject hit = StageDrive.PlaceEnemy(keg, new Vector3(0f, 0f, 4f)), missed = StageDrive.PlaceEnemy(keg, new Vector3(3f, 0f, 4f));
		Host.Frame();
		ParticleEmitter fire = player.GetComponentInChildren<gun_behaviour>().fireParticles.particleEmitter;
		// The shot leaves at height 0.3 with speed 25 along z and lives 1 s, so its reach of 25
		// units is far past z 4. In the 20 frames that follow it travels about 8 units.
		fire.Emit(new Vector3(0f, 0.3f, 1f), new Vector3(0f, 0f, 25f), 0.1f, 1f, Color.white);
		Host.Frames(20);
		Assert.False(hit.activeSelf);
		Assert.True(missed.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	// A dropped keg is shut (no collider, catchers off) at first and stands still while its 2 s spawn clip plays,
	// then walks by its rigidbody
	[Fact]
	public void EnemyLeavesSpawningWhenItsSpawnAnimationEnds()
	{
		Stage(inputType.keyboard);
		// A 2 s clip named "spawn_drop", so the drop spawn has a clip whose end can be waited for.
		Transform prefab = Prefabs.Keg(configure: k => k.animation.AddClip(new AnimationClip("spawn_drop", 2f), "spawn_drop"));
		Transform keg = (Transform)Object.Instantiate(prefab, new Vector3(0f, 0f, 7f), Quaternion.identity);
		keg.SendMessage("setSpawnType", spawnMethodType.drop);
		GameObject catcher = keg.Find("bulletCatchers/bulletCatcher").gameObject;
		// At 60 frames a second the 2 s clip takes 120 frames. The checks at 30 and 90 frames fall
		// inside it and the check at 150 falls after it.
		Host.Frames(30);
		Assert.False(keg.collider.enabled);
		Assert.Equal(Prefabs.LayerCatcherOff, catcher.layer);
		Host.Frames(60);
		// z unchanged to three places: the keg has not moved while spawning.
		Assert.Equal(7f, keg.position.z, 3);
		Host.Frames(60);
		Assert.True(keg.collider.enabled);
		Assert.Equal(Prefabs.LayerCatcherEnemy, catcher.layer);
		// After the clip the keg has walked toward the player at the middle.
		Assert.True(keg.position.z < 6.9f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void MeleeTriggerDamagesOnlyThePlayerInsideIt()
	{
		GameObject[] players = Stage(inputType.keyboard, inputType.joypad0);
		GameObject melee = new GameObject("meleeTrigger");
		melee.transform.position = players[0].transform.position;
		SphereCollider reach = melee.AddComponent<SphereCollider>();
		reach.isTrigger = true;
		// A 0.2 radius around player one's position takes in that player and leaves the second
		// player outside.
		reach.radius = 0.2f;
		meleeBehaviour script = melee.AddComponent<meleeBehaviour>();
		// Two frames let the physics steps report the player inside the trigger before the damage
		// is dealt.
		Host.Frames(2);
		script.DamageTarget(1);
		// One damage from a health of 5.
		Assert.Equal(4f, EnemyScene.Health(players[0]));
		Assert.Equal(5f, EnemyScene.Health(players[1]));
		Assert.Empty(Host.Exceptions);
	}

	// A keg fires only at a player it sees (Linecast on walls); its bullets reach the player's catcher
	[Fact]
	public void EnemyShootsAPlayerItSeesAndItsBulletsHurt()
	{
		GameObject player = Stage(inputType.keyboard)[0];
		GameObject wall = new GameObject("wall") { layer = Prefabs.LayerWall };
		// The wall stands at z 1.5, between the player at 0 and the keg at 3. It is 16 wide and
		// spans y 0 to 2, which blocks the line of sight.
		wall.transform.position = new Vector3(0f, 1f, 1.5f);
		wall.AddComponent<BoxCollider>().size = new Vector3(16f, 2f, 0.2f);
		StageDrive.PlaceEnemy(Prefabs.Keg(), new Vector3(0f, 0f, 3f));
		ParticleEmitter bullets = GameObject.Find("enemyBulletParticles").particleEmitter;
		int shots = 0;
		// Bullets are counted every frame, so a bullet alive in any single frame makes the total
		// nonzero.
		for (int i = 0; i < 120; i++) { Host.Frame(); shots += bullets.particleCount; }
		Assert.Equal(0, shots);
		Object.Destroy(wall);
		Host.Frames(180);
		Assert.True(EnemyScene.Health(player) < 5f);
		Assert.Empty(Host.Exceptions);
	}
}
