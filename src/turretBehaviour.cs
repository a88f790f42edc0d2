/*
 * Runs a spinning turret enemy as a state machine held in characterState: 1 while spawning, 0
 * while spinning up and firing, 4 while stunned, 2 right after death and 3 while fading out. Awake
 * caches scene objects and builds a pool of four lasers. OnEnable and setSpawnType both go through
 * spawnSetup to choose the entry state, and Update advances the current state each frame. Hits
 * arrive through ParticleCollision and cannonballHit, which share the stun damage doubling and
 * lead either to the Damage flash or to the Die coroutine. OnDisable restores hit points, spawn
 * type, material values and timers so a pooled turret can be enabled again from a fresh start.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class turretBehaviour : MonoBehaviour
{
	/// <summary>
	/// Read as 0 active, 1 spawning, 2 dying, 3 fading and 4 stunned; knockBack and stun only
	/// change it from some of these states.
	/// </summary>
	private int characterState;

	private bool invulnerable;

	private GameObject[] playerTargets;

	private Transform weaponParticles;

	private Transform weaponFlashParticles;

	private Transform damageParticles;

	public Transform bodyMesh;

	public Transform bulletSpawnPoint;

	public Transform shadowBone;

	public bulletCatcherBehaviour bulletCatcher;

	public indicatorBehaviour indicatorScript;

	public Transform lockdownPrefab;

	private Transform lockdown;

	public int hitPoints = 40;

	/// <summary>
	/// Kept as a float so hitPoints / maxHitPoints gives the 0..1 fraction used by the Damage
	/// colour blends; OnDisable also restores hitPoints from it.
	/// </summary>
	private float maxHitPoints;

	public int enemyPoints = 100;

	public float turretSpeedTarget = 1f;

	public float fireTurnRate = 10f;

	/// <summary>
	/// Heading of the next shot in degrees; Update wraps it back into 0..360 after each shot.
	/// </summary>
	private float fireAngle;

	public float fireRate = 0.2f;

	public float fireRateSkip;

	/// <summary>
	/// Countdown to the next bullet; shot delays are added to it rather than assigned, so leftover
	/// time carries into the next interval.
	/// </summary>
	private float fireRateValue;

	public int fireSkipFrequency = 4;

	private int fireSkipCount;

	public float fireSkipPause = 0.25f;

	public int fireEffect;

	public float bulletSpeed = 3f;

	private bool laserMode;

	public Transform laserPrefab;

	/// <summary>
	/// One laser per spoke; spoke i is placed and turned i * 90 degrees around the spawn point.
	/// </summary>
	private Transform[] laserPool;

	public float laserFireTime = 4f;

	public float laserFireRecover = 1f;

	private bool laserFiring;

	private float laserTimer;

	public int bulletSkipStep = 4;

	private int bulletSkipCount;

	public float bulletSkipTurn = 30f;

	public int bulletSoundStep = 3;

	private int bulletSoundCount;

	public int dropCount = 1;

	/// <summary>
	/// Held as a plain object, so Die reaches spawnItem through reflection.
	/// </summary>
	private object itemManager;

	public int spawnType = 1;

	private int defaultSpawnType;

	private float deathFade;

	public Material damageFlashMat;

	private Material originalMat;

	private bool damageFlash;

	private Vector3 knockbackVelocity;

	private float knockbackForce;

	private float stunTime;

	private Color tintNormal;

	private Color tintStun = new Color(0f, 0f, 0.5f, 1f);

	public string m_audioDeath;

	public turretBehaviour()
	{
	}

	public virtual void Awake()
	{
		playerTargets = GameObject.FindGameObjectsWithTag("player");
		weaponParticles = GameObject.Find("enemyBulletParticles").transform;
		weaponFlashParticles = GameObject.Find("enemyBulletMuzzleFlash").transform;
		damageParticles = GameObject.Find("damageParticles").transform;
		itemManager = GameObject.Find("itemManager").GetComponent("itemSpawnBehaviour");
		// Kept so Damage can swap back after the one-frame flash material, and so the shader
		// values can be written and reset on it.
		originalMat = bodyMesh.renderer.material;
		tintNormal = bodyMesh.renderer.material.color;
		maxHitPoints = (float)hitPoints;
		defaultSpawnType = spawnType;
		// Starting at speed zero makes Update ramp the spin up before any shot is fired.
		animation["spin"].speed = 0;
		if (laserPrefab != null)
		{
			laserMode = true;
			laserPool = new Transform[4];
			for (int i = 0; i < 4; i++)
			{
				laserPool[i] = (Transform)UnityEngine.Object.Instantiate(laserPrefab);
				// Lasers stay inactive until Update enters a firing phase.
				laserPool[i].gameObject.SetActive(false);
			}
		}
		if (bulletCatcher != null)
		{
			bulletCatcher.registerEnemyScript(this);
		}
	}

	public virtual void OnEnable()
	{
		playerTargets = GameObject.FindGameObjectsWithTag("player");
		// Each enable starts the firing spiral at a random heading between 0 and 360 degrees.
		fireAngle = UnityEngine.Random.Range(0f, 360f);
		indicatorScript.setColor(new Color(0.1f, 0.5f, 1f, 1f));
		indicatorScript.SetValue(enemyPoints);
		spawnSetup();
	}

	private void spawnSetup()
	{
		fireSkipCount = 0;
		// Non-instant spawns enter state 1 with a trigger collider and the bullet catcher off, and
		// Update releases them when the spawn animation ends; drop spawns also get a random yaw.
		if (spawnType != (int)spawnMethodType.instant)
		{
			characterState = 1;
			indicatorScript.setFadeState((int)FadeState.SPAWNING);
			collider.isTrigger = true;
			bulletCatcher.enable(false);
			if (spawnType == (int)spawnMethodType.drop)
			{
				int spawnAngle = UnityEngine.Random.Range(0, 360);
				Vector3 eulerAngles = transform.eulerAngles;
				eulerAngles.y = (float)spawnAngle;
				transform.eulerAngles = eulerAngles;
				animation.Play("spawn_drop");
			}
		}
		else
		{
			characterState = 0;
			indicatorScript.setFadeState((int)FadeState.DEFAULT);
			collider.isTrigger = false;
			bulletCatcher.enable(true);
			// Samples the last frame of spawn_drop so the turret is posed as landed without
			// playing it, then starts spin at full speed, which lets Update fire at once.
			animation["spawn_drop"].time = animation["spawn_drop"].length;
			animation["spawn_drop"].enabled = true;
			animation.Sample();
			animation["spawn_drop"].enabled = false;
			animation["spin"].speed = turretSpeedTarget;
			animation.Play("spin");
		}
	}

	public virtual void OnDisable()
	{
		animation.Stop();
		animation["spin"].speed = 0;
		hitPoints = (int)maxHitPoints;
		spawnType = defaultSpawnType;
		bulletSkipCount = 0;
		if (bodyMesh)
		{
			originalMat.color = tintNormal;
			originalMat.SetFloat("_Cutoff", 0f);
			originalMat.SetColor("_Indicator", new Color(0.1f, 0.5f, 1f, 1f));
		}
		deathFade = 0f;
		stunTime = 0f;
		if (lockdown != null)
		{
			// The lockdown ring is created per stun, so it is destroyed here rather than kept.
			UnityEngine.Object.Destroy(lockdown.gameObject);
		}
		laserFiring = false;
		laserTimer = 0f;
	}

	public virtual void Update()
	{
		if (characterState != 1)
		{
			if (characterState != 0)
			{
				if (characterState == 2)
				{
					originalMat.SetColor("_Indicator", Color.clear);
				}
				else if (characterState == 3)
				{
					deathFade += Time.deltaTime;
					// Cutoff rises from 0 to 1 over 1.5 s, e.g. 0.75 s in gives 0.5; if the body
					// is off screen the fade is skipped and the object is deactivated at once,
					// which runs OnDisable.
					if (deathFade < 1.5f && bodyMesh.renderer.isVisible)
					{
						originalMat.SetFloat("_Cutoff", Mathf.Lerp(0f, 1f, deathFade / 1.5f));
					}
					else
					{
						gameObject.SetActive(false);
					}
				}
				else if (characterState == 4)
				{
					animation.CrossFade("lockdown", 0.15f);
					stunTime -= Time.deltaTime;
					// stunTime is the blend factor and Lerp clamps it to 1, so the full stun tint
					// holds until the last second.
					originalMat.color = Color.Lerp(tintNormal, tintStun, stunTime);
					if (lockdown)
					{
						lockdown.position = transform.position;
						// For a 5 s stun the mask offset moves from 0 to 1; with 2.5 s left it is
						// 0.5.
						lockdown.renderer.material.SetTextureOffset("_MaskTex", new Vector2(1f - stunTime / 5f, 0f));
						// Turns the ring 20 degrees per second.
						float lockdownAngle = lockdown.eulerAngles.y - Time.deltaTime * 20f;
						Vector3 lockdownAngles = lockdown.eulerAngles;
						lockdownAngles.y = lockdownAngle;
						lockdown.eulerAngles = lockdownAngles;
						if (stunTime < 1f && !lockdown.animation.IsPlaying("lockdownFadeOut"))
						{
							lockdown.animation.Play("lockdownFadeOut");
						}
					}
					if (stunTime <= 0f)
					{
						stunTime = 0f;
						// Spin speed is reset to 0, so the turret must ramp up again before firing
						// resumes.
						characterState = 0;
						animation.CrossFade("spin");
						animation["spin"].speed = 0f;
					}
				}
			}
			else
			{
				int spokeIndex = 0;
				if (laserMode)
				{
					laserTimer -= Time.deltaTime;
					// On expiry the cycle toggles between firing for laserFireTime and recovering
					// for laserFireRecover; laserTimer starts at 0, so the first active frame
					// starts firing.
					if (laserTimer <= 0f)
					{
						if (laserFiring)
						{
							laserFiring = false;
							laserTimer = laserFireRecover;
							audio.Stop();
							Transform[] lasers = laserPool;
							int i = 0;
							for (int laserCount = lasers.Length; i < laserCount; i++)
							{
								if (lasers[i].gameObject.activeInHierarchy)
								{
									((laserBehaviour)lasers[i].GetComponent(typeof(laserBehaviour))).downpowerLaser();
								}
								StartCoroutine_Auto(RetriggerLaserSound(1f));
							}
						}
						else
						{
							laserFiring = true;
							laserTimer = laserFireTime;
						}
					}
					// Laser 0 is still inactive only on the frame a firing phase begins, before
					// the loop below turns it on, so the sound starts once per phase.
					if (laserFiring && !laserPool[0].gameObject.activeInHierarchy)
					{
						audio.Play();
					}
					audio.pitch = Time.timeScale;
					for (spokeIndex = 0; spokeIndex < 4; spokeIndex++)
					{
						// Spoke i sits 0.1 units from the spawn point: i=0 gives (0, -0.1), i=1
						// gives (0.1, 0), i=3 gives (-0.1, 0) in local space.
						laserPool[spokeIndex].position = bulletSpawnPoint.TransformPoint(new Vector3(Mathf.Sin((float)spokeIndex * ((float)Math.PI / 2f)) * 0.1f, (0f - Mathf.Cos((float)spokeIndex * ((float)Math.PI / 2f))) * 0.1f, 0f));
						float laserAngle = bulletSpawnPoint.eulerAngles.y + (float)spokeIndex * 90f;
						Vector3 laserAngles = laserPool[spokeIndex].eulerAngles;
						laserAngles.y = laserAngle;
						laserPool[spokeIndex].eulerAngles = laserAngles;
						if (laserFiring && !laserPool[spokeIndex].gameObject.activeInHierarchy)
						{
							laserPool[spokeIndex].gameObject.SetActive(true);
						}
					}
				}
				// Equality holds because the ramp below clamps the speed to exactly
				// turretSpeedTarget.
				if (animation["spin"].speed == turretSpeedTarget)
				{
					fireRateValue -= Time.deltaTime;
					if (!laserMode)
					{
						if (fireRateValue <= 0f)
						{
							bool playShotSound = false;
							// At most one shot is fired per frame, even when the countdown has
							// fallen further behind.
							fireRateValue += fireRate;
							fireAngle += fireTurnRate;
							bulletSkipCount++;
							// With bulletSkipStep 4 the counter runs 1, 2, 3, 4: the third shot
							// adds fireRateSkip (and fireSkipPause every fireSkipFrequency times),
							// the fourth resets, adds bulletSkipTurn and plays the sound. With the
							// defaults the angle advances 10, 10, 10, then 40.
							if (bulletSkipCount == bulletSkipStep - 1)
							{
								fireRateValue += fireRateSkip;
								fireSkipCount++;
								if (fireSkipCount >= fireSkipFrequency)
								{
									fireSkipCount = 0;
									fireRateValue += fireSkipPause;
								}
							}
							if (bulletSkipCount >= bulletSkipStep)
							{
								bulletSkipCount = 0;
								fireAngle += bulletSkipTurn;
								playShotSound = true;
							}
							if (fireAngle > 360f)
							{
								fireAngle -= 360f;
							}
							else if (fireAngle < 0f)
							{
								fireAngle += 360f;
							}
							Vector3 direction = default(Vector3);
							Vector3 position = default(Vector3);
							if (fireEffect == 0)
							{
								// Sin on x and cos on z put 0 degrees along +z; the bullet leaves
								// 0.3 units ahead with a lifetime of 6.
								direction.x = Mathf.Sin(fireAngle * ((float)Math.PI / 180f));
								direction.z = Mathf.Cos(fireAngle * ((float)Math.PI / 180f));
								weaponParticles.particleEmitter.Emit(bulletSpawnPoint.position + direction * 0.3f, direction * bulletSpeed, 0.12f, 6f, Color.white);
								weaponFlashParticles.particleEmitter.Emit(bulletSpawnPoint.position + direction * 0.3f, direction * -0.1f, 0.2f, 0.25f, Color.white);
								position = bulletSpawnPoint.position + direction * 0.5f;
							}
							else if (fireEffect > 0)
							{
								// fireEffect N fires N evenly spaced bullets, e.g. 3 gives spokes
								// 120 degrees apart.
								float spokeAngle = 360f / (float)fireEffect;
								spokeIndex = 0;
								while (spokeIndex < fireEffect)
								{
									direction.x = Mathf.Sin((fireAngle + spokeAngle * (float)spokeIndex) * ((float)Math.PI / 180f));
									direction.z = Mathf.Cos((fireAngle + spokeAngle * (float)spokeIndex) * ((float)Math.PI / 180f));
									weaponParticles.particleEmitter.Emit(bulletSpawnPoint.position + direction * 0.3f, direction * bulletSpeed, 0.12f, 6f, Color.white);
									weaponFlashParticles.particleEmitter.Emit(bulletSpawnPoint.position + direction * 0.3f, direction * -0.1f, 0.2f, UnityEngine.Random.Range(0.2f, 0.3f), Color.white);
									spokeIndex++;
								}
								position = bulletSpawnPoint.position;
							}
							if (playShotSound)
							{
								AudioController.Play("EnemyShotTurret", position, null);
							}
						}
					}
				}
				else
				{
					// Speed rises by 2 * target per second, so it reaches target 0.5 s after
					// starting from 0.
					animation["spin"].speed = animation["spin"].speed + Time.deltaTime * 2f * turretSpeedTarget;
					if (animation["spin"].speed > turretSpeedTarget)
					{
						animation["spin"].speed = turretSpeedTarget;
					}
				}
			}
		}
		else if (!animation.IsPlaying("spawn_drop"))
		{
			// A turret stunned during its spawn goes straight into the stun state.
			if (stunTime == 0f)
			{
				characterState = 0;
			}
			else
			{
				characterState = 4;
			}
			collider.isTrigger = false;
			bulletCatcher.enable(true);
			animation.Play("spin");
		}
		else if (animation.IsPlaying("spawn_drop") && animation["spawn_drop"].time > 0.35f)
		{
			// After 0.35 s of the drop, collisions and bullet catching turn on before the
			// animation ends.
			collider.isTrigger = false;
			bulletCatcher.enable(true);
		}
		if (!collider.isTrigger && !(knockbackForce <= 0f))
		{
			// Knockback force decays at 1 per second, but only while the collider is solid.
			knockbackForce -= Time.deltaTime;
			if (knockbackForce < 0f)
			{
				knockbackForce = 0f;
			}
		}
	}

	public virtual IEnumerator RetriggerLaserSound(float _delay)
	{
		yield return new WaitForSeconds(_delay);
		// The loop restarts only if the turret is still active, so a stun or death during the
		// delay keeps it silent.
		if (characterState == 0)
		{
			audio.Play();
		}
	}

	public virtual void setSpawnType(int value)
	{
		spawnType = value;
		// Changing the spawn type reruns spawnSetup at once, including its state and collider
		// changes.
		spawnSetup();
	}

	public virtual void knockBack(Vector3 movement)
	{
		if (characterState == 0)
		{
			knockbackVelocity = movement * 0.5f;
			knockbackForce = 1f;
		}
	}

	public virtual void stun(float stunLength)
	{
		if (characterState == 0)
		{
			// An active turret is stunned; a spawning one keeps state 1 and only gets the blue
			// tint, and Update later moves it to 4.
			characterState = 4;
		}
		else if (characterState == 1)
		{
			originalMat.color = new Color(0.25f, 0.25f, 1f, 1f);
		}
		if (characterState == 4 || characterState == 1)
		{
			if (lockdown == null)
			{
				lockdown = (Transform)UnityEngine.Object.Instantiate(lockdownPrefab);
			}
			else if (!(stunTime >= 1f))
			{
				// With under 1 s left the fade-out may already be playing, so the fade-in is
				// replayed.
				lockdown.animation.CrossFade("lockdownFadeIn", 0.1f);
			}
			lockdown.position = transform.position;
		}
		if (laserMode)
		{
			audio.Stop();
			for (int i = 0; i < 4; i++)
			{
				if (laserPool[i].gameObject.activeInHierarchy)
				{
					StartCoroutine_Auto(((laserBehaviour)laserPool[i].GetComponent(typeof(laserBehaviour))).endLaser());
				}
			}
			laserFiring = false;
			// Zeroing the timer makes the laser cycle start a new firing phase when the stun ends.
			laserTimer = 0f;
		}
		// A stun only lengthens the remaining time: stun(3) with 4 s left keeps 4.
		if (!(stunLength <= stunTime))
		{
			stunTime = stunLength;
		}
	}

	public virtual void ParticleCollision(GameObject other)
	{
		// The hit point guard stops a second Die once the turret reaches zero.
		if (hitPoints > 0)
		{
			hitPoints -= StunDamage(1);
			if (hitPoints <= 0)
			{
				other.SendMessage("notifyKill", this, SendMessageOptions.DontRequireReceiver);
				StartCoroutine_Auto(Die());
			}
			else
			{
				StartCoroutine_Auto(Damage());
			}
		}
	}

	public virtual int StunDamage(int _damage)
	{
		// Damage doubles while any stun time remains.
		return (!(stunTime <= 0f)) ? (_damage * 2) : _damage;
	}

	public virtual int GetStunHitPoints()
	{
		// Half the hit points, rounded up, while stunned (7 gives 4), matching the doubled damage.
		return (stunTime != 0f) ? Mathf.CeilToInt((float)hitPoints * 0.5f) : hitPoints;
	}

	public virtual int GetPoints()
	{
		return enemyPoints;
	}

	public virtual IEnumerator Damage()
	{
		damageParticles.SendMessage("Damage", shadowBone.position);
		// Blends from red at 0 hp to blue at full, e.g. 20 of 40 gives the midpoint.
		originalMat.SetColor("_Indicator", Color.Lerp(new Color(1f, 0.1f, 0.1f, 1f), new Color(0.1f, 0.5f, 1f, 1f), (float)hitPoints / maxHitPoints));
		indicatorScript.setColor(Color.Lerp(new Color(1f, 0.1f, 0.1f, 1f), new Color(0.1f, 0.5f, 1f, 1f), (float)hitPoints / maxHitPoints));
		// The flash lasts one fixed step, and the flag stops overlapping flashes from restoring
		// the wrong material.
		if (!damageFlash)
		{
			bodyMesh.renderer.material = damageFlashMat;
			damageFlash = true;
			yield return new WaitForFixedUpdate();
			bodyMesh.renderer.material = originalMat;
			damageFlash = false;
		}
	}

	public virtual IEnumerator Die()
	{
		// Only Die is blocked; hit points have already been reduced by the caller.
		if (invulnerable)
		{
			yield break;
		}
		// Leaving state 0 at once stops firing, knockback and new stuns.
		characterState = 2;
		bulletCatcher.enable(false);
		collider.isTrigger = true;
		if (GameObject.FindWithTag("spawnmanager"))
		{
			GameObject.FindWithTag("spawnmanager").BroadcastMessage("smEnemyDeath", 1);
		}
		if (laserMode)
		{
			audio.Stop();
			for (int i = 0; i < 4; i++)
			{
				if (laserPool[i].gameObject.activeInHierarchy)
				{
					StartCoroutine_Auto(((laserBehaviour)laserPool[i].GetComponent(typeof(laserBehaviour))).endLaser());
				}
			}
		}
		animation.Stop();
		animation.Play("death");
		if (lockdown != null)
		{
			lockdown.animation.Play("lockdownFadeOut");
		}
		AudioController.Play(m_audioDeath, shadowBone.position, null);
		damageParticles.SendMessage("Death", shadowBone.position);
		originalMat.SetColor("_Indicator", Color.clear);
		indicatorScript.setFadeState((int)FadeState.DEAD);
		int layerMask = 2560;
		RaycastHit hit = default(RaycastHit);
		// Casts down 5 units from 0.1 above the turret against the given layer mask, and the
		// result becomes spawnItem's bool argument.
		if (Physics.Raycast(transform.position + new Vector3(0f, 0.1f, 0f), -Vector3.up, out hit, 5f, layerMask))
		{
			// Looks up spawnItem(Vector3, int, bool) by reflection on the cached component.
			itemManager.GetType().GetMethod("spawnItem", new System.Type[3] { typeof(Vector3), typeof(int), typeof(bool) }).Invoke(itemManager, new object[3] { transform.position, dropCount, true });
		}
		else
		{
			itemManager.GetType().GetMethod("spawnItem", new System.Type[3] { typeof(Vector3), typeof(int), typeof(bool) }).Invoke(itemManager, new object[3] { transform.position, dropCount, false });
		}
		yield return new WaitForSeconds(1f);
		// Moves to the fade only if nothing changed the state during the second, for example a
		// re-enable through spawnSetup.
		if (characterState == 2)
		{
			indicatorScript.setFadeState((int)FadeState.SPAWNOUT);
			characterState = 3;
		}
	}

	public virtual void cannonballHit(cannonballBehaviour _cannonballScript)
	{
		if (hitPoints > 0)
		{
			// Damage is computed from the stun-adjusted hit points and then doubled while stunned.
			hitPoints -= StunDamage(_cannonballScript.evaulateDamage(GetStunHitPoints(), enemyPoints, transform.position));
			if (hitPoints <= 0)
			{
				_cannonballScript.SendMessage("notifyKill", this, SendMessageOptions.DontRequireReceiver);
				StartCoroutine_Auto(Die());
			}
			else
			{
				StartCoroutine_Auto(Damage());
			}
		}
	}

	public virtual void setInvulnerable(bool value)
	{
		invulnerable = value;
	}
}
