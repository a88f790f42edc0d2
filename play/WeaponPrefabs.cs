// The weapons of each fire type (gun_behaviour.m_fireType), made as their prefabs hold them on top of Prefabs.Weapon:
// the fields gun_behaviour reads for that type and the projectile or controller it fires (grenadeBehaviour,
// cannonballBehaviour, rocketBehaviour, laserBehaviour, microMissileControllerScript). Explosions and projectiles
// damage through the gun's fireParticles (bullet_id_behaviour: the shooter's kill credit). Placeholder art.
using System;
using UnityEngine;

public static class WeaponPrefabs
{
	const int HitLayers = (1 << Prefabs.LayerWall) | (1 << Prefabs.LayerFloor) | (1 << Prefabs.LayerCatcherEnemy);

	// A rank upgrade: one value per rank level (0-3)
	public static upgradeType Upgrade(upgradeTypes type, params float[] values)
	{
		return new upgradeType { upgrade = type, upgradeValue = values };
	}

	// Scattershot: particleScattershotScript on the fire emitter (line hits a short way out, spread by rndVelocity.x)
	public static Transform Scattershot()
	{
		return Prefabs.Weapon("weapon_scattershot", fireType.scattershot, false, g => {
			UnityEngine.Object.DestroyImmediate(g.fireParticles.GetComponent<particleCollideScript>());
			particleScattershotScript s = g.fireParticles.gameObject.AddComponent<particleScattershotScript>();
			s.m_hitLayers = HitLayers;
			s.m_reactions = new HitReact[0];
			g.fireParticles.particleEmitter.rndVelocity = new Vector3(6f, 0f, 0f);
			g.fireCount = 8;
			g.fireRate = 0.4f;
			g.muzzleType = 2;
		});
	}

	// Spreadshot: fireCount particles fanned out per shot
	public static Transform Spreadshot(Action<gun_behaviour> configure = null)
	{
		return Prefabs.Weapon("weapon_spreadshot", fireType.spreadshot, false, g => {
			g.fireCount = 5;
			g.fireRate = 0.25f;
			g.muzzleType = 3;
			if (configure != null) configure(g);
		});
	}

	// Carbine: bursts of three shots, a pause between bursts
	public static Transform Carbine()
	{
		return Prefabs.Weapon("weapon_carbine", fireType.carbine, false, g => {
			g.fireRate = 0.08f;
			g.m_firePause = 0.3f;
			g.m_forceFireTime = 0.2f;
			g.muzzleType = 2;
		});
	}

	// Homing bullets: a stream whose particles seek the nearest enemy (bullet_seek) once their energy runs low
	public static Transform Homing()
	{
		return Prefabs.Weapon("weapon_homing", fireType.emitter, false, g => {
			ParticleEmitter e = g.fireParticles.particleEmitter;
			e.localVelocity = new Vector3(0f, 0f, 8f);
			e.minEnergy = e.maxEnergy = 0.7f;
			g.fireParticles.gameObject.AddComponent<bullet_seek>().bulletSpeed = 15f;
		});
	}

	// A grenade launcher (usePhysics: a thrown grenade; else a mine laid on the floor that bursts, a little above it, when
	// an enemy walks up). usesFuel: a secondary weapon, the payload from the fuel left; else setFireForce/setTrailWidth.
	public static Transform Grenade(bool usePhysics = true, bool usesFuel = false)
	{
		Transform grenade = GrenadeProjectile(usePhysics);
		return Prefabs.Weapon(usePhysics ? "weapon_grenade" : "weapon_mine", fireType.grenade, usesFuel, g => {
			g.projectileSpawn = grenade;
			g.projectileSmokeParticles = Prefabs.EmitterChild("projectileSmoke", g.transform).transform;
			g.fireCount = 40;
			g.fireRate = 0.8f;
			g.fireForce = 250f;
			g.fuelRate = 0.1f;
			g.muzzleType = 2;
		});
	}

