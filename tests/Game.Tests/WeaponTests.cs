using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// J8 (weapons) and J7's knockdown: each fire type of gun_behaviour, built as its prefab (play/WeaponPrefabs.cs), fires
// at one enemy on a stage (play/StageScene.cs) and kills it with the kill and its points credited to the shooter.
[Collection("Host")]
public class WeaponTests
{
	readonly ITestOutputHelper m_out;
	public WeaponTests(ITestOutputHelper output) { m_out = output; }

	// A stage without waves, the keyboard player holding this weapon, started and ready
	static cactus_behaviour Stage(Func<Transform> weapon)
	{
		Host.Reset();
		StageScene.Register(new StageSetup { spawnEnabled = false });
		StageScene.Players(new[] { inputType.keyboard }, 0);
		GameManager.Script().GetComponent<weaponList>().avatarCharacters[0].primaryWeapon = weapon();
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);
		return GameObject.FindWithTag("player").GetComponent<cactus_behaviour>();
	}

	static playerStatsType Stats(int player)
	{
		FieldInfo f = typeof(LevelManager).GetField("playerStats", BindingFlags.NonPublic | BindingFlags.Instance);
		return ((playerStatsType[])f.GetValue(StageScene.Level()))[player];
	}

	// Holds fire at the enemy (aimed at aim + the enemy's position) until it dies or frames run out
	static int FireAt(GameObject enemy, int frames, Vector3 aim = default(Vector3))
	{
		int i = 0;
		for (; i < frames && enemy.activeInHierarchy; i++)
		{
			StageScene.AimAt(enemy.transform.position + aim);
			StageScene.Fire(true);
			Host.Frame();
		}
		StageScene.Fire(false);
		return i;
	}

	[Theory]
	[InlineData("scatter")]
	[InlineData("spread")]
	[InlineData("carbine")]
	[InlineData("homing")]
	[InlineData("grenade")]
	[InlineData("mine")]
	[InlineData("cannon")]
	[InlineData("rocket")]
	[InlineData("laser")]
	[InlineData("missile")]
	public void Explore(string kind)
	{
		Func<Transform> w = () => kind == "scatter" ? WeaponPrefabs.Scattershot() : kind == "spread" ? WeaponPrefabs.Spreadshot() : kind == "carbine" ? WeaponPrefabs.Carbine()
			: kind == "homing" ? WeaponPrefabs.Homing() : kind == "grenade" ? WeaponPrefabs.Grenade(true) : kind == "mine" ? WeaponPrefabs.Grenade(false, true)
			: kind == "cannon" ? WeaponPrefabs.Cannon() : kind == "rocket" ? WeaponPrefabs.Rocket() : kind == "laser" ? WeaponPrefabs.Laser() : WeaponPrefabs.MicroMissiles();
		cactus_behaviour player = Stage(w);
		m_out.WriteLine("player at " + player.transform.position);
		GameObject enemy = StageScene.PlaceEnemy(Prefabs.Keg(), player.transform.position + new Vector3(0f, 0f, kind == "scatter" ? 1.6f : 3.5f));
		Host.Frame();
		int frames = FireAt(enemy, 600);
		Host.Frames(30);
		m_out.WriteLine(kind + ": frames " + frames + " alive " + enemy.activeInHierarchy + " kills " + Stats(0).kills + " score " + Stats(0).score + " hp " + player.hitPoints);
		foreach (Exception e in Host.Exceptions) m_out.WriteLine(e.ToString());
		Assert.False(enemy.activeInHierarchy);
		Assert.Equal(1, Stats(0).kills);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void ExploreKnockdown(int function)
	{
		cactus_behaviour player = Stage(Prefabs.Assault);
		GameObject keg = StageScene.PlaceEnemy(Prefabs.Keg(configure: k => k.m_moveSpeed = 0f), player.transform.position + new Vector3(0f, 0f, 2.5f));
		player.InflictDamage(6);
		Host.Frames(2);
		m_out.WriteLine("hp " + player.hitPoints + " deaths " + Stats(0).deaths + " targetable " + player.getCharacterTargetable());
		Host.Frames(90);
		int presses = 0;
		for (; presses < 40 && !player.getCharacterTargetable(); presses++)
		{
			StageScene.Fire(true); Host.Frame(); StageScene.Fire(false); Host.Frames(3);
			m_out.WriteLine("press " + presses + " charge " + typeof(cactus_behaviour).GetField("resurrectCharge", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player) + " state " + player.getCharacterState() + " anim " + player.animation["resurrect"].time + " " + player.animation.IsPlaying("resurrect") + " inv " + typeof(cactus_behaviour).GetField("invincibleTime", BindingFlags.NonPublic | BindingFlags.Instance|BindingFlags.Public).GetValue(player));
			var s = (shockwaveBehaviour)UnityEngine.Object.FindObjectOfType(typeof(shockwaveBehaviour));
			if (s != null) { s.shockwaveFunction = function; m_out.WriteLine("shockwave at press " + presses + " keg z " + keg.transform.position.z); }
		}
		for (int i = 0; i < 120; i++) { Host.Frame(); var s = (shockwaveBehaviour)UnityEngine.Object.FindObjectOfType(typeof(shockwaveBehaviour)); if (s != null) s.shockwaveFunction = function; if (i % 10 == 0) m_out.WriteLine(i + " keg z " + keg.transform.position.z + " lockdown " + (GameObject.Find("lockdown(Clone)") != null) + " targetable " + player.getCharacterTargetable() + " hp " + player.hitPoints); }
		m_out.WriteLine("presses " + presses + " hp " + player.hitPoints);
		foreach (Exception e in Host.Exceptions) m_out.WriteLine(e.ToString());
	}
}
