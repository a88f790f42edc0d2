// The stage's prefabs, made the way the project's prefabs hold them: the avatar (cactus_behaviour with its bones,
// bullet catcher, audio and gun_behaviour weapons), the regular enemies, the items (volt, battery, powerup) and the
// small effect prefabs they instantiate; plus the shared emitters a stage holds by name. Placeholder art: blank
// materials, textures and clips (a missing animation name gets a blank 1 s clip from the engine stand-in).
// Every factory returns an asset (Host.Prefab: outside the scene, no messages); Instantiate makes the copies.
using System;
using UnityEngine;

public static class Prefabs
{
	// Layers the scripts test (Raycast/Linecast masks): 8 player bodies, 9 structures (walls), 10 low blocks,
	// 11 floor, 13 items, 14 disabled bullet catchers, 16 enemy bullet catchers, 18 player bullet catchers.
	public const int LayerPlayer = 8, LayerWall = 9, LayerFloor = 11, LayerItem = 13;
	public const int LayerCatcherOff = 14, LayerCatcherEnemy = 16, LayerCatcherPlayer = 18;
	// 12: enemy bodies (the micro-missiles' and the bomb explosion's OverlapSphere masks: 12 and 20)
	public const int LayerEnemy = 12;

	/* === Building blocks ============================================== */

	public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		// Set after parenting, so the position is relative to the parent; with no parent it is a
		// world position.
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	// A mesh with blank materials (count: how many material slots the scripts read)
	public static Renderer Mesh(GameObject go, int materials = 1)
	{
		MeshRenderer r = go.AddComponent<MeshRenderer>();
		Material[] m = new Material[materials];
		// One blank material per slot, named after the object and its slot, such as "volt_mat0"
		// and "volt_mat1".
		for (int i = 0; i < materials; i++) m[i] = new Material { name = go.name + "_mat" + i };
		r.sharedMaterials = m;
		return r;
	}

	public static Renderer MeshChild(string name, Transform parent, int materials = 1, float y = 0f)
	{
		return Mesh(Obj(name, parent, 0f, y, 0f), materials);
	}

	public static ParticleEmitter Emitter(GameObject go, bool emit = false)
	{
		ParticleEmitter e = go.AddComponent<ParticleEmitter>();
		// With emit false the emitter stays idle until a script turns it on.
		e.emit = emit;
		go.AddComponent<ParticleAnimator>();
		return e;
	}

	public static ParticleEmitter EmitterChild(string name, Transform parent, float y = 0f)
	{
		return Emitter(Obj(name, parent, 0f, y, 0f));
	}

	/// <summary>
	/// Every placeholder clip lasts 1 s.
	/// </summary>
	public static AudioClip Clip(string name) { return new AudioClip(name, 1f); }
	public static Texture2D Texture(string name) { return new Texture2D(4, 4) { name = name }; }

	public static VoiceBank Voice(string name)
	{
		// A bank with a single clip, so whichever entry the bank picks is this clip.
		return new VoiceBank { m_array = new AudioClip[] { Clip(name) } };
	}

	public static audioDefinition Sound(string name)
	{
		return new audioDefinition { m_clip = Clip(name) };
	}

	/// <summary>
	/// Host.Prefab builds the object as an asset: it is outside the scene and gets no messages
	/// until Instantiate copies it.
	/// </summary>
	static Transform Asset(Func<GameObject> build) { return Host.Prefab(build).transform; }

	// A clip of the object's animation whose event at its end calls this function of the object's scripts
	public static void EndEvent(GameObject go, string clip, float length, string function)
	{
		AnimationClip c = new AnimationClip(clip, length);
		// The event sits at the clip's last moment, so the function runs as the clip ends.
		c.AddEvent(new AnimationEvent { time = length, functionName = function });
		go.animation.AddClip(c, clip);
	}

	// A plain effect prefab: an object with a blank mesh and an animation (rank up/down, lockdown, wings, ...)
	public static Transform Effect(string name)
	{
		return Asset(() => {
			GameObject go = Obj(name);
			Mesh(go);
			go.AddComponent<Animation>();
			return go;
		});
	}

