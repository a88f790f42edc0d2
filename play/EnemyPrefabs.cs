// The other enemy kinds and the bosses, made the way their prefabs hold them (the fields their scripts read), on top
// of the stage kit's Prefabs: the melee keg, the red bomber, the dog and its mortar (missileBehaviour), the turret
// (bullets or lasers), the wasp, the Embryo boss (bossEggBehaviour), the Queen (enemyBossQueenBehaviour with its wasps,
// vines and burst pods) and the prototype queen (bossQueenBehaviour); plus the scene parts those kinds look up
// (the missile manager, the red fire emitter). Placeholder art as in Prefabs; where a script reads an animation's
// time past a point, the clip is given the length (and wrap mode) its art had.
using UnityEngine;

public static class EnemyPrefabs
{
	static Transform Asset(System.Func<GameObject> build) { return Host.Prefab(build).transform; }

	static void Clip(GameObject go, string name, float length, WrapMode wrap = WrapMode.Default)
	{
		go.animation.AddClip(new AnimationClip(name, length, wrap), name);
	}

	static indicatorBehaviour Indicator(GameObject go, Transform shadow, indicatorTypes type)
	{
		indicatorBehaviour ind = go.AddComponent<indicatorBehaviour>();
		ind.shadowBone = shadow;
		ind.indicatorType = type;
		return ind;
	}

	/* === Regular kinds ================================================ */

	// The melee keg: m_meleeMode with its melee trigger (meleeBehaviour) and slash effect in front, and the
	// keep-away trigger (keepAwayBehaviour) that pushes it off other enemies' catchers
	public static Transform MeleeKeg(string name = "enemyKegMelee")
	{
		return Prefabs.Keg(name, k => {
			k.m_meleeMode = true;
			GameObject melee = Prefabs.Obj("meleeTrigger", k.transform, 0f, 0.3f, 0.5f);
			SphereCollider reach = melee.AddComponent<SphereCollider>();
			reach.isTrigger = true;
			reach.radius = 0.5f;
			k.m_meleeTrigger = melee.AddComponent<meleeBehaviour>();
			GameObject slash = Prefabs.Obj("meleeSlash", k.transform, 0f, 0.3f, 0.4f);
			Prefabs.Mesh(slash);
			k.m_meleeSlash = slash.AddComponent<Animation>();
			slash.SetActive(false);
			GameObject away = Prefabs.Obj("keepAway", k.transform);
			SphereCollider awayCol = away.AddComponent<SphereCollider>();
			awayCol.isTrigger = true;
			awayCol.radius = 0.5f;
			away.AddComponent<keepAwayBehaviour>().ownerRigidBody = k.rigidbody;
		});
	}

