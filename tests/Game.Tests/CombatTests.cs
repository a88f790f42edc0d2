/*
 * Tests that play a normal stage. Each builds the stage with the Stage helper, loads
 * StageScene.NormalName, and waits 150 frames. It then drives input through Host and StageDrive
 * and places enemies itself. Enemies never spawn on their own, so the only enemies present are the
 * ones a test places. Each test ends by checking that Host.Exceptions is empty, so any exception
 * thrown inside a frame fails it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The avatar's input, the cannonball, the leader's crown, the avatar's dialogue calls, the
// turret's drops and the Embryo's ownerless hits, in a stage made with the stage kit (play/StageScene.cs).
[Collection("Host")]
public class CombatTests
{
	// A stage whose one wave never spawns (enemies are placed by the test), with these players (PlayerPrefs "p{n}Avatar")
	static void Stage(params inputType[] players)
	{
		// The wave still needs an enemy type. With spawnEnabled false, this keg is never spawned
		// by the wave.
		Transform keg = Prefabs.Keg();
		StageScene.Register(new StageSetup {
			waves = new[] { StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(keg, 20, 1, 1)) },
			spawnEnabled = false,
		});
		// The first device given becomes player id 0, which is how Avatar(0) finds it later.
		StageDrive.Players(players);
	}

	/// <summary>
	/// Returns null when no object tagged "player" has this player id yet.
	/// </summary>
	static cactus_behaviour Avatar(int player)
	{
		foreach (GameObject p in GameObject.FindGameObjectsWithTag("player"))
		{
			cactus_behaviour c = p.GetComponent<cactus_behaviour>();
			if (c.getPlayerID() == player) return c;
		}
		return null;
	}

	/// <summary>
	/// Bullets are particles of the gun's fire emitter. This count is the number still in flight,
	/// so it drops to 0 once fire stops and the shots expire.
	/// </summary>
	static int Bullets(cactus_behaviour avatar)
	{
		return avatar.GetComponentInChildren<gun_behaviour>().fireParticles.particleEmitter.particleCount;
	}

	[Fact]
	public void EachAvatarMovesByItsOwnDeviceAndFiresWhileFireIsHeld()
	{
		Host.Reset();
		Stage(inputType.keyboard, inputType.joypad0);
		Host.LoadScene(StageScene.NormalName);
		// Gives the stage time to start and the avatars time to appear before they are looked up.
		Host.Frames(150);
		cactus_behaviour one = Avatar(0), two = Avatar(1);
		Vector3 oneStart = one.transform.position, twoStart = two.transform.position;

		Host.SetKey(KeyCode.D, true);
		Host.Frames(30);
		Host.SetKey(KeyCode.D, false);
		Host.SetAxis("Horizontal Joy1", -1f);
		Host.Frames(30);
		Host.SetAxis("Horizontal Joy1", 0f);
		Host.Frames(10);
		// Each avatar must move only along x and only by its own device: D moves player one toward
		// +x, and the pad axis at -1 moves player two toward -x.
		Assert.True(one.transform.position.x - oneStart.x > 0.5f);
		Assert.True(Mathf.Abs(one.transform.position.z - oneStart.z) < 0.1f);
		Assert.True(twoStart.x - two.transform.position.x > 0.5f);
		Assert.True(Mathf.Abs(two.transform.position.z - twoStart.z) < 0.1f);

		Assert.Equal(0, Bullets(one));
		StageDrive.AimAt(one.transform.position + new Vector3(0f, 0f, 4f));
		// StageDrive's fire is expected to reach only player one. The next assertions check that
		// player two, on the pad, fires nothing.
		StageDrive.Fire(true);
		Host.Frames(20);
		Assert.True(Bullets(one) > 2);
		Assert.Equal(0, Bullets(two));
		StageDrive.Fire(false);
		Host.Frames(60);
		Assert.Equal(0, Bullets(one));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ACannonballSpendsItsEnergyOnTwoEnemiesInItsPathAndCreditsTheKill()
	{
		Host.Reset();
		Stage(inputType.key_and_joypad);
		// The cannon replaces avatar 0's primary weapon before the scene loads.
		GameManager.Script().GetComponent<weaponList>().avatarCharacters[0].primaryWeapon = WeaponPrefabs.Cannon();
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);
		Transform keg = Prefabs.Keg();	// 12 hit points, 100 points
		enemyBaseBehaviour near = StageDrive.PlaceEnemy(keg, new Vector3(0f, 0f, 3f)).GetComponent<enemyBaseBehaviour>();
		enemyBaseBehaviour far = StageDrive.PlaceEnemy(keg, new Vector3(0f, 0f, 5f)).GetComponent<enemyBaseBehaviour>();
		StageDrive.AimAt(new Vector3(0f, 0f, 6f));
		Host.Frames(10);

		StageDrive.Fire(true);	// one shot: 20 energy (the cannon's fireCount, out of a full fuel gauge)
		Host.Frames(3);
		StageDrive.Fire(false);
		Host.Frames(60);
		Assert.False(near.gameObject.activeInHierarchy);
		Assert.True(far.gameObject.activeInHierarchy);
		Assert.Equal(4, far.GetStunHitPoints());	// 12 - (20 - 12)
		// Once the shot's energy is spent, no cannonball is left in the scene.
		Assert.Null(GameObject.Find("cannonball(Clone)"));
		Host.Frames(60);
		// 100 is the one destroyed keg's points. The extra 60 frames give the HUD score time to
		// update.
		Assert.Equal("100", StageScene.HudScript().scoreCounter.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheCrownMovesToTheNewLeaderAfterAKill()
	{
		Host.Reset();
		Stage(inputType.keyboard, inputType.joypad0);
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);
		cactus_behaviour one = Avatar(0), two = Avatar(1);
		Host.SetKey(KeyCode.A, true);	// apart: player 1 to the left, player 2 to the right
		Host.SetAxis("Horizontal Joy1", 1f);
		Host.Frames(40);
		Host.SetKey(KeyCode.A, false);
		Host.SetAxis("Horizontal Joy1", 0f);
		Host.Frames(10);
		// The players stand more than 2 units apart, so it is clear which of them the crown sits
		// on.
		Assert.True(Flat(one.transform.position, two.transform.position) > 2f);
		Assert.Null(GameObject.Find("crown(Clone)"));

		// player 1 shoots a keg worth 2000: the first leader
		GameObject first = StageDrive.PlaceEnemy(Prefabs.Keg("enemyKeg", k => k.m_enemyPoints = 2000), one.transform.position + new Vector3(0f, 0f, 3f));
		StageDrive.ShootDown(first);
		Host.Frames(40);
		GameObject crown = GameObject.Find("crown(Clone)");
		Assert.NotNull(crown);
		Assert.True(Flat(crown.transform.position, one.transform.position) < 0.3f);

		// player 2 (pad: right stick aims, the trigger fires) shoots one worth 5000 and leads
		GameObject second = StageDrive.PlaceEnemy(Prefabs.Keg("enemyKeg", k => k.m_enemyPoints = 5000), two.transform.position + new Vector3(0f, 0f, 3f));
		Host.SetAxis("Vertical Aim Joy1", 1f);
		Host.SetAxis("Fire Joy1", 1f);
		// Stops as soon as the keg is down, or after at most 300 frames if it never goes down.
		for (int i = 0; i < 300 && second.activeInHierarchy; i++) Host.Frame();
		Host.SetAxis("Fire Joy1", 0f);
		Host.SetAxis("Vertical Aim Joy1", 0f);
		Assert.False(second.activeInHierarchy);
		Host.Frames(40);
		// A score of 5000 beats 2000, so the crown moves from player one to player two.
		Assert.True(Flat(crown.transform.position, two.transform.position) < 0.3f);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Distance in the x–z plane, ignoring height. For example, (3, 9, 4) and (0, 0, 0) give 5.
	/// </summary>
	static float Flat(Vector3 a, Vector3 b) { return new Vector2(a.x - b.x, a.z - b.z).magnitude; }

	// What tutorialManager receives from the avatar's DialogueEx lines
	class DialogueListener : MonoBehaviour
	{
		/// <summary>
		/// Callback strings are stored in the order they arrive.
		/// </summary>
		public List<string> results = new List<string>();
		public void DialogueResult(string result) { results.Add(result); }
	}

	/// <summary>
	/// Holds fire for exactly one frame so it counts as a single press, then lets the given number
	/// of frames run.
	/// </summary>
	static void Press(int frames)
	{
		StageDrive.Fire(true);
		Host.Frame();
		StageDrive.Fire(false);
		Host.Frames(frames);
	}

	[Fact]
	public void DialogueExCallsBackAfterItsLine()
	{
		Host.Reset();
		Stage(inputType.key_and_joypad);
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);
		// The listener sits on an object named tutorialManager, which is where the second line's
		// callback is sent.
		DialogueListener tutorial = Prefabs.Obj("tutorialManager").AddComponent<DialogueListener>();
		cactus_behaviour avatar = Avatar(0);
		HUDBehaviour hud = StageScene.HudScript();

		// as tutorialManager's opening: a line with no callback, then one that calls back "objectives1"
		avatar.DialogueEx("The nav computer crashed me.", 0f, null, null);
		avatar.DialogueEx("These robots are looking at me.", -1f, tutorial.gameObject, "objectives1");
		Host.Frames(120);
		// After 120 frames with no press, the first line is still showing; only the press on the
		// next line moves on to the second line.
		Assert.Equal("The nav computer crashed me.", hud.m_dialogueText.text);
		Press(120);
		Assert.Equal("These robots are looking at me.", hud.m_dialogueText.text);
		// The callback must not arrive while its own line is still showing. It comes only after
		// the press that closes that line, and then the dialogue box hides.
		Assert.Empty(tutorial.results);
		Press(10);
		Assert.Equal(new[] { "objectives1" }, tutorial.results);
		Assert.False(hud.m_dialogueNode.activeInHierarchy);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ATurretsDeathDropsItsItems()
	{
		Host.Reset();
		Stage(inputType.key_and_joypad);
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);
		Transform turret = EnemyPrefabs.Turret();	// drops 3
		GameObject t = ((Transform)Object.Instantiate(turret, new Vector3(0f, 0f, 3f), Quaternion.identity)).gameObject;
		// Sends the spawn type that a spawner would send, since this turret was created directly
		// rather than by a wave.
		t.SendMessage("setSpawnType", 0);
		Assert.Empty(GameObject.FindGameObjectsWithTag("volt"));
		// The hits are aimed at the turret's bullet catcher, which is the part that takes bullet
		// damage.
		StageDrive.ShootDown(t.GetComponent<turretBehaviour>().bulletCatcher.gameObject, 600);
		Host.Frames(5);
		Assert.Equal(3, GameObject.FindGameObjectsWithTag("volt").Length);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheEmbryoTakesAnOwnerlessHit()
	{
		Host.Reset();
		Stage(inputType.key_and_joypad);
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);
		bossEggBehaviour egg = ((Transform)Object.Instantiate(EnemyPrefabs.Egg(), new Vector3(0f, 0f, 4f), Quaternion.identity)).GetComponent<bossEggBehaviour>();
		egg.SendMessage("setSpawnType", 1);
		// The egg's hit points are read only after this wait, once its bullet catcher is on.
		Host.Frames(150);	// its spawn animation: the bullet catcher comes on
		int health = egg.hitPoints;

		// a gun that no avatar registered: its bullets carry player id -1
		Transform gun = (Transform)Object.Instantiate(Prefabs.Assault(), new Vector3(0f, 0.5f, 0f), Quaternion.identity);
		ParticleEmitter bullets = gun.GetComponent<gun_behaviour>().fireParticles.particleEmitter;
		for (int i = 0; i < 5; i++)
		{
			// Each of the five bullets is fired from the gun's emitter toward a point 0.5 above
			// the egg, at speed 16, three frames apart.
			Vector3 at = egg.transform.position + new Vector3(0f, 0.5f, 0f) - bullets.transform.position;
			bullets.Emit(bullets.transform.position, at.normalized * 16f, 0.1f, 0.8f, Color.white);
			Host.Frames(3);
		}
		Host.Frames(30);
		Assert.Empty(Host.Exceptions);
		Assert.True(egg.hitPoints < health);
	}
}