	/* === Weapons (gun_behaviour) ====================================== */

	// A weapon as its prefab holds it: body mesh, fire emitter (particleCollideScript hitting walls, floor and enemy
	// catchers, bullet_id_behaviour for kill credit), muzzle flash emitter and the weapon's sound.
	public static Transform Weapon(string name, fireType type = fireType.emitter, bool usesFuel = false, Action<gun_behaviour> configure = null)
	{
		return Asset(() => {
			GameObject go = Obj(name);
			gun_behaviour gun = go.AddComponent<gun_behaviour>();
			gun.weaponName = name;
			gun.weaponIcon = Texture(name + "_icon");
			gun.bodyMesh = MeshChild(name + "_mesh", go.transform).transform;
			GameObject fire = Obj("fireParticles", go.transform, 0f, 0f, 0.3f);
			ParticleEmitter fe = Emitter(fire);
			// Bullets fly 16 units per second along the weapon's forward axis and live 0.8 s, so
			// each one covers about 12.8 units; 15 leave per second.
			fe.localVelocity = new Vector3(0f, 0f, 16f);
			fe.minEnergy = fe.maxEnergy = 0.8f;
			fe.minEmission = fe.maxEmission = 15f;
			fe.minSize = fe.maxSize = 0.1f;
			particleCollideScript collide = fire.AddComponent<particleCollideScript>();
			// The mask holds layers 9, 11 and 16 (512 + 2048 + 65536 = 68096). It leaves out 14,
			// so an enemy's catcher is not hit until it moves to layer 16.
			collide.m_hitLayers = (1 << LayerWall) | (1 << LayerFloor) | (1 << LayerCatcherEnemy);
			// The weapon's lists are set to empty arrays rather than left unset.
			collide.m_reactions = new HitReact[0];
			fire.AddComponent<bullet_id_behaviour>();
			gun.fireParticles = fire.transform;
			gun.muzzleParticles = EmitterChild("muzzleParticles", go.transform).transform;
			AudioSource sound = go.AddComponent<AudioSource>();
			sound.playOnAwake = false;
			sound.clip = Clip(name + "_fire");
			gun.weaponSound = sound;
			gun.weaponSoundUpgrades = new AudioClip[0];
			gun.rankUpgrades = new upgradeType[0];
			gun.m_fireType = type;
			gun.usesFuel = usesFuel;
			// Fuel weapons use animation type 1; all the others use 0.
			gun.animationType = usesFuel ? 1 : 0;
			// configure runs last, so it can override any default set above.
			if (configure != null) configure(gun);
			return go;
		});
	}

	public static Transform Assault() { return Weapon("weapon_assault"); }

	public static Transform Stream() { return Weapon("weapon_stream", fireType.emitter, true, g => { g.fuelRate = 1.5f; }); }

	/* === The avatar (cactus_behaviour) ================================ */