	static Transform GrenadeProjectile(bool usePhysics)
	{
		return Host.Prefab(() => {
			GameObject go = Prefabs.Obj(usePhysics ? "grenade" : "mine");
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = usePhysics;
			body.isKinematic = !usePhysics;
			go.AddComponent<SphereCollider>().radius = 0.08f;
			grenadeBehaviour gb = go.AddComponent<grenadeBehaviour>();
			Renderer mesh = Prefabs.MeshChild("grenade_mesh", go.transform);
			mesh.gameObject.AddComponent<Animation>();
			gb.bodyMesh = mesh.transform;
			gb.trail = go.AddComponent<TrailRenderer>();
			gb.usePhysics = usePhysics;
			gb.payLoad = 40;
			gb.burstRadius = 1.5f;
			gb.armDelay = usePhysics ? 0.2f : 0.5f;
			gb.armedFuse = 0.3f;
			gb.flatExplosion = !usePhysics;
			gb.explosionHeight = usePhysics ? 0f : 0.25f;
			return go;
		}).transform;
	}

	// The heavy projectile (cannonballBehaviour) of a spawn weapon; it takes the shooter from setPlayer, sent only to a
	// fuel weapon's projectile
	public static Transform Cannon()
	{
		Transform ball = Host.Prefab(() => {
			GameObject go = Prefabs.Obj("cannonball");
			Prefabs.MeshChild("cannonball_mesh", go.transform);
			go.AddComponent<cannonballBehaviour>().m_speed = 12f;
			return go;
		}).transform;
		return Prefabs.Weapon("weapon_cannon", fireType.spawn, true, g => {
			g.projectileSpawn = ball;
			g.fireCount = 20;
			g.fireRate = 0.5f;
			g.fuelRate = 0.2f;
		});
	}

	// The rocket launcher: a spawn weapon firing rocketBehaviour (trigger collider; bursts on an enemy's bullet
	// catcher, damage by distance); the explosion's sound from the fire emitter's soundBankScript
	public static Transform Rocket()
	{
		Transform rocket = Host.Prefab(() => {
			GameObject go = Prefabs.Obj("rocket");
			Rigidbody body = go.AddComponent<Rigidbody>();
			body.useGravity = false;
			SphereCollider col = go.AddComponent<SphereCollider>();
			col.isTrigger = true;
			col.radius = 0.1f;
			Prefabs.MeshChild("rocket_mesh", go.transform);
			rocketBehaviour r = go.AddComponent<rocketBehaviour>();
			GameObject trail = Prefabs.Obj("rocketTrail", go.transform);
			trail.AddComponent<TrailRenderer>();
			r.m_trail = trail.transform;
			r.m_speedStart = 4f;
			r.m_speedEnd = 12f;
			r.m_burstRadius = 1.5f;
			r.deadzone = 0.3f;
			r.m_impactSound = Prefabs.Clip("rocket_impact");
			return go;
		}).transform;
		return Prefabs.Weapon("weapon_rocket", fireType.spawn, true, g => {
			g.projectileSpawn = rocket;
			g.projectileSmokeParticles = Prefabs.EmitterChild("projectileSmoke", g.transform).transform;
			g.fireParticles.gameObject.AddComponent<soundBankScript>();
			g.fireCount = 20;
			g.fireRate = 0.6f;
			g.fuelRate = 0.2f;
		});
	}

