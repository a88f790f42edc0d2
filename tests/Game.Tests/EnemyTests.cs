using UnityEngine;
using Xunit;

// Each enemy kind as its prefab holds it (play/Prefabs.cs, play/EnemyPrefabs.cs), spawned by its wave on a
// stage made as the start builds one, attacks the player through its own attack, and dies to the player's fire with
// the kill credited; then the rules the kinds rest on (stun, knock-back, path nodes). The keg's shots, its drop spawn
// and the melee trigger are in EngineTests, a keg's kill score in StageTests.
[Collection("Host")]
public class EnemyTests
{
	/// <summary>
	/// The first object tagged "enemy". Until a test places another, the stage holds just the one.
	/// </summary>
	static GameObject Enemy() { return GameObject.FindWithTag("enemy"); }

	// keg in melee mode: walks up (no gun) and its slash reaches the player through its melee trigger
	[Fact]
	public void MeleeKegWalksUpAndSlashesThePlayer()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(EnemyPrefabs.MeleeKeg(), new Vector3(0f, 0f, 4f), spawnMethodType.drop)[0];
		Assert.True(EnemyScene.UntilHurt(player, 600));
		// The keg closed in from z 4 to under 1.5 before the hit.
		Assert.True(Enemy().transform.position.z < 1.5f);
		Assert.Empty(Host.Exceptions);
	}

	// bomber: loads mines into its hands, throws them; they roll at the player and blow up (bomb corpse explosion)
	[Fact]
	public void BomberThrowsMinesThatBlowUpOnThePlayer()
	{
		Host.Reset();
		Transform bomber = Prefabs.Bomber(configure: b => b.m_minePrefab.rigidbody.drag = 1.5f);
		GameObject player = EnemyScene.Stage(bomber, new Vector3(0f, 0f, 5f), spawnMethodType.drop)[0];
		Assert.True(EnemyScene.UntilHurt(player, 900));
		Assert.Empty(Host.Exceptions);
	}

	// bomb: shot dead by the player (its kill and points to the shooter), its explosion (enemyCorpseBombBehaviour)
	// kills a keg next to it and hurts the player standing in it
	[Fact]
	public void ShotBombExplodesKillingANearbyEnemyForTheShooter()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(Prefabs.Keg(configure: k => k.m_hitPoints = 3), new Vector3(0f, 0f, 1.3f), spawnMethodType.instant)[0];
		GameObject keg = Enemy();
		// Kinematic so it stays where put; it is then set back to z 1.3 beside the bomb.
		keg.rigidbody.isKinematic = true;
		keg.transform.position = new Vector3(0f, 0f, 1.3f);
		GameObject bomb = StageDrive.PlaceEnemy(Prefabs.Bomb(), new Vector3(0.6f, 0f, 1.3f));
		bomb.rigidbody.isKinematic = true;
		Host.Frames(2);
		// Up to 40 shots, one every 3 frames, from x 2 at height 0.15. Stops once the bomb is
		// gone.
		for (int i = 0; i < 40 && bomb.activeSelf; i++)
		{
			EnemyScene.Shoot(player, new Vector3(2f, 0.15f, 1.3f), bomb.transform.position);
			Host.Frames(3);
		}
		Host.Frames(30);
		Assert.False(bomb.activeSelf);
		Assert.False(keg.activeSelf);
		Assert.Equal(1, EnemyScene.Stats(0).kills);
		Assert.Equal(50, EnemyScene.Stats(0).score);
		Assert.True(EnemyScene.Health(player) < 5f);
		Assert.Empty(Host.Exceptions);
	}

	// red bomber: plants its hands and the shockwave steps along the ground to the player
	[Fact]
	public void RedBomberShockwaveReachesThePlayer()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(EnemyPrefabs.BomberRed(), new Vector3(0f, 0f, 5f), spawnMethodType.drop)[0];
		Assert.True(EnemyScene.UntilHurt(player, 600));
		// The red bomber stays beyond z 2.5, so the hurt comes from the shockwave, not from
		// contact.
		Assert.True(Enemy().transform.position.z > 2.5f);
		Assert.Empty(Host.Exceptions);
	}

	// dog: hops in range and launches a mortar shell; the missile manager marks the player's spot (target particles)
	// and drops the shell there. The player steps aside: the blast's red bullets spread into him and hurt him. (Right
	// under the blast they would start inside his bullet catcher and not hit.)
	[Fact]
	public void DogMortarBlastHurtsThePlayerBesideIt()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(EnemyPrefabs.Dog(), new Vector3(0f, 0f, 4f), spawnMethodType.drop)[0];
		ParticleEmitter marker = GameObject.Find("targetParticles").particleEmitter;
		// Waits up to 600 frames for the marker's first particle.
		for (int i = 0; i < 600 && marker.particleCount == 0; i++) Host.Frame();
		// Matches the player's x to one decimal place.
		Assert.Equal(player.transform.position.x, marker.particles[0].position.x, 1);
		Host.SetKey("d", true);
		Host.Frames(10);
		Host.SetKey("d", false);
		Assert.True(EnemyScene.UntilHurt(player, 150));
		Assert.Empty(Host.Exceptions);
	}

	// bomber made without mines (Awake and loadBombs allow it): shot dead, its kill goes to the shooter
	[Fact]
	public void BomberWithoutMinesDiesToThePlayersFire()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(Prefabs.Bomber(configure: b => b.m_minePrefab = null), new Vector3(0f, 0f, 3f), spawnMethodType.drop)[0];
		EnemyScene.ShootUntilKill(player, 0, Enemy(), 600);
		Assert.Equal(1, EnemyScene.Stats(0).kills);
		Assert.Empty(Host.Exceptions);
	}

	// The mortar's mark leads the player by his average velocity; a wall in his path stops it short, on his side
	[Fact]
	public void MortarMarkStopsShortOfAWallInThePlayersPath()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(Prefabs.Keg(configure: k => k.m_moveSpeed = 0f), new Vector3(5f, 0f, 5f), spawnMethodType.instant)[0];
		// The player starts at x -6. The wall is centred at x -1 and 0.4 wide, so its near face is
		// at x -1.2.
		StageDrive.WalkTo(player.transform, new Vector3(-6f, 0f, -2f));
		GameObject wall = Prefabs.Obj("cover", null, -1f, 1f, -2f);
		wall.layer = Prefabs.LayerWall;
		wall.AddComponent<BoxCollider>().size = new Vector3(0.4f, 2f, 1f);
		// Holding D for 90 frames walks him toward the wall and builds the average velocity the
		// mark leads by.
		Host.SetKey(KeyCode.D, true);
		Host.Frames(90);
		Host.SetKey(KeyCode.D, false);
		Vector3 mark = GameObject.Find("missileManager").GetComponent<missileManagerBehaviour>().AlignTarget();
		// Under -1.2 means the mark stopped on his side of the wall.
		Assert.True(mark.x < -1.2f);
		Assert.Empty(Host.Exceptions);
	}

	// turret: spins up and fires rings of bullets at everyone around; shot dead, its kill and points go to the
	// shooter through the bullet's id (notifyKill)
	[Fact]
	public void TurretRingsHurtThePlayerAndItsKillIsCredited()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(EnemyPrefabs.Turret(), new Vector3(0f, 0f, 3f), spawnMethodType.drop)[0];
		Assert.True(EnemyScene.UntilHurt(player, 600));
		EnemyScene.ShootUntilKill(player, 0, Enemy(), 300);
		Assert.Equal(1, EnemyScene.Stats(0).kills);
		Assert.Equal(300, EnemyScene.Stats(0).score);
		Assert.Empty(Host.Exceptions);
	}

	// laser turret: its four lasers charge and burn a player in their line
	[Fact]
	public void TurretLaserBurnsThePlayerInItsLine()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(EnemyPrefabs.Turret(true), new Vector3(0f, 0f, 3f), spawnMethodType.instant)[0];
		Enemy().transform.rotation = Quaternion.Euler(0f, 180f, 0f);	// a laser faces the player (the art's spin turns it)
		Assert.True(EnemyScene.UntilHurt(player, 600));
		Assert.Empty(Host.Exceptions);
	}

	// wasp: flies at the player and stings; shot dead, its kill and points go to the shooter
	[Fact]
	public void WaspStingsAndItsKillIsCredited()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(EnemyPrefabs.Wasp(), new Vector3(0f, 0f, 4f), spawnMethodType.drop)[0];
		Assert.True(EnemyScene.UntilHurt(player, 600));
		// Shot at height 0.6, where the wasp flies.
		EnemyScene.ShootUntilKill(player, 0, Enemy(), 300, 0.6f);
		Assert.Equal(1, EnemyScene.Stats(0).kills);
		Assert.Equal(50, EnemyScene.Stats(0).score);
		Assert.Empty(Host.Exceptions);
	}

	/* === Rules ======================================================== */

	// A stunned enemy takes double damage: a 4-point keg dies to 2 hits when stunned, survives 2 otherwise
	[Fact]
	public void StunDoublesDamage()
	{
		Host.Reset();
		GameObject player = EnemyScene.Stage(Prefabs.Keg(configure: k => k.m_hitPoints = 4), new Vector3(-2f, 0f, 3f), spawnMethodType.instant)[0];
		GameObject plain = Enemy();
		GameObject stunned = StageDrive.PlaceEnemy(Prefabs.Keg(configure: k => k.m_hitPoints = 4), new Vector3(2f, 0f, 3f));
		// Kinematic so neither keg moves off its bullets' line.
		plain.rigidbody.isKinematic = stunned.rigidbody.isKinematic = true;
		stunned.SendMessage("stun", 3f);
		Host.Frame();
		// Two hits each. A keg with 4 points that survives 2 hits yet dies to 2 doubled ones takes
		// at least 1 and under 2 per hit: 4 - 2 = 2 left, against 4 - 4 = 0.
		for (int i = 0; i < 2; i++)
		{
			// Each shot starts 1.5 left of its own keg at height 0.3.
			EnemyScene.Shoot(player, new Vector3(-3.5f, 0.3f, 3f), new Vector3(-2f, 0.3f, 3f));
			EnemyScene.Shoot(player, new Vector3(0.5f, 0.3f, 3f), new Vector3(2f, 0.3f, 3f));
			Host.Frames(10);
		}
		Assert.True(plain.activeSelf);
		Assert.False(stunned.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	// Kill credit: the player who lands the last hit gets the kill and its points; another who only damaged it
	// gets no kill and no points
	[Fact]
	public void LastHitTakesTheKillAndPoints()
	{
		Host.Reset();
		// Player 0 is on the keyboard, player 1 on joypad0.
		GameObject[] players = EnemyScene.Stage(Prefabs.Keg(configure: k => k.m_hitPoints = 3), new Vector3(0f, 0f, 4f), spawnMethodType.instant, inputType.keyboard, inputType.joypad0);
		GameObject keg = Enemy();
		keg.rigidbody.isKinematic = true;
		Host.Frame();
		// Player 1 lands two of the keg's three points, and player 0 lands the last.
		EnemyScene.Shoot(players[1], new Vector3(-1.5f, 0.3f, 4f), keg.transform.position + new Vector3(0f, 0.3f, 0f));
		Host.Frames(10);
		EnemyScene.Shoot(players[1], new Vector3(-1.5f, 0.3f, 4f), keg.transform.position + new Vector3(0f, 0.3f, 0f));
		Host.Frames(10);
		EnemyScene.Shoot(players[0], new Vector3(-1.5f, 0.3f, 4f), keg.transform.position + new Vector3(0f, 0.3f, 0f));
		Host.Frames(10);
		Assert.False(keg.activeSelf);
		Assert.Equal(1, EnemyScene.Stats(0).kills);
		Assert.Equal(100, EnemyScene.Stats(0).score);
		Assert.Equal(0, EnemyScene.Stats(1).kills);
		Assert.Equal(0, EnemyScene.Stats(1).score);
		Assert.Empty(Host.Exceptions);
	}

	// Knock-back moves a walking enemy along the push; a stunned one stays put
	[Fact]
	public void KnockBackPushesAWalkingEnemyNotAStunnedOne()
	{
		Host.Reset();
		// A move speed of 0.01 keeps the kegs walking while barely moving on their own, so the
		// distance comes from the knock-back.
		EnemyScene.Stage(Prefabs.Keg(configure: k => k.m_moveSpeed = 0.01f), new Vector3(-2f, 0f, 4f), spawnMethodType.instant);
		GameObject walking = Enemy();
		GameObject stunned = StageDrive.PlaceEnemy(Prefabs.Keg(configure: k => k.m_moveSpeed = 0.01f), new Vector3(2f, 0f, 4f));
		stunned.SendMessage("stun", 3f);
		Host.Frame();
		walking.SendMessage("knockBack", new Vector3(4f, 0f, 0f));
		stunned.SendMessage("knockBack", new Vector3(4f, 0f, 0f));
		Host.Frames(60);
		// The walking keg started at x -2 and was pushed more than 1 along +x.
		Assert.True(walking.transform.position.x > -1f);
		// The stunned keg is still at x 2, to two decimal places.
		Assert.Equal(2f, stunned.transform.position.x, 2);
		Assert.Empty(Host.Exceptions);
	}

	// pathBehaviour: a keg that cannot see the player (a wall between) walks toward the path node nearest a player
	// that sees one, not toward a farther one
	[Fact]
	public void EnemyOutOfSightWalksToThePathNodeNearestAPlayer()
	{
		Host.Reset();
		Transform keg = Prefabs.Keg();
		StageScene.Register(new StageSetup {
			waves = new[] { StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(keg, 1, 1, 1)) },
			emitterPositions = new[] { new Vector3(0f, 0f, 5f) },
			spawnMethod = spawnMethodType.instant,
			minSpawnDistance = 0f,
			pathNodes = new[] { new Vector3(-7f, 0f, 3f), new Vector3(6f, 0f, 3f) },
			extra = level => {
				// 6 wide in x and 0.4 deep at z 2, it spans x -3 to 3 and blocks the line from the
				// emitter at z 5.
				GameObject wall = Prefabs.Obj("cover", null, 0f, 1f, 2f);
				wall.layer = Prefabs.LayerWall;
				wall.AddComponent<BoxCollider>().size = new Vector3(6f, 2f, 0.4f);
			},
		});
		StageDrive.Players(new[] { inputType.keyboard });
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(270);
		GameObject enemy = Enemy();
		// x above 1 means it headed for the nearer node, at x 6. z above 2.2 keeps it on the
		// wall's far side.
		Assert.True(enemy.transform.position.x > 1f);
		Assert.True(enemy.transform.position.z > 2.2f);
		Assert.Empty(Host.Exceptions);
	}
}