	public static Transform Avatar(string name = "Cactus")
	{
		// The effect prefabs are built outside the avatar's builder. Each Avatar call makes them
		// once, and every copy of that avatar shares them.
		Transform rankUp = Effect("rankUp"), rankDown = Effect("rankDown"), wings = Wings();
		Transform laserSight = Effect("laserSight"), shockwave = Shockwave();
		return Asset(() => {
			GameObject go = Obj(name);
			go.tag = "player";
			go.layer = LayerPlayer;
			go.AddComponent<Animation>();
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			// No gravity and no tipping over: the body only moves where the scripts push it.
			body.constraints = RigidbodyConstraints.FreezeRotation;
			SphereCollider hit = go.AddComponent<SphereCollider>();
			hit.radius = 0.25f;
			// Radius 0.25 and centre 0.25 put the sphere's bottom at y = 0, so it rests on the
			// ground.
			hit.center = new Vector3(0f, 0.25f, 0f);
			cactus_behaviour cactus = go.AddComponent<cactus_behaviour>();

			// bones: the weapons hang from Weapon1 (primary, in the hand) and Weapon2 (secondary, on the back)
			Transform bip = Obj("CactusBip", go.transform, 0f, 0.35f, 0f).transform;
			Transform spine = Obj("CactusBip Spine", bip).transform;
			Transform spine1 = Obj("CactusBip Spine1", spine).transform;
			// The chain runs Spine1 → Clavicle → UpperArm → Forearm → Hand. Weapon1 hangs from its
			// end.
			Transform hand = Obj("CactusBip R Hand", Obj("CactusBip R Forearm", Obj("CactusBip R UpperArm", Obj("CactusBip R Clavicle", spine1).transform).transform).transform).transform;
			Obj("CactusBip Weapon1", hand);
			Obj("CactusBip Weapon2", spine1, 0f, 0f, -0.15f);
			cactus.headBone = Obj("CactusBip Head", spine1, 0f, 0.25f, 0f).transform;
			// Ordered from the lower bone to the upper one.
			cactus.spineBone = new Transform[] { spine, spine1 };
			cactus.m_cameraBone = Obj("cameraBone", go.transform, 0f, 0.6f, 1.2f).transform;
			cactus.bodyMesh = MeshChild("cactus_mesh", go.transform).transform;
			cactus.shadowBone = Obj("shadow", go.transform).transform;

			GameObject catcher = Obj("bulletCatcher", go.transform);
			catcher.tag = "bulletcatcherplayer";
			// Layer 18 is the layer the enemy bullet emitters in SharedEmitters collide with.
			catcher.layer = LayerCatcherPlayer;
			BoxCollider catchBox = catcher.AddComponent<BoxCollider>();
			catchBox.isTrigger = true;
			// The box is 0.4 × 0.8 × 0.4. Its centre at 0.4 puts the bottom on the ground and the
			// top at 0.8.
			catchBox.size = new Vector3(0.4f, 0.8f, 0.4f);
			catchBox.center = new Vector3(0f, 0.4f, 0f);
			bulletCatcherBehaviour catchScript = catcher.AddComponent<bulletCatcherBehaviour>();
			catchScript.player = true;
			cactus.bulletCatcher = catchScript;

			cactus.pressStart = MeshChild("pressStart", go.transform, 1, 0.8f).transform;
			// The fuel meter has two material slots.
			cactus.fuelMeter = MeshChild("fuelMeter", go.transform, 2, 0.02f).transform;
			cactus.m_weaponCool = EmitterChild("weaponCool", go.transform, 0.4f);
			cactus.damageParticles = EmitterChild("damageParticles", go.transform, 0.3f).transform;
			GameObject swap = Obj("weaponSwap", go.transform, 0f, 0.35f, 0f);
			cactus.weaponSwapNode = swap.AddComponent<Animation>();
			cactus.weaponSwapNodePrimary = Obj("weaponSwapPrimary", swap.transform).transform;
			cactus.weaponSwapNodeSecondary = Obj("weaponSwapSecondary", swap.transform).transform;
			cactus.healthIndicatorLights = new Light[] { Obj("healthLight", go.transform, 0f, 0.5f, 0f).AddComponent<Light>() };
			cactus.rankArmour1 = new Transform[] { MeshChild("armour1", spine1).transform };
			cactus.rankArmour2 = new Transform[] { MeshChild("armour2", spine1).transform };
			cactus.rankArmour3 = MeshChild("armour3", spine1).transform;
			// All rank armour starts hidden.
			foreach (Transform a in cactus.rankArmour1) a.renderer.enabled = false;
			foreach (Transform a in cactus.rankArmour2) a.renderer.enabled = false;
			cactus.rankArmour3.renderer.enabled = false;
			cactus.rankUp = rankUp;
			cactus.rankDown = rankDown;
			cactus.resurrectShockwave = shockwave;
			cactus.powerupWingsPrefab = wings;
			cactus.laserSightPrefab = laserSight;
			cactus.damageFlashMat = new Material { name = "damageFlash" };

			cactus.m_soundSpawn = Sound("avatar_spawn");
			cactus.m_soundWalk = Sound("avatar_walk");
			cactus.m_soundWeaponSwap = Sound("avatar_swap");
			cactus.m_soundKnockdown = Sound("avatar_knockdown");
			cactus.audioHealthWarning = Clip("health_warning");
			cactus.audioHealthRecharge = Clip("health_recharge");
			cactus.audioHealthDeath = Clip("health_death");
			// The avatar gets two hit sounds.
			cactus.hitSounds = new AudioClip[] { Clip("hit0"), Clip("hit1") };
			cactus.m_voicePickupFirepower = Voice("v_firepower");
			cactus.m_voicePickupFirepowerE = Voice("v_firepowerE");
			cactus.m_voicePickupAccelerate = Voice("v_accelerate");
			cactus.m_voicePickupAccelerateE = Voice("v_accelerateE");
			cactus.m_voicePickupShutdown = Voice("v_shutdown");
			cactus.m_voiceBattery = Voice("v_battery");
			cactus.m_voicePowerUp = Voice("v_powerup");
			cactus.m_voicePowerMax = Voice("v_powermax");
			cactus.m_voiceHurt = Voice("v_hurt");
			cactus.m_voiceKnockdown = Voice("v_knockdown");
			cactus.m_voiceTimeOver = Voice("v_timeover");
			cactus.m_voiceTimeAppear = Voice("v_timeappear");
			cactus.m_voiceTimeDisappear = Voice("v_timedisappear");
			cactus.m_voiceCrown = Voice("v_crown");
			cactus.m_voiceCrownRecover = Voice("v_crownrecover");
			cactus.m_voiceChain = Voice("v_chain");
			return go;
		});
	}

