/*
 * Runs a drone enemy through spawning, chasing and firing, stun and death, on top of the states
 * kept by enemyMoveBehaviour. spawnSetup starts a spawn animation. UpdateSpawn waits for it, then
 * turns collision on and moves to DEFAULT or STUN. Each frame UpdateDefault picks the closest
 * visible, targetable player, steers toward it, sets the rigidbody velocity and runs a burst-fire
 * cycle built from countdown fields. While a burst is in progress the drone neither moves nor
 * turns. DieSpawn drops items and leaves a corpse, choosing the version by whether ground lies
 * below.
 */
using System;
using UnityEngine;

[Serializable]
public class enemyDroneBehaviour : enemyMoveBehaviour
{
	[Serializable]
	public enum droneMovementType
	{
		normal,
		avoid
	}

	public float m_moveAccel;
	/// <summary>
	/// Forward speed factor, eased with Lerp and multiplied by m_moveSpeed; negative values make
	/// the drone back away.
	/// </summary>
	private float m_wantedSpeed;
	/// <summary>
	/// Sideways factor, ramped toward the strafe target at 2 units per second; only avoid-type
	/// drones get a nonzero target.
	/// </summary>
	private float m_strafe;
	public droneMovementType m_movementType;
	public Transform m_bulletSpawnPoint;
	public float m_fireRate;
	/// <summary>
	/// Cooldown after a burst ends; a new burst can't start until it reaches zero.
	/// </summary>
	private float m_fireRateValue;
	public FireEffectEnemy m_fireEffect;
	public FireBulletTypeEnemy m_fireBulletType;
	public float m_firePause;
	/// <summary>
	/// While above zero, forward speed eases toward 0 five times faster than normal acceleration.
	/// </summary>
	private float m_firePauseValue;
	public int m_shotsToFire;
	/// <summary>
	/// Shots left in the current burst; any nonzero value freezes movement and turning.
	/// </summary>
	private int m_shotsToFireCount;
	public float m_shotPause;
	/// <summary>
	/// Countdown between shots within a burst.
	/// </summary>
	private float m_shotPauseValue;

	public enemyDroneBehaviour()
	{
		m_moveAccel = 2f;
		m_movementType = droneMovementType.normal;
		m_fireRate = 0.2f;
		m_fireEffect = FireEffectEnemy.normal;
		m_fireBulletType = FireBulletTypeEnemy.normal;
		m_firePause = 0.1f;
		m_shotsToFire = 1;
		m_shotPause = 0.2f;
	}

	public override void Awake()
	{
		base.Awake();
		// Fire clips sit on a higher layer so they play over the base pose; idle is additive on
		// top of both.
		base.animation["fire"].layer = 10;
		base.animation["firestop"].layer = 10;
		// The turn clip is frozen and used as a pose scrubbed by time, where 0.5 is the centred,
		// not-turning pose.
		base.animation["turn"].speed = 0f;
		base.animation["turn"].time = 0.5f;
		base.animation["idle"].layer = 11;
		base.animation["idle"].blendMode = AnimationBlendMode.Additive;
	}

	protected override void spawnSetup()
	{
		base.spawnSetup();
		// Snaps yaw to the wanted angle so the drone appears already facing its heading.
		Vector3 angles = base.transform.eulerAngles;
		angles.y = base.m_wantedAngle;
		base.transform.eulerAngles = angles;
		m_shotsToFireCount = 0;
		m_shotPauseValue = 0f;
		// Instant spawns go straight to the turn/idle poses; drop and rise play clips that
		// UpdateSpawn watches to end the spawn state.
		if (m_spawnType == spawnMethodType.instant)
		{
			base.animation["turn"].time = 0.5f;
			base.animation.CrossFade("turn", 0.2f);
			base.animation.CrossFade("idle", 0.2f);
		}
		else if (m_spawnType == spawnMethodType.drop)
		{
			base.animation.Play("spawn_drop");
		}
		else if (m_spawnType == spawnMethodType.rise)
		{
			base.animation.Play("spawn_rise");
		}
	}

