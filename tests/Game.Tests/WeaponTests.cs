using System;
using UnityEngine;
using Xunit;

// Each fire type of gun_behaviour, built as its prefab holds it (play/WeaponPrefabs.cs), in the
// hand of the keyboard player on a stage made as the start builds one (play/StageScene.cs), fires at a keg and kills
// it with the kill and its points credited to the shooter (bullet_id_behaviour); then the rules they rest on: a rank
// up changes the weapon, and a knocked-down avatar mashes back up with a shockwave that pushes or stuns enemies.
// The plain emitter's kill is in StageTests, the cannonball's (spawn) in CombatTests.
[Collection("Host")]
public class WeaponTests
{
	// A stage without waves, the keyboard player holding the weapon made by weapon, started and ready
	static cactus_behaviour Stage(Func<Transform> weapon)
	{
		Host.Reset();
		StageScene.Register(new StageSetup { spawnEnabled = false });
		StageDrive.Players(new[] { inputType.keyboard }, 0);
		// Avatar 0's primary weapon is swapped on the GameManager's weaponList before the scene
		// loads. Players gave player 0 that avatar.
		GameManager.Script().GetComponent<weaponList>().avatarCharacters[0].primaryWeapon = weapon();
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);
		return GameObject.FindWithTag("player").GetComponent<cactus_behaviour>();
	}

	static Transform Weapon(string kind)
	{
		// "microMissile", and any kind not listed here, gives micro missiles.
		switch (kind)
		{
			case "scattershot": return WeaponPrefabs.Scattershot();
			case "spreadshot": return WeaponPrefabs.Spreadshot();
			case "carbine": return WeaponPrefabs.Carbine();
			case "grenade": return WeaponPrefabs.Grenade(true);
			case "mine": return WeaponPrefabs.Grenade(false, true);
			case "rocket": return WeaponPrefabs.Rocket();
			case "laser": return WeaponPrefabs.Laser();
			default: return WeaponPrefabs.MicroMissiles();
		}
	}

	/// <summary>
	/// A one-frame press, then release. Each call is a fresh press, which counts for mashing and
	/// for one-shot weapons.
	/// </summary>
	static void Press()
	{
		StageDrive.Fire(true);
		Host.Frame();
		StageDrive.Fire(false);
		Host.Frames(3);
	}

	// A walking keg (4 hit points, 100 points) ahead of the player, who holds fire aimed at it (the mine: laid at
	// the player's feet, it bursts when the keg walks up)
	[Theory]
	[InlineData("scattershot", 1.6f)]
	[InlineData("spreadshot", 3.5f)]
	[InlineData("carbine", 3.5f)]
	[InlineData("grenade", 3.5f)]
	[InlineData("mine", 3.5f)]
	[InlineData("rocket", 3.5f)]
	[InlineData("laser", 3.5f)]
	[InlineData("microMissile", 3.5f)]
	public void EachFireTypeKillsAnEnemyCreditedToTheShooter(string kind, float distance)
	{
		cactus_behaviour player = Stage(() => Weapon(kind));
		// Scattershot uses 1.6 m and the other kinds 3.5 m. The keg takes 4 hits.
		GameObject keg = StageDrive.PlaceEnemy(Prefabs.Keg(configure: k => k.m_hitPoints = 4), player.transform.position + new Vector3(0f, 0f, distance));
		for (int i = 0; i < 400 && keg.activeInHierarchy; i++)
		{
			StageDrive.AimAt(keg.transform.position);
			StageDrive.Fire(true);
			Host.Frame();
		}
		StageDrive.Fire(false);
		// 30 more frames before the credit is read.
		Host.Frames(30);
		Assert.False(keg.activeInHierarchy);
		Assert.Equal(1, EnemyScene.Stats(0).kills);
		Assert.Equal(100, EnemyScene.Stats(0).score);
		Assert.Empty(Host.Exceptions);
	}

	// Homing bullets (bullet_seek) fired straight ahead pass a keg standing 1.2 m to the side (a plain stream misses it)
	// and turn into it
	[Fact]
	public void HomingBulletsTurnIntoAnEnemyBesideTheAim()
	{
		cactus_behaviour player = Stage(WeaponPrefabs.Homing);
		GameObject keg = StageDrive.PlaceEnemy(Prefabs.Keg(configure: k => k.m_moveSpeed = 0f), player.transform.position + new Vector3(1.2f, 0f, 4f));
		// Aimed straight ahead 6 m, so the stream passes 1.2 m to the keg's side.
		StageDrive.AimAt(player.transform.position + new Vector3(0f, 0f, 6f));
		StageDrive.Fire(true);
		for (int i = 0; i < 300 && keg.activeInHierarchy; i++) Host.Frame();
		StageDrive.Fire(false);
		Assert.False(keg.activeInHierarchy);
		Assert.Equal(1, EnemyScene.Stats(0).kills);
		Assert.Empty(Host.Exceptions);
	}

	// A pooled micro missile that exploded on a keg is fired again the other way: it takes a new target, the keg there,
	// not the one it locked onto before
	[Fact]
	public void RelaunchedMicroMissileTakesANewTarget()
	{
		cactus_behaviour player = Stage(WeaponPrefabs.MicroMissiles);
		Vector3 at = player.transform.position;
		// With 1000 hit points, the first keg survives the volley.
		GameObject first = StageDrive.PlaceEnemy(Prefabs.Keg(configure: k => { k.m_moveSpeed = 0f; k.m_hitPoints = 1000; }), at + new Vector3(0f, 0f, 3.5f));
		StageDrive.AimAt(first.transform.position);
		Host.Frames(10);
		Press();
		Host.Frames(120);
		// The second keg stands behind the player at 3.5 m with 3 hit points. Only missiles that
		// take it as their new target can kill it.
		GameObject second = StageDrive.PlaceEnemy(Prefabs.Keg(configure: k => { k.m_moveSpeed = 0f; k.m_hitPoints = 3; }), at + new Vector3(0f, 0f, -3.5f));
		StageDrive.AimAt(second.transform.position);
		Host.Frames(30);
		Press();
		Host.Frames(120);
		Assert.False(second.activeInHierarchy);
		Assert.Empty(Host.Exceptions);
	}

	// A grenade whose fuse runs out on the frame it falls below the ground limit bursts once: its payload of 40
	[Fact]
	public void GrenadeFallingAsItsFuseEndsBurstsOnce()
	{
		cactus_behaviour player = Stage(() => Weapon("grenade"));
		ParticleEmitter burst = player.GetComponentInChildren<gun_behaviour>().fireParticles.particleEmitter;
		StageDrive.AimAt(player.transform.position + new Vector3(0f, 0f, 4f));
		Host.Frames(10);
		Press();
		grenadeBehaviour grenade = GameObject.Find("grenade(Clone)").GetComponent<grenadeBehaviour>();
		// The grenade is moved below the ground and its fuse is ended on the same frame, so both
		// burst conditions meet at once.
		grenade.transform.position = new Vector3(0f, -1f, 0f);
		grenade.lifeSpan = 0f;
		Host.Frame();
		// 40 is one payload.
		Assert.Equal(40, burst.particleCount);
		Assert.Empty(Host.Exceptions);
	}

	// Volts collected up to rank 1 (cactus_behaviour.rankEvaluate -> gun_behaviour.setRankUpgrade): the spreadshot's
	// fireCount upgrade (3, 5, 7, 9) makes its next shot 5 bullets instead of 3
	[Fact]
	public void RankUpFromCollectedVoltsUpgradesTheWeapon()
	{
		// The upgrade values run 3, 5, 7, 9 for ranks 0 to 3.
		cactus_behaviour player = Stage(() => WeaponPrefabs.Spreadshot(g => g.rankUpgrades = new[] { WeaponPrefabs.Upgrade(upgradeTypes.fireCount, 3f, 5f, 7f, 9f) }));
		ParticleEmitter bullets = player.GetComponentInChildren<gun_behaviour>().fireParticles.particleEmitter;
		StageDrive.AimAt(player.transform.position + new Vector3(0f, 0f, 4f));
		Host.Frames(10);
		Press();
		Assert.Equal(3, bullets.particleCount);
		// This lets the first shot's bullets clear before the next count.
		Host.Frames(120);

		((itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).spawnItem(player.transform.position + new Vector3(0f, 0f, 1f), 12);
		// 240 frames for every volt to be collected.
		Host.Frames(240);
		Assert.Empty(GameObject.FindGameObjectsWithTag("volt"));
		Assert.Equal(1, player.getRankLevel());
		Press();
		Assert.Equal(5, bullets.particleCount);
		Assert.Empty(Host.Exceptions);
	}

	// Knocked down (health below 0) the avatar stays down until its player mashes fire; it stands with full health
	// and its resurrect shockwave (shockwaveBehaviour) pushes (function 0) or stuns (function 1: the lockdown effect)
	// a keg standing near
	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void KnockedDownAvatarMashesBackUpAndItsShockwaveHitsANearbyEnemy(int function)
	{
		cactus_behaviour player = Stage(Prefabs.Assault);
		// The shockwave's function is set before the knockdown makes it.
		player.resurrectShockwave.GetComponent<shockwaveBehaviour>().shockwaveFunction = function;
		GameObject keg = StageDrive.PlaceEnemy(Prefabs.Keg(configure: k => k.m_moveSpeed = 0f), player.transform.position + new Vector3(0f, 0f, 2.5f));
		// Full health is 5, so 6 damage leaves the avatar at -1.
		player.InflictDamage(6);
		Host.Frames(120);
		Assert.Equal(1, EnemyScene.Stats(0).deaths);
		Assert.Equal((int)avatarState.knockdown, player.getCharacterState());
		Assert.True(player.hitPoints < 0f);
		// No shockwave while the avatar is down.
		Assert.Null(GameObject.Find("resurrectShockwave(Clone)"));

		// Six separate presses to mash back up.
		for (int i = 0; i < 6; i++) Press();
		Host.Frames(90);
		Assert.Equal((int)avatarState.normal, player.getCharacterState());
		Assert.Equal(5f, player.hitPoints);
		if (function == 0)
		{
			// The keg is pushed from 2.5 m to beyond 4 m.
			Assert.True(keg.transform.position.z - player.transform.position.z > 4f);
			Assert.Null(GameObject.Find("lockdown(Clone)"));
		}
		else
		{
			// A stunned keg stays at 2.5 m, checked to 2 decimal places.
			Assert.Equal(2.5f, keg.transform.position.z - player.transform.position.z, 2);
			Assert.NotNull(GameObject.Find("lockdown(Clone)"));
		}
		Assert.Empty(Host.Exceptions);
	}
}