	// The red bomber (enemyBomberRedBehaviour): plants its hands and sends a shockwave along the ground
	public static Transform BomberRed(string name = "enemyBomberRed")
	{
		Transform corpse = Prefabs.Corpse(name), lockdown = Prefabs.Effect("lockdown"), shockwave = Prefabs.Effect("groundShockwave");
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			enemyBomberRedBehaviour red = Prefabs.EnemyBase<enemyBomberRedBehaviour>(go, indicatorTypes.bomber, 0.35f, 0.8f);
			red.m_corpsePrefab = corpse;
			red.m_lockdownPrefab = lockdown;
			red.m_shockwavePrefab = shockwave;
			red.m_enemyPoints = 250;
			red.m_hitPoints = 30;
			red.m_moveSpeed = 0.8f;
			red.m_attackDelay = 3f;
			red.m_turnAccel = 180f;
			Prefabs.BomberBones(go.transform);
			red.m_audioSpawn = "EnemyBomberSpawn";
			red.m_audioGroundHit = "EnemyBomberGroundHit";
			red.m_audioShockwave = "EnemyBomberShockwave";
			return go;
		});
	}

	// The mortar shell (missileBehaviour, tag missile): rises, then drops onto the target the missile manager picks
	public static Transform Missile(string name = "enemyMissile")
	{
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			go.tag = "missile";
			Prefabs.MeshChild(name + "_mesh", go.transform);
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			missileBehaviour m = go.AddComponent<missileBehaviour>();
			m.riseTime = 0.5f;
			m.m_audioSpawn = "EnemyMissileLaunch";
			m.m_audioDeath = "EnemyMissileImpact";
			return go;
		});
	}

	// The dog (enemyDogBehaviour): hops toward a player and launches mortar shells from range
	public static Transform Dog(string name = "enemyDog")
	{
		Transform corpse = Prefabs.Corpse(name), lockdown = Prefabs.Effect("lockdown"), missile = Missile();
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			enemyDogBehaviour dog = Prefabs.EnemyBase<enemyDogBehaviour>(go, indicatorTypes.dog);
			dog.m_corpsePrefab = corpse;
			dog.m_lockdownPrefab = lockdown;
			dog.m_missilePrefab = missile;
			dog.m_enemyPoints = 150;
			dog.m_hitPoints = 14;
			dog.m_moveSpeed = 1.5f;
			dog.m_turnAccel = 360f;
			dog.m_audioSpawn = "EnemyDogSpawn";
			return go;
		});
	}

	// An enemy laser (laserBehaviour with player off): beams, tips, sparks, light and the looping sound
	public static Transform EnemyLaser(string name = "enemyLaser")
	{
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			laserBehaviour l = go.AddComponent<laserBehaviour>();
			l.player = false;
			l.laserWidth = 0.2f;
			l.laserBeam = Prefabs.Obj("laserBeam", go.transform).transform;
			l.laserBeamTip = Prefabs.Obj("laserBeamTip", l.laserBeam).transform;
			l.laserBeamTexture = Prefabs.Mesh(l.laserBeam.gameObject);
			l.laserBeam2 = Prefabs.Obj("laserBeam2", go.transform).transform;
			l.laserBeamTip2 = Prefabs.Obj("laserBeamTip2", l.laserBeam2).transform;
			l.laserBeamTexture2 = Prefabs.Mesh(l.laserBeam2.gameObject);
			GameObject sparks = Prefabs.Obj("laserSparks", go.transform);
			Prefabs.Emitter(sparks);
			sparks.AddComponent<AudioSource>().clip = Prefabs.Clip("laser_sparks");
			l.laserSparks = sparks.transform;
			GameObject light = Prefabs.Obj("laserLight", go.transform);
			light.AddComponent<Light>();
			l.m_laserLight = light.transform;
			GameObject sound = Prefabs.Obj("laserSound", go.transform);
			AudioSource s = sound.AddComponent<AudioSource>();
			s.clip = Prefabs.Clip("laser_loop");
			s.loop = true;
			l.laserSound = sound.transform;
			return go;
		});
	}

	// The turret (turretBehaviour): spins and fires rings of bullets, or four lasers when laserPrefab is set
	public static Transform Turret(bool lasers = false, string name = "enemyTurret")
	{
		Transform lockdown = Prefabs.Effect("lockdown"), laser = lasers ? EnemyLaser() : null;
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			go.tag = "enemy";
			go.layer = Prefabs.LayerEnemy;
			go.AddComponent<Animation>();
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.isKinematic = true;
			SphereCollider col = go.AddComponent<SphereCollider>();
			col.radius = 0.4f;
			col.center = new Vector3(0f, 0.4f, 0f);
			AudioSource audio = go.AddComponent<AudioSource>();
			audio.clip = Prefabs.Clip("turret_laser");
			audio.loop = true;
			audio.playOnAwake = false;
			Transform shadow = Prefabs.Obj("shadow", go.transform).transform;
			indicatorBehaviour ind = Indicator(go, shadow, indicatorTypes.turret);
			turretBehaviour t = go.AddComponent<turretBehaviour>();
			t.bodyMesh = Prefabs.MeshChild(name + "_mesh", go.transform).transform;
			t.shadowBone = shadow;
			t.bulletSpawnPoint = Prefabs.Obj("bulletSpawn", go.transform, 0f, 0.4f, 0f).transform;
			t.bulletCatcher = Prefabs.Catcher(go.transform, 0.8f, 0.8f);
			t.indicatorScript = ind;
			t.lockdownPrefab = lockdown;
			t.laserPrefab = laser;
			t.damageFlashMat = new Material { name = "enemyDamageFlash" };
			t.hitPoints = 20;
			t.enemyPoints = 300;
			t.dropCount = 3;
			t.m_audioDeath = "EnemyDeathGeneric";
			return go;
		});
	}

	// The wasp (waspBehaviour): flies at a player and stings on contact; enemyMode false for a boss's wasps
	public static Transform Wasp(bool enemyMode = true, string name = "enemyWasp")
	{
		Transform lockdown = Prefabs.Effect("lockdown");
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			go.tag = "enemy";
			go.layer = Prefabs.LayerEnemy;
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.drag = 2f;
			SphereCollider col = go.AddComponent<SphereCollider>();
			col.radius = 0.15f;
			Transform shadow = Prefabs.Obj("shadow", go.transform).transform;
			indicatorBehaviour ind = Indicator(go, shadow, indicatorTypes.wasp);
			ind.enabled = false;
			waspBehaviour w = go.AddComponent<waspBehaviour>();
			w.enemyMode = enemyMode;
			w.seekerType = enemyMode ? seekerTypes.seek : seekerTypes.controlled;
			GameObject bodyNode = Prefabs.Obj("waspBody", go.transform);
			w.m_body = bodyNode.transform;
			w.bodyMesh = Prefabs.MeshChild(name + "_mesh", bodyNode.transform);
			GameObject burst = Prefabs.Obj("waspBurst", go.transform);
			Prefabs.Mesh(burst);
			burst.AddComponent<Animation>();
			w.m_burst = burst.transform;
			w.bulletCatcher = Prefabs.Catcher(go.transform, 0.4f, 0.4f);
			w.indicatorScript = ind;
			w.lockdownPrefab = lockdown;
			w.damageFlashMat = new Material { name = "enemyDamageFlash" };
			w.enemyPoints = 50;
			w.hitPoints = 3;
			w.moveSpeed = 2f;
			w.m_audioDeath = "EnemyDeathWasp";
			return go;
		});
	}

	/* === Bosses ======================================================= */

	static VoiceBank[] Voices(string name, int count)
	{
		VoiceBank[] v = new VoiceBank[count];
		for (int i = 0; i < count; i++) v[i] = Prefabs.Voice(name + i);
		return v;
	}

	static bulletPatternType Pattern(float delay, int loop, float rotation, int shots, float speed)
	{
		return new bulletPatternType { delay = delay, loop = loop, rotation = rotation, shots = shots, speed = speed };
	}

	// The Embryo (bossEggBehaviour): chases and fires barrages, spins with ring patterns, launches missiles, thumps
	// a player next to it; three phases twice over, then dies and opens the push-away zone. Its art's clips hold
	// their last frame (ClampForever): the script reads their time reaching their length.
	public static Transform Egg(int hitPoints = 60, string name = "bossEgg")
	{
		Transform lockdown = Prefabs.Effect("lockdown"), missile = Missile("bossMissile"), burst = Prefabs.Effect("spawnBurst"), bossName = Prefabs.Effect("bossName");
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			go.tag = "enemy";
			go.layer = Prefabs.LayerEnemy;
			go.AddComponent<Animation>().wrapMode = WrapMode.ClampForever;
			Clip(go, "spawn", 2f);
			Clip(go, "damage", 1f);
			Clip(go, "jump", 2f);
			Clip(go, "thump", 1f);
			foreach (string loop in new string[] { "shooting", "shootingpause", "spin", "missile", "lockdown", "dialogue_idle", "dialogue_talk" }) Clip(go, loop, 1f, WrapMode.Loop);
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.constraints = RigidbodyConstraints.FreezeRotation;
			SphereCollider col = go.AddComponent<SphereCollider>();
			col.radius = 0.6f;
			col.center = new Vector3(0f, 0.6f, 0f);
			Transform shadow = Prefabs.Obj("shadow", go.transform).transform;
			indicatorBehaviour ind = Indicator(go, shadow, indicatorTypes.none);
			bossEggBehaviour egg = go.AddComponent<bossEggBehaviour>();
			egg.bodyMesh = Prefabs.MeshChild(name + "_mesh", go.transform).transform;
			egg.shadowBone = shadow;
			egg.bulletCatcher = Prefabs.Catcher(go.transform, 1.2f, 1.2f);
			egg.indicatorScript = ind;
			GameObject jet = Prefabs.Obj("jetParticles", go.transform);
			egg.jetParticle = Prefabs.Emitter(jet);
			egg.jetParticleAnimation = jet.AddComponent<Animation>();
			egg.gunArray = new Transform[] { Prefabs.Obj("gunL", go.transform, -0.4f, 0.5f, 0.5f).transform, Prefabs.Obj("gunR", go.transform, 0.4f, 0.5f, 0.5f).transform };
			egg.missilePrefab = missile;
			egg.missileArray = new Transform[] { Prefabs.Obj("missileL", go.transform, -0.3f, 1f, 0f).transform, Prefabs.Obj("missileR", go.transform, 0.3f, 1f, 0f).transform };
			egg.missileTime = 0.5f;
			egg.lockdownPrefab = lockdown;
			egg.bulletPatterns = new bulletPatternType[] { Pattern(0.3f, 2, 10f, 12, 3f), Pattern(0.2f, 3, -15f, 8, 4f) };
			egg.bulletPatterns2 = new bulletPatternType[] { Pattern(0.2f, 3, 12f, 16, 4f) };
			egg.missileBulletPatterns = new bulletPatternType[] { Pattern(0.4f, 2, 20f, 6, 3f) };
			egg.hitPoints = hitPoints;
			egg.enemyPoints = 5000;
			egg.dropCount = 2;
			egg.DamageThreshold = 20;
			egg.damageFlashMat = new Material { name = "bossDamageFlash" };
			egg.fadeParticles = Prefabs.EmitterChild("fadeParticles", go.transform);
			egg.bossNameText = bossName;
			GameObject push = Prefabs.Obj("pushAway", go.transform);
			SphereCollider pushCol = push.AddComponent<SphereCollider>();
			pushCol.isTrigger = true;
			pushCol.radius = 3f;
			push.AddComponent<pushAwayBehaviour>();
			push.SetActive(false);
			egg.m_pushAway = push.transform;
			egg.m_spawnBurst = burst;
			egg.m_cameraBone = Prefabs.Obj("cameraBone", go.transform, 0f, 1f, 2f).transform;
			egg.m_cameraBoneDeath = Prefabs.Obj("cameraBoneDeath", go.transform, 0f, 1f, 2.5f).transform;
			egg.m_voiceInjury = Prefabs.Voice("egg_injury");
			egg.m_voiceDefeat = Prefabs.Voice("egg_defeat");
			egg.m_voiceSuccess = Prefabs.Voice("egg_success");
			egg.m_voicePhase = Voices("egg_phase", 6);
			egg.m_voiceReactionAttack = Prefabs.Voice("egg_attack");
			egg.m_audioSpawn = "BossEggSpawn";
			egg.m_audioThump = "BossEggThump";
			egg.m_audioDeath = "BossEggDeath";
			return go;
		});
	}

	// A burst pod (projectileBurstScript, tag burst): flies out, then bursts into a ring of bullets
	public static Transform BurstPod(string name = "projectileBurst")
	{
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			go.tag = "burst";
			SphereCollider col = go.AddComponent<SphereCollider>();
			col.isTrigger = true;
			col.radius = 0.2f;
			col.center = new Vector3(0f, 0.5f, 0f);
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.isKinematic = true;
			projectileBurstScript p = go.AddComponent<projectileBurstScript>();
			p.m_quad = Prefabs.MeshChild("quad", go.transform, 1, 0.5f).transform;
			p.m_burstShoot = new float[] { 0f, 0.5f, 1f };
			p.m_burstCount = 20;
			p.m_burstSkip = 2;
			return go;
		});
	}

	// A vine (effectVineScript): grows out of the ground and hurts the players standing on it; its dissolve clip's
	// event at the end calls Disable (back to the Queen's pool)
	public static Transform Vine(string name = "effectVine")
	{
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			go.AddComponent<Animation>();
			Clip(go, "effect_vine_grow", 0.5f);
			Prefabs.EndEvent(go, "effect_vine_disolve", 1f, "Disable");
			effectVineScript v = go.AddComponent<effectVineScript>();
			v.m_meshAnimated = Prefabs.MeshChild("vineAnimated", go.transform);
			v.m_meshStatic = Prefabs.MeshChild("vineStatic", go.transform);
			return go;
		});
	}

	// The Queen (enemyBossQueenBehaviour): a ball of wasps (damaged through its wasps' deaths), then a standing form
	// that melees, fires burst pods, grows vines; three loops of the two phases
	public static Transform Queen(int wasps = 12, string name = "bossQueen")
	{
		Transform corpse = Prefabs.Corpse(name), lockdown = Prefabs.Effect("lockdown"), wasp = Wasp(false, "queenWasp");
		Transform pod = BurstPod(), vine = Vine(), burst = Prefabs.Effect("spawnBurst");
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			enemyBossQueenBehaviour q = Prefabs.EnemyBase<enemyBossQueenBehaviour>(go, indicatorTypes.none, 0.6f, 1.2f);
			Clip(go, "spawn", 2f);
			q.m_corpsePrefab = corpse;
			q.m_lockdownPrefab = lockdown;
			q.m_spawnBurst = burst;
			q.m_fadeParticles = Prefabs.EmitterChild("fadeParticles", go.transform);
			q.m_hitPoints = 40;
			q.m_enemyPoints = 8000;
			q.m_moveSpeed = 1f;
			q.m_turnAccel = 90f;
			q.m_wasp = wasp;
			q.m_waspCount = wasps;
			q.m_projectileBurst = pod;
			// pod points on the ground: a pod's body and its ring fly half a unit above its transform
			q.m_projectileArrayLeft = new Transform[] { Prefabs.Obj("podL0", go.transform, -0.5f, 0f, 0.3f).transform, Prefabs.Obj("podL1", go.transform, -0.6f, 0f, 0f).transform };
			q.m_projectileArrayRight = new Transform[] { Prefabs.Obj("podR0", go.transform, 0.5f, 0f, 0.3f).transform, Prefabs.Obj("podR1", go.transform, 0.6f, 0f, 0f).transform };
			q.m_12_vinePrefab = vine;
			q.m_12_vinePoolCount = 8;
			q.m_12_vineStartPoints = new Transform[] { Prefabs.Obj("vineStart", go.transform, 0f, 0f, 0.8f).transform };
			q.m_dialogueName = "Queen";
			q.m_audioSpawn = "BossQueenSpawn";
			return go;
		});
	}

	// The prototype queen (bossQueenBehaviour): keeps a swarm of controlled wasps orbiting it
	public static Transform QueenPrototype(int wasps = 4, string name = "bossQueenPrototype")
	{
		Transform wasp = Wasp(false, "prototypeWasp");
		return Asset(() => {
			GameObject go = Prefabs.Obj(name);
			Prefabs.Mesh(go);
			bossQueenBehaviour q = go.AddComponent<bossQueenBehaviour>();
			q.waspType = wasp;
			q.waspCount = wasps;
			return go;
		});
	}

	/* === Scene parts ================================================== */

	// What the mortar and red-bomber levels hold besides the stage kit's emitters: the missile manager (tag
	// missilemanager: targets and trails) and the red fire emitter (tag redfireparticles).
	public static void SceneParts(GameObject level)
	{
		GameObject manager = Prefabs.Obj("missileManager");
		manager.tag = "missilemanager";
		missileManagerBehaviour mm = manager.AddComponent<missileManagerBehaviour>();
		mm.targetParticles = GameObject.Find("targetParticles").particleEmitter;
		mm.trailParticles = Prefabs.EmitterChild("missileTrails", manager.transform);
		mm.arenaRadius = 7f;
		GameObject red = Prefabs.Obj("redFireParticles");
		red.tag = "redfireparticles";
		Prefabs.Emitter(red);
	}
}