	static Transform Wings()
	{
		return Asset(() => {
			GameObject go = Obj("wings");
			go.AddComponent<Animation>();
			go.AddComponent<wingBehaviour>().bodyMesh = MeshChild("wings_mesh", go.transform).transform;
			return go;
		});
	}

	// The resurrect shockwave (shockwaveBehaviour with its emitter and light)
	public static Transform Shockwave()
	{
		return Asset(() => {
			GameObject go = Obj("resurrectShockwave");
			shockwaveBehaviour s = go.AddComponent<shockwaveBehaviour>();
			s.shockwaveParticles = EmitterChild("shockwaveParticles", go.transform).transform;
			GameObject light = Obj("shockwaveLight", go.transform);
			light.AddComponent<Light>();
			s.shockwaveLight = light.transform;
			return go;
		});
	}

	/* === Enemies ====================================================== */

	// What every enemyBaseBehaviour prefab holds: the kind's tag and collider, a rigidbody, the animation, the body
	// mesh, the shadow bone, the bullet catcher group with its catchers, the off-screen indicator, the corpse and the
	// lockdown effect. The kind's own script is added by configure-free callers below.
	public static T EnemyBase<T>(GameObject go, indicatorTypes indicator, float radius = 0.3f, float height = 0.6f) where T : enemyBaseBehaviour
	{
		go.tag = "enemy";
		go.layer = LayerEnemy;
		go.AddComponent<Animation>();
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		// Like the avatar, an enemy has no gravity and no rotation; Bomb turns gravity back on
		// afterwards.
		body.constraints = RigidbodyConstraints.FreezeRotation;
		SphereCollider col = go.AddComponent<SphereCollider>();
		col.radius = radius;
		// The centre at one radius keeps the sphere resting on the ground.
		col.center = new Vector3(0f, radius, 0f);
		Renderer mesh = MeshChild(go.name + "_mesh", go.transform);
		Transform shadow = Obj("shadow", go.transform).transform;
		Transform group = Obj("bulletCatchers", go.transform).transform;
		// The catcher is as wide as the collider's diameter. The defaults give a box of 0.6 × 0.6
		// × 0.6.
		Catcher(group, radius * 2f, height);
		indicatorBehaviour ind = go.AddComponent<indicatorBehaviour>();
		ind.shadowBone = shadow;
		ind.indicatorType = indicator;
		// The kind's script is added after its parts exist, and then the parts are handed to it.
		T enemy = go.AddComponent<T>();
		enemy.m_bodyMesh = mesh;
		enemy.m_shadowBone = shadow;
		enemy.m_bulletCatcherGroup = group;
		enemy.m_damageFlashMat = new Material { name = "enemyDamageFlash" };
		return enemy;
	}