	// The laser, a primary: gun_behaviour instantiates the laserBehaviour prefab at Start; its width and damage rate come
	// only from the rank upgrades (laserWidthMin/Max, laserDamageMin/Max: hits per second), which the avatar's setup
	// sets only on its primary
	public static Transform Laser()
	{
		Transform laser = Host.Prefab(() => {
			GameObject go = Prefabs.Obj("laser");
			laserBehaviour l = go.AddComponent<laserBehaviour>();
			l.player = true;
			l.laserBeam = Prefabs.Obj("laserBeam", go.transform).transform;
			l.laserBeamTip = Prefabs.Obj("laserBeamTip", l.laserBeam).transform;
			l.laserBeamTexture = Prefabs.MeshChild("laserBeamTexture", l.laserBeam);
			l.laserBeam2 = Prefabs.Obj("laserBeam2", go.transform).transform;
			l.laserBeamTip2 = Prefabs.Obj("laserBeamTip2", l.laserBeam2).transform;
			l.laserBeamTexture2 = Prefabs.MeshChild("laserBeamTexture2", l.laserBeam2);
			GameObject sparks = Prefabs.Obj("laserSparks", go.transform);
			Prefabs.Emitter(sparks);
			sparks.AddComponent<AudioSource>().clip = Prefabs.Clip("laser_sparks");
			l.laserSparks = sparks.transform;
			GameObject sound = Prefabs.Obj("laserSound", go.transform);
			sound.AddComponent<AudioSource>().clip = Prefabs.Clip("laser_loop");
			l.laserSound = sound.transform;
			GameObject light = Prefabs.Obj("laserLight", go.transform);
			light.AddComponent<Light>();
			l.m_laserLight = light.transform;
			l.laserWidth = 0.3f;
			go.AddComponent<bullet_id_behaviour>();
			return go;
		}).transform;
		return Prefabs.Weapon("weapon_laser", fireType.laser, false, g => {
			g.projectileSpawn = laser;
			g.muzzleType = 1;
			g.rankUpgrades = new upgradeType[] {
				Upgrade(upgradeTypes.laserWidthMin, 0.05f, 0.07f, 0.09f, 0.11f),
				Upgrade(upgradeTypes.laserWidthMax, 0.1f, 0.14f, 0.18f, 0.22f),
				Upgrade(upgradeTypes.laserDamageMin, 20f, 25f, 30f, 35f),
				Upgrade(upgradeTypes.laserDamageMax, 40f, 50f, 60f, 70f) };
		});
	}

	// Micro-missiles: the controller (microMissileControllerScript, its pool of microMissileScript) rides the fire
	// emitter; each shot launches one missile that seeks an enemy and bursts on the enemies' layer (12) with the fire
	// emitter as its explosion (kill credit)
	public static Transform MicroMissiles()
	{
		Transform missile = Host.Prefab(() => {
			GameObject go = Prefabs.Obj("microMissile");
			Prefabs.MeshChild("microMissile_mesh", go.transform);
			go.AddComponent<AudioSource>().clip = Prefabs.Clip("missile_fly");
			microMissileScript m = go.AddComponent<microMissileScript>();
			m.m_hitLayers = HitLayers | (1 << Prefabs.LayerEnemy);
			m.m_speed = 5f;
			m.m_turnSpeed = 10f;
			return go;
		}).transform;
		Transform flash = Prefabs.Effect("missileFlash");
		return Prefabs.Weapon("weapon_micromissile", fireType.microMissile, true, g => {
			GameObject ctl = Prefabs.Obj("microMissiles", g.fireParticles);
			microMissileControllerScript c = ctl.AddComponent<microMissileControllerScript>();
			c.m_missilePrefab = missile;
			c.m_missileCount = 12;
			c.m_explosionParticles = g.fireParticles.particleEmitter;
			c.m_fireParticles = Prefabs.EmitterChild("missileFire", ctl.transform);
			c.m_trailParticles = Prefabs.EmitterChild("missileTrail", ctl.transform);
			c.m_trailShadowParticles = Prefabs.EmitterChild("missileTrailShadow", ctl.transform);
			c.m_missileFlash = flash;
			c.m_impactSound = Prefabs.Clip("missile_impact");
			ctl.AddComponent<soundBankScript>();
			g.projectileSpawn = ctl.transform;
			g.fireCount = 1;
			g.fireRate = 0.15f;
			g.fuelRate = 0.1f;
		});
	}
}