	public override void UpdateSpawn()
	{
		// Near the end of either spawn clip the drone leaves the spawn state, keeping any stun
		// applied during the spawn.
		if (CheckAnimTimeFromEnd("spawn_drop", 0.2f) || CheckAnimTimeFromEnd("spawn_rise", 0.2f))
		{
			if (m_stunTime == 0)
			{
				m_state = EnemyState.DEFAULT;
			}
			else
			{
				m_state = EnemyState.STUN;
			}
			base.collider.enabled = true;
			bulletCatcherEnable(true);
			base.animation["turn"].time = 0.5f;
			base.animation.CrossFade("turn", 0.2f);
			base.animation.CrossFade("idle", 0.2f);
		}
		else if (CheckAnimTimeFromStart("spawn_drop", 0.6f) || CheckAnimTimeFromStart("spawn_rise", 0.85f))
		{
			base.collider.enabled = true;
			bulletCatcherEnable(true);
		}
		// Velocity is zeroed every spawn frame so physics can't move the drone while the clip
		// positions it.
		base.rigidbody.velocity = Vector3.zero;
	}

	public override void UpdateDefault()
	{
		Transform target = null;
		int targetIndex = -1;
		float closestSqrDistance = float.PositiveInfinity;
		float sqrDistance = default(float);
		int layerMask = 0xA00;
		RaycastHit hitInfo = default(RaycastHit);
		for (int i = 0; i < s_playerTargets.Length; i++)
		{
			// Skips players that aren't targetable or whose line of sight at half-unit height is
			// blocked by the layerMask layers.
			if (!((cactus_behaviour)s_playerTargets[i].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable() || Physics.Linecast(base.transform.position + new Vector3(0f, 0.5f, 0f), s_playerTargets[i].transform.position + new Vector3(0f, 0.5f, 0f), out hitInfo, layerMask))
			{
				continue;
			}
			sqrDistance = (s_playerTargets[i].transform.position - base.transform.position).sqrMagnitude;
			// Beyond 5 units (squared distance 25) a second linecast is also needed, and 3584
			// includes one more layer bit than 0xA00, so far players need a clearer line.
			if (!(sqrDistance <= 25f))
			{
				int layerMask2 = 3584;
				if (Physics.Linecast(base.transform.position + new Vector3(0f, 0.5f, 0f), s_playerTargets[i].transform.position + new Vector3(0f, 0.5f, 0f), out hitInfo, layerMask2))
				{
					continue;
				}
			}
			// Strict comparison means a tie keeps the earlier player index.
			if (!(sqrDistance >= closestSqrDistance))
			{
				targetIndex = i;
				closestSqrDistance = sqrDistance;
			}
		}
		if (targetIndex != -1)
		{
			target = s_playerTargets[targetIndex].transform;
		}
		m_attackDelayValue = Mathf.Max(0f, m_attackDelayValue - Time.deltaTime);
		m_fireRateValue = Mathf.Max(m_fireRateValue - Time.deltaTime, 0f);
		m_firePauseValue = Mathf.Max(m_firePauseValue - Time.deltaTime, 0f);
		float strafeTarget = 0f;
		if (target != null)
		{
			float distance = Vector3.Distance(target.position, base.transform.position);
			// 57.29578 converts radians to degrees; Atan2(x, z) gives a yaw where 0 points along
			// +Z.
			m_wantedAngle = Mathf.Atan2(target.position.x - base.transform.position.x, target.position.z - base.transform.position.z) * 57.29578f;
			// Speed tiers by distance: over 9 units approach at 4, 2 to 9 units creep at 1, 2 or
			// less back off at -1. For example, with m_moveAccel 2 and a 0.02 s frame, speed moves
			// 4% of the way per frame, 0 to 0.16 toward 4.
			if (m_firePauseValue > 0f)
			{
				m_wantedSpeed = Mathf.Lerp(m_wantedSpeed, 0f, Time.deltaTime * m_moveAccel * 5f);
			}
			else if (!(distance <= 9f))
			{
				m_wantedSpeed = Mathf.Lerp(m_wantedSpeed, 4f, Time.deltaTime * m_moveAccel);
			}
			else if (!(distance <= 2f))
			{
				m_wantedSpeed = Mathf.Lerp(m_wantedSpeed, 1f, Time.deltaTime * m_moveAccel);
			}
			else
			{
				m_wantedSpeed = Mathf.Lerp(m_wantedSpeed, -1f, Time.deltaTime * m_moveAccel);
			}
			if (m_movementType == droneMovementType.avoid)
			{
				// Difference between the target's facing and the bearing from target to drone: 0
				// means the target faces the drone straight on.
				float relativeAngle = target.eulerAngles.y - Mathf.Atan2(base.transform.position.x - target.position.x, base.transform.position.z - target.position.z) * 57.29578f;
				if (relativeAngle > 180f)
				{
					relativeAngle -= 360f;
				}
				// Strafe strength is greatest at 0 degrees, with a value of 1 or -1, and falls to
				// 0 at ±180, so the drone slides sideways most when directly faced; the sign
				// chooses the side.
				if (!(relativeAngle <= 0f))
				{
					strafeTarget = Mathf.InverseLerp(180f, 0f, relativeAngle);
				}
				else
				{
					strafeTarget = Mathf.InverseLerp(-180f, 0f, relativeAngle) * -1f;
				}
			}
			// A burst starts only when idle, off cooldown, closer than 5 units and within 5
			// degrees of the wanted heading; yaw is then snapped exactly so shots go straight.
			if (m_shotsToFireCount == 0 && m_attackDelayValue == 0f && m_fireRateValue == 0f && !(distance >= 5f))
			{
				if (Mathf.Abs(Mathf.DeltaAngle(base.transform.eulerAngles.y, m_wantedAngle)) < 5f)
				{
					m_shotsToFireCount = m_shotsToFire;
					// A zero pause means the first shot fires this same frame, since the decrement
					// makes it non-positive.
					m_shotPauseValue = 0f;
					Vector3 angles = base.transform.eulerAngles;
					angles.y = m_wantedAngle;
					base.transform.eulerAngles = angles;
				}
			}
			if (m_shotsToFireCount > 0)
			{
				m_shotPauseValue -= Time.deltaTime;
				if (!(m_shotPauseValue > 0f))
				{
					m_shotPauseValue = m_shotPause;
					base.animation.Rewind("fire");
					base.animation.Play("fire");
					if (m_fireEffect == FireEffectEnemy.normal)
					{
						if (m_fireBulletType == FireBulletTypeEnemy.normal)
						{
							// Accelerating bullet types are emitted slower than normal ones (1.75
							// against 2.25, 1.5 against 2).
							s_weaponParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(Vector3.forward * 2.25f), 0.15f, 6f, Color.white);
						}
						else
						{
							s_weaponAccelParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(Vector3.forward * 1.75f), 0.15f, 6f, Color.white);
						}
						AudioController.Play("EnemyShotSingle");
					}
					else if (m_fireEffect == FireEffectEnemy.spread)
					{
						if (m_fireBulletType == FireBulletTypeEnemy.normal)
						{
							// Side shots use (±0.5, 0, 1) normalized, about 26.6 degrees off
							// forward, at the same speed as the centre shot.
							s_weaponParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(new Vector3(-0.5f, 0f, 1f).normalized * 2f), 0.15f, 6f, Color.white);
							s_weaponParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(Vector3.forward * 2f), 0.15f, 6f, Color.white);
							s_weaponParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(new Vector3(0.5f, 0f, 1f).normalized * 2f), 0.15f, 6f, Color.white);
						}
						else
						{
							s_weaponAccelParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(new Vector3(-0.5f, 0f, 1f).normalized * 1.5f), 0.15f, 6f, Color.white);
							s_weaponAccelParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(Vector3.forward * 1.5f), 0.15f, 6f, Color.white);
							s_weaponAccelParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(new Vector3(0.5f, 0f, 1f).normalized * 1.5f), 0.15f, 6f, Color.white);
						}
						s_damageParticles.SendMessage("playShotTriple", m_bulletSpawnPoint.position);
					}
					// Muzzle flash plays for every shot whatever the fire effect.
					s_weaponFlashParticles.particleEmitter.Emit(m_bulletSpawnPoint.position, base.transform.TransformDirection(Vector3.forward * -0.01f), 0.25f, 0.25f, Color.white);

					m_shotsToFireCount--;
					// After the last shot of the burst, the cooldown and the fire pause start and
					// forward speed drops to zero.
					if (m_shotsToFireCount == 0)
					{
						m_fireRateValue = m_fireRate;
						m_firePauseValue = m_firePause;
						m_wantedSpeed = 0f;
					}
				}
			}
		}
		else
		{
			Vector3 goalPosition;
			if (enemyMoveBehaviour.s_pathScript != null)
			{
				goalPosition = enemyMoveBehaviour.s_pathScript.GetGoalVision(base.transform.position);
			}
			else
			{
				goalPosition = new Vector3(0f, -1f, 0f);
			}
			// A negative goal height marks "no goal", which is also used when there is no path
			// script; the drone then drifts at half speed on its current heading.
			if (!(goalPosition.y < 0f))
			{
				m_wantedAngle = Mathf.Atan2(goalPosition.x - base.transform.position.x, goalPosition.z - base.transform.position.z) * 57.29578f;
				m_wantedSpeed = Mathf.Lerp(m_wantedSpeed, 1f, Time.deltaTime * m_moveAccel);
			}
			else
			{
				m_wantedSpeed = Mathf.Lerp(m_wantedSpeed, 0.5f, Time.deltaTime * m_moveAccel);
			}
		}
		Vector3 direction = Vector3.zero;
		
		// Movement and turning run only between bursts; during a burst the direction stays zero,
		// so the velocity is zero apart from knockback.
		if (m_shotsToFireCount == 0)
		{
			m_strafe = Mathf.MoveTowards(m_strafe, strafeTarget, 2f * Time.deltaTime);
			direction = base.transform.TransformDirection(new Vector3(m_strafe * 1.5f, 0f, m_wantedSpeed)) * m_moveSpeed;
			float newAngle = Mathf.MoveTowardsAngle(base.transform.eulerAngles.y, m_wantedAngle, m_turnAccel * Time.deltaTime);
			Vector3 angles = base.transform.eulerAngles;
			angles.y = newAngle;
			base.transform.eulerAngles = angles;
		}
		// Scrubs the turn pose toward 0.5 plus 0.04 per degree of heading error, so an error of
		// 12.5 degrees reaches 1.0 and one of -12.5 reaches 0, moving at most one unit of clip
		// time per second.
		base.animation["turn"].time = Mathf.MoveTowards(base.animation["turn"].time, Mathf.DeltaAngle(base.transform.eulerAngles.y, m_wantedAngle) * 0.04f + 0.5f, Time.deltaTime);
		if (!(m_knockbackForce <= 0f))
		{
			// Blends from the drone's own motion toward the knockback velocity, with full
			// knockback at a force of 1 or more; the force decays by 1 per second and is clamped
			// at zero.
			base.rigidbody.velocity = Vector3.Lerp(direction, m_knockbackVelocity, m_knockbackForce);
			m_knockbackForce -= Time.deltaTime;
			if (!(m_knockbackForce >= 0f))
			{
				m_knockbackForce = 0f;
			}
		}
		else
		{
			base.rigidbody.velocity = direction;
		}
	}

	public override void UpdateStun()
	{
		base.UpdateStun();
		// Once the stun ends the drone returns to its turn and idle poses.
		if (m_stunTime == 0)
		{
			base.animation.CrossFade("turn", 0.2f);
			base.animation.CrossFade("idle", 0.2f);
		}
	}

	protected override void DieSpawn()
	{
		int layerMask = 2560;
		// Checks for ground within 0.5 units below the drone: grounded deaths leave the default
		// corpse, airborne ones get the "death_fall" animation, and the item spawn flag matches.
		if (Physics.Raycast(base.transform.position + new Vector3(0f, 0.1f, 0f), -Vector3.up, 0.6f, layerMask))
		{
			s_itemManager.spawnItem(base.transform.position, m_dropCount, true);
			((enemyCorpseBehaviour)((Transform)UnityEngine.Object.Instantiate(m_corpsePrefab, base.transform.position, base.transform.rotation)).GetComponent(typeof(enemyCorpseBehaviour))).Setup(base.transform.parent, m_originalMat.color, m_indicatorScript.getOffscreenAlpha());
		}
		else
		{
			s_itemManager.spawnItem(base.transform.position, m_dropCount, false);
			((enemyCorpseBehaviour)((Transform)UnityEngine.Object.Instantiate(m_corpsePrefab, base.transform.position, base.transform.rotation)).GetComponent(typeof(enemyCorpseBehaviour))).Setup(base.transform.parent, m_originalMat.color, m_indicatorScript.getOffscreenAlpha(), "death_fall");
		}
	}
}