	// An enemy's bullet catcher (off until the enemy is spawned): a trigger box of this width and height on the ground
	public static bulletCatcherBehaviour Catcher(Transform parent, float size, float height)
	{
		GameObject catcher = Obj("bulletCatcher", parent);
		catcher.tag = "bulletcatcher";
		// The catcher starts on layer 14, which neither weapon's mask includes. Bullets pass
		// through until the catcher is moved.
		catcher.layer = LayerCatcherOff;
		BoxCollider box = catcher.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(size, height, size);
		// Half the height as the centre stands the box on the ground.
		box.center = new Vector3(0f, height * 0.5f, 0f);
		return catcher.AddComponent<bulletCatcherBehaviour>();
	}

	// The corpse an enemy leaves (enemyCorpseBehaviour and its indicator)
	public static Transform Corpse(string name)
	{
		return Asset(() => {
			GameObject go = Obj(name + "_corpse");
			go.AddComponent<Animation>();
			indicatorBehaviour ind = go.AddComponent<indicatorBehaviour>();
			// The corpse root is its own shadow bone, and it shows no shadow.
			ind.shadowBone = go.transform;
			ind.shadowType = shadowTypes.none;
			go.AddComponent<enemyCorpseBehaviour>().m_bodyMesh = MeshChild(name + "_corpse_mesh", go.transform);
			return go;
		});
	}

	// A bomb's corpse: the explosion (enemyCorpseBombBehaviour) with its particles (kill credit by bullet_id_behaviour)
	public static Transform BombCorpse(string name)
	{
		return Asset(() => {
			GameObject go = Obj(name + "_corpse");
			go.AddComponent<Animation>();
			indicatorBehaviour ind = go.AddComponent<indicatorBehaviour>();
			ind.shadowBone = go.transform;
			ind.shadowType = shadowTypes.none;
			enemyCorpseBombBehaviour c = go.AddComponent<enemyCorpseBombBehaviour>();
			c.m_bodyMesh = MeshChild(name + "_corpse_mesh", go.transform);
			GameObject explode = Obj("explodeParticles", go.transform);
			Emitter(explode);
			// The explosion carries a bullet_id_behaviour, so its kills can be credited.
			explode.AddComponent<bullet_id_behaviour>();
			c.m_explodeParticles = explode.transform;
			Renderer shadow = MeshChild("explodeShadow", go.transform);
			// The explosion's shadow starts hidden.
			shadow.enabled = false;
			shadow.gameObject.AddComponent<Animation>();
			c.m_explodeShadow = shadow.transform;
			return go;
		});
	}

	public static Transform Keg(string name = "enemyKeg", Action<enemyKegBehaviour> configure = null)
	{
		// The corpse and lockdown assets are built once per Keg call and shared by every copy.
		// Each call builds its own set.
		Transform corpse = Corpse(name), lockdown = Effect("lockdown");
		return Asset(() => {
			GameObject go = Obj(name);
			enemyKegBehaviour keg = EnemyBase<enemyKegBehaviour>(go, indicatorTypes.keg);
			keg.m_corpsePrefab = corpse;
			keg.m_lockdownPrefab = lockdown;
			keg.m_enemyPoints = 100;
			keg.m_hitPoints = 12;
			keg.m_bulletSpawnPoint = Obj("bulletSpawn", go.transform, 0f, 0.35f, 0.3f).transform;
			// One animation name per list. A name the animation lacks gets the engine's blank 1 s
			// clip.
			keg.m_spawnAnimDrop = new string[] { "spawn_drop" };
			keg.m_spawnAnimRise = new string[] { "spawn_rise" };
			keg.m_spawnDropSound = new AudioClip[] { Clip("keg_drop") };
			keg.m_spawnRiseSound = new AudioClip[] { Clip("keg_rise") };
			keg.m_walkSound = Clip("keg_walk");
			// Sounds named by string, not by clip.
			keg.m_audioSpawn = "EnemyKegSpawn";
			keg.m_audioMove = "EnemyKegStep";
			if (configure != null) configure(keg);
			return go;
		});
	}

	// The drone (enemyDroneBehaviour): hovers, strafes and fires bursts
	public static Transform Drone(string name = "enemyDrone", Action<enemyDroneBehaviour> configure = null)
	{
		Transform corpse = Corpse(name), lockdown = Effect("lockdown");
		return Asset(() => {
			GameObject go = Obj(name);
			enemyDroneBehaviour drone = EnemyBase<enemyDroneBehaviour>(go, indicatorTypes.drone);
			drone.m_corpsePrefab = corpse;
			drone.m_lockdownPrefab = lockdown;
			drone.m_enemyPoints = 150;
			drone.m_hitPoints = 16;
			drone.m_moveSpeed = 1.5f;
			drone.m_turnAccel = 180f;
			drone.m_bulletSpawnPoint = Obj("bulletSpawn", go.transform, 0f, 0.4f, 0.3f).transform;
			drone.m_audioSpawn = "EnemyDroneSpawn";
			drone.m_audioMove = "EnemyDroneMove";
			if (configure != null) configure(drone);
			return go;
		});
	}

	// A bomb (enemyBombBehaviour): enemyMode true for a bomb of the waves; false for the mines a bomber carries
	public static Transform Bomb(bool enemyMode = true, string name = "enemyBomb")
	{
		Transform corpse = BombCorpse(name), lockdown = Effect("lockdown");
		return Asset(() => {
			GameObject go = Obj(name);
			// The catcher box is 0.3 × 0.3 × 0.3, sized from the radius of 0.15 and the height of
			// 0.3.
			enemyBombBehaviour bomb = EnemyBase<enemyBombBehaviour>(go, indicatorTypes.bomb, 0.15f, 0.3f);
			bomb.m_enemyMode = enemyMode;
			bomb.m_corpsePrefab = corpse;
			bomb.m_lockdownPrefab = lockdown;
			bomb.m_enemyPoints = 50;
			bomb.m_hitPoints = 4;
			bomb.m_puffParticles = EmitterChild("puffParticles", go.transform).transform;
			// This must come after EnemyBase, which turns gravity off.
			go.rigidbody.useGravity = true;
			bomb.m_audioSpawn = "EnemyBombSpawn";
			// A bomb has no configure hook.
			return go;
		});
	}

	// The bomber (enemyBomberBehaviour): loads two mines into its hands (bone sockets) and throws them
	public static Transform Bomber(string name = "enemyBomber", Action<enemyBomberBehaviour> configure = null)
	{
		// The mine is a full bomb prefab with enemyMode false. It has its own corpse,
		// "enemyBomberMine_corpse".
		Transform corpse = Corpse(name), lockdown = Effect("lockdown"), mine = Bomb(false, "enemyBomberMine");
		return Asset(() => {
			GameObject go = Obj(name);
			// The catcher box is 0.7 × 0.8 × 0.7.
			enemyBomberBehaviour bomber = EnemyBase<enemyBomberBehaviour>(go, indicatorTypes.bomber, 0.35f, 0.8f);
			bomber.m_corpsePrefab = corpse;
			bomber.m_lockdownPrefab = lockdown;
			bomber.m_enemyPoints = 200;
			bomber.m_hitPoints = 24;
			bomber.m_moveSpeed = 0.8f;
			bomber.m_turnAccel = 180f;
			bomber.m_minePrefab = mine;
			// The bones are built before configure runs, so configure can refer to them.
			BomberBones(go.transform);
			bomber.m_audioSpawn = "EnemyBomberSpawn";
			bomber.m_audioMove = "EnemyBomberStep";
			if (configure != null) configure(bomber);
			return go;
		});
	}

	// The bombers' bone sockets ("bomberBip/... R Bomb" and "L Bomb")
	public static void BomberBones(Transform root)
	{
		// The chain runs bomberBip (0.4 above the root) → Pelvis → Spine → Spine1, and both arms
		// hang from Spine1.
		Transform spine1 = Obj("bomberBip Spine1", Obj("bomberBip Spine", Obj("bomberBip Pelvis", Obj("bomberBip", root, 0f, 0.4f, 0f).transform).transform).transform).transform;
		foreach (string side in new string[] { "R", "L" })
		{
			Transform forearm = Obj("bomberBip " + side + " Forearm", Obj("bomberBip " + side + " UpperArm", Obj("bomberBip " + side + " Clavicle", spine1).transform).transform).transform;
			// The sockets sit 0.3 out from each forearm, mirrored: +x on the right arm and −x on
			// the left.
			Obj("bomberBip " + side + " Bomb", forearm, side == "R" ? 0.3f : -0.3f, 0f, 0.1f);
		}
	}

	/* === Items ======================================================== */

	// A volt (VoltBehaviour): rank points for the avatar that collects it. timePickup: the battery, adding time.
	public static Transform Volt(bool timePickup = false)
	{
		return Asset(() => {
			GameObject go = Obj(timePickup ? "battery" : "volt");
			// The tag tells the two items apart: "time" for the battery and "volt" for the volt.
			go.tag = timePickup ? "time" : "volt";
			go.layer = LayerItem;
			Mesh(go);
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = true;
			// Drag 2 slows the fall and any scatter.
			body.drag = 2f;
			SphereCollider col = go.AddComponent<SphereCollider>();
			// The battery's collider (0.2) is larger than the volt's (0.08).
			col.radius = timePickup ? 0.2f : 0.08f;
			TrailRenderer trail = go.AddComponent<TrailRenderer>();
			trail.material = new Material { name = "trail" };
			indicatorBehaviour ind = go.AddComponent<indicatorBehaviour>();
			ind.shadowBone = go.transform;
			ind.shadowSize = 0.2f;
			// Only the battery gets an off-screen indicator.
			ind.indicatorType = timePickup ? indicatorTypes.time : indicatorTypes.none;
			VoltBehaviour volt = go.AddComponent<VoltBehaviour>();
			volt.timePickup = timePickup;
			// A battery is worth 10 and a volt is worth 1.
			volt.value = timePickup ? 10 : 1;
			volt.indicatorScript = ind;
			volt.mesh = MeshChild("volt_mesh", go.transform);
			GameObject glow = Obj("glow", go.transform);
			volt.glow = glow.AddComponent<Light>();
			// The expire texture is set on both kinds.
			volt.m_timeExpireTexture = Texture("battery_expire");
			if (timePickup)
			{
				// the battery's ring projected on the floor (timeProjectorScript), shrinking onto it
				GameObject ring = Obj("timeProjector", go.transform);
				ring.AddComponent<Projector>().material = new Material { name = "timeProjector" };
				ring.AddComponent<timeProjectorScript>();
			}
			return go;
		});
	}

	public static Transform Battery() { return Volt(true); }

	// The firepower option a powerup gives (optionBehaviour with its own weapon emitter)
	public static Transform Option()
	{
		return Asset(() => {
			GameObject go = Obj("option");
			go.tag = "option";
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			// The option has no gravity and a 0.25 collider; it keeps the scene's default layer.
			go.AddComponent<SphereCollider>().radius = 0.25f;
			optionBehaviour opt = go.AddComponent<optionBehaviour>();
			opt.bodyMesh = MeshChild("option_mesh", go.transform).transform;
			GameObject model = Obj("option_model", go.transform);
			model.AddComponent<Animation>();
			opt.optionModel = model.transform;
			opt.muzzleParticles = EmitterChild("muzzleParticles", go.transform).transform;
			GameObject fire = Obj("fireParticles", go.transform);
			ParticleEmitter fe = Emitter(fire);
			fe.localVelocity = new Vector3(0f, 0f, 16f);
			fe.minEnergy = fe.maxEnergy = 0.8f;
			particleCollideScript collide = fire.AddComponent<particleCollideScript>();
			// The option's bullets use the same mask as a weapon's: walls, floor and enemy
			// catchers on layer 16.
			collide.m_hitLayers = (1 << LayerWall) | (1 << LayerFloor) | (1 << LayerCatcherEnemy);
			collide.m_reactions = new HitReact[0];
			fire.AddComponent<bullet_id_behaviour>();
			opt.fireParticles = fire.transform;
			GameObject light = Obj("fireLight", go.transform);
			opt.m_fireLight = light.AddComponent<Animation>();
			opt.weaponSound = go.AddComponent<AudioSource>();
			opt.weaponSound.clip = Clip("optionFire");
			opt.weaponSound.playOnAwake = false;
			return go;
		});
	}

	// The powerup (powerupBehaviour): option, speed or shutdown, switching until collected
	public static Transform Powerup()
	{
		// The option and shutdown assets are built once per Powerup call and shared by all its
		// copies.
		Transform option = Option(), shutdown = Effect("powerupShutdown");
		return Asset(() => {
			GameObject go = Obj("powerup");
			go.tag = "powerup";
			go.AddComponent<Animation>();
			indicatorBehaviour ind = go.AddComponent<indicatorBehaviour>();
			ind.shadowBone = go.transform;
			powerupBehaviour p = go.AddComponent<powerupBehaviour>();
			p.indicatorScript = ind;
			p.powerupParticle = EmitterChild("powerupParticles", go.transform).transform;
			p.powerupIcon = MeshChild("powerupIcon", go.transform).transform;
			p.powerupShell = MeshChild("powerupShell", go.transform).transform;
			Renderer meter = MeshChild("powerupMeter", go.transform);
			meter.gameObject.AddComponent<Animation>();
			p.powerupMeter = meter.transform;
			p.powerupGlow = new Transform[] { MeshChild("powerupGlow", go.transform).transform };
			// These three arrays each hold three entries, one per powerup kind, and the entries
			// match up by index.
			p.powerupColours = new Color[] { Color.red, Color.green, Color.blue };
			p.powerupIndicatorColours = new Color[] { Color.red, Color.green, Color.blue };
			p.powerupGlowColours = new Color[] { Color.red, Color.green, Color.blue };
			p.powerupOptions = option;
			p.powerupShutdown = shutdown;
			return go;
		});
	}

	/* === Shared emitters in a stage =================================== */

	// The emitters that scripts find by name: damage sparks and deaths (damageParticlesBehaviour), shadows, the
	// enemies' bullets (colliding with walls, floor and player catchers), their acceleration and muzzle flashes, and
	// the others the scripts ask for. Built into the current scene.
	public static void SharedEmitters()
	{
		// These are built straight into the scene, not as assets. Scripts find them by these exact
		// names, so a rename breaks the lookup.
		GameObject damage = Obj("damageParticles");
		Emitter(damage);
		damageParticlesBehaviour dp = damage.AddComponent<damageParticlesBehaviour>();
		dp.shockwaveParticles = EmitterChild("shockwaveParticles", damage.transform).transform;
		// A separate effect asset that the damage script instantiates.
		dp.muzzleFlashPrefab = Effect("enemyMuzzleFlash");

		Emitter(Obj("shadowParticles"));
		// enemy bullets hit walls, the floor and the players' bullet catchers (Unity's WorldParticleCollider)
		foreach (string name in new string[] { "enemyBulletParticles", "enemyBulletAccelParticles", "redBulletParticles" })
		{
			GameObject bullets = Obj(name);
			Emitter(bullets);
			WorldParticleCollider wpc = bullets.AddComponent<WorldParticleCollider>();
			// The mask holds layers 9, 11 and 18 (512 + 2048 + 262144 = 264704): walls, floor and
			// the players' catchers.
			wpc.collidesWith = (1 << LayerWall) | (1 << LayerFloor) | (1 << LayerCatcherPlayer);
			// Each hit sends a collision message to the object that was hit.
			wpc.sendCollisionMessage = true;
		}
		Emitter(Obj("enemyBulletMuzzleFlash"));
		Emitter(Obj("laserParticles"));
		Emitter(Obj("targetParticles"));
		GameObject scorch = Obj("scorchParticles");
		// Found by tag.
		scorch.tag = "scorchparticles";
		Emitter(scorch);
	}
}
