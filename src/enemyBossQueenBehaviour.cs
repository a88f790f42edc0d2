/*
 * Runs a boss fight of three loops (m_phaseLoop 0 to 2), each with a ball phase (m_phaseState 0)
 * and a standing phase (m_phaseState 1). In the ball phase the body is a free physics ball pushed
 * toward the nearest player and circled by pooled wasps. In the standing phase it walks the arena
 * and uses the attack of its loop: projectile bursts, growing vines, or a wasp ring with single
 * projectiles. Awake fills the wasp, vine head and vine segment pools once. UpdateDefault switches
 * forms by flipping m_ballForm and computes the force that FixedUpdate applies. Die moves to the
 * next phase, and after loop 2's standing phase the boss dies.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class enemyBossQueenBehaviour : enemyBossBehaviour {
	/// <summary>
	/// Walk target for loop 2's standing phase, picked again every five seconds by m_goalTimer.
	/// </summary>
	private Vector3 m_goal;
	private float m_goalTimer;
	/// <summary>
	/// Smoothed walking velocity, eased toward the goal velocity and written to the rigidbody each
	/// frame.
	/// </summary>
	private Vector3 m_velocity;
	/// <summary>
	/// Computed in UpdateDefault and applied in FixedUpdate, so the physics push uses the latest
	/// steering.
	/// </summary>
	private Vector3 m_ballForce;
	private bool m_ballForm;
	/// <summary>
	/// Set on entering the ball and cleared one second after leaving it, so the damage overrides
	/// below keep ignoring hits during the stand-up.
	/// </summary>
	private bool m_ballFormComplete;
	/// <summary>
	/// Counts from 1 down to 0 over one second while the body rights itself; its square weights the
	/// rotation and height blends.
	/// </summary>
	private float m_upright;
	private float m_uprightHeight;
	private Quaternion m_uprightStart;
	private Quaternion m_uprightFinish;
	/// <summary>
	/// Total damage from all players that ends a ball phase; each loop sets it again on entering
	/// the ball.
	/// </summary>
	private int m_hitPointsBall = 200;
	public Transform m_wasp;
	public int m_waspCount = 100;
	/// <summary>
	/// Float that is eased toward m_waspLimitTarget; a negative start such as -50 delays spawning
	/// until it climbs above zero. Lerp never quite reaches the target, and targets are capped by
	/// m_waspCount, so the index stays inside m_waspPool.
	/// </summary>
	private float m_waspLimit;
	private int m_waspLimitTarget;
	private Transform[] m_waspPool;
	public float m_waspAttackTime = 4f;
	public float m_waspAttackWindow = 2f;
	private float m_waspAttackTimer;
	private bool m_waspAttacking;
	private float m_spinTime;
	private bool m_stateMelee;
	private int m_meleeAttack;
	public Transform m_projectileBurst;
	public Transform[] m_projectileArrayLeft;
	public Transform[] m_projectileArrayRight;
	private int m_projectileBurstCount;
	public float m_projectileBurstTime = 2f;
	private float m_projectileBurstTimer;
	public float m_projectileBurstRate = 0.125f;
	public float m_l2_projectileTime = 1f;
	private float m_l2_projectileTimer;
	public Transform m_12_vinePrefab;
	public int m_12_vinePoolCount = 8;
	private Transform[] m_12_vinePool;
	public Transform[] m_12_vineStartPoints;
	private GameObject[] m_12_vinePoints;
	private bool m_12_vineActive;
	public float m_12_vineInterval = 0.25f;
	public float m_12_vineStep = 1f;
	public float m_12_vineTurn = 5f;
	public int m_12_vineMaxStep = 10;
	private int m_12_vineMaxStepCount;
	private float m_12_vineIntervalTimer;

	/// <summary>
	/// Pools are built before base.Awake. The wasp pool is built only when a wasp prefab is set,
	/// but the ball code indexes it without that check.
	/// </summary>
	public override void Awake() {
		m_bulletCatcherRotate = false;
		if (m_wasp != null) {
			m_waspPool = new Transform[m_waspCount];
			for (int i = 0; i < m_waspCount; i++) {
				m_waspPool[i] = (Transform)Object.Instantiate(m_wasp);
				// Each wasp is sent this boss as its controller before it is disabled.
				m_waspPool[i].SendMessage("SetController", gameObject);
				m_waspPool[i].gameObject.SetActive(false);
			}
		}
		// One bare GameObject per start point serves as a moving vine head.
		m_12_vinePoints = new GameObject[m_12_vineStartPoints.Length];
		for (int i = 0; i < m_12_vinePoints.Length; i++) {
			m_12_vinePoints[i] = new GameObject("VinePoint");
			m_12_vinePoints[i].SetActive(false);
		}
		m_12_vinePool = new Transform[m_12_vinePoolCount];
		for (int i = 0; i < m_12_vinePool.Length; i++) {
			m_12_vinePool[i] = (Transform)Object.Instantiate(m_12_vinePrefab);
			m_12_vinePool[i].gameObject.SetActive(false);
		}
		base.Awake();
	}
	
	public override void UpdateSpawn() {
		// Comparing with last frame's time fires the impact and enables hits exactly once, when
		// the animation crosses 1.2 seconds.
		if (animation["spawn"].time >= 1.2f && m_lastAnimTime < 1.2f) {
			StartCoroutine(SpawnImpact());
			collider.enabled = true;
			bulletCatcherEnable(true);
		}
		// In the last 0.1 seconds of the spawn animation the boss goes to DEFAULT, or to STUN if a
		// stun is pending.
		if (animation["spawn"].time > animation["spawn"].length - 0.1f) {
			if (m_stunTime == 0) m_state = EnemyState.DEFAULT; else m_state = EnemyState.STUN;
		}
		rigidbody.velocity = Vector3.zero;
		m_lastAnimTime = animation["spawn"].time;
	}
	
	public override void UpdateDefault() {
		m_timePassed += Time.deltaTime;
		Transform player = null;
		float distance = 0;
		// Flattened to the ground, so distances ignore height.
		Vector3 shadowPos = m_shadowBone.position;
		shadowPos.y = 0;
		
		if (m_phaseState == 0) {
			if (m_ballForm) {
				player = ClosestAvatar(true);
				Vector3 playerPos = Vector3.zero;
				// With no player the ball heads for the origin.
				if (player) playerPos = player.position;
				distance = Vector3.Distance(shadowPos, playerPos);
				float ballForceScale = 0;
				float ballAddendLerp = 0;
				float ballAddend = 0;
				// Per-loop tuning of push strength and wasp ring radius. Loop 0 gives 2.0 ± 0.5,
				// so 1.5 to 2.5. Loop 1 gives 2.75 ± 2, so 0.75 to 4.75. Loop 2 keeps a fixed
				// 1.75.
				if (m_phaseLoop == 0) {
					ballForceScale = 20f;
					ballAddendLerp = 0.25f;
					ballAddend = 0.5f;
				} else if (m_phaseLoop == 1) {
					ballForceScale = 60f;
					ballAddendLerp = 1f;
					ballAddend = 2f;
				} else if (m_phaseLoop == 2) {
					ballForceScale = 15f;
					ballAddendLerp = 0;
					ballAddend = 0;
				}
				m_spinTime += Time.deltaTime;
				m_ballForce = (playerPos - shadowPos) / distance * ballForceScale;
				float playerAngle = Mathf.Atan2(playerPos.x - transform.position.x, playerPos.z - transform.position.z);
				// Wasps circle the spot where the ball will be in a quarter second, so the ring
				// leads the ball.
				Vector3 nextPos = rigidbody.velocity * 0.25f + transform.position;
				float ballRadius = 0;
				// Within 1.2 units of the player the ring shrinks to 0.1 and the sine phase
				// restarts.
				if (distance >= 1.2f) {
					ballRadius = (1.75f + ballAddendLerp + Mathf.Sin(m_spinTime) * ballAddend);
				} else {
					ballRadius = 0.1f;
					m_spinTime = 0;
				}
				if (m_waspLimit < m_waspLimitTarget) m_waspLimit = Mathf.Lerp(m_waspLimit, (float)m_waspLimitTarget, Time.deltaTime * 0.25f);
				// Square of the ring radius plus 0.5, compared against sqrMagnitude so no square
				// root is needed.
				float balloutbounds = (ballRadius + 0.5f) * (ballRadius + 0.5f);
				// In loop 2 attack windows alternate. With the defaults, 4 seconds of circling are
				// followed by 2 seconds of attacking.
				if (m_phaseLoop == 2) {
					m_waspAttackTimer -= Time.deltaTime;
					if (m_waspAttackTimer <= 0) {
						m_waspAttacking = !m_waspAttacking;
						if (m_waspAttacking) m_waspAttackTimer += m_waspAttackWindow;
						else m_waspAttackTimer += m_waspAttackTime;
					}
				}
				for (int i = 0; i < m_waspLimit; i++) {
					if (m_waspPool[i].gameObject.activeInHierarchy == false) {
						// An idle pooled wasp reappears within 7 units of the origin on the ground
						// plane, at a random height of 4 to 6.
						Vector3 startPos = m_shadowBone.position + (Random.onUnitSphere * 5f);
						startPos.y = 0;
						startPos = Vector3.ClampMagnitude(startPos, 7f);
						startPos.y = Random.Range(4f, 6f);
						m_waspPool[i].position = startPos;
						m_waspPool[i].gameObject.SetActive(true);
					} else if (m_phaseLoop < 2 || !((waspBehaviour)m_waspPool[i].GetComponent(typeof(waspBehaviour))).GetControlledSeek()) {
						float waspAngle = Mathf.Atan2(m_waspPool[i].position.x - transform.position.x, m_waspPool[i].position.z - transform.position.z);
						bool attack = false;
						// Wasps already inside the ring are aimed 45 degrees further round so they
						// orbit, clockwise in loop 1 and the other way otherwise.
						if ((m_waspPool[i].position - transform.position).sqrMagnitude < balloutbounds) {
							// A wasp attacks when its bearing is within 30 degrees of the player's
							// bearing minus 90 degrees.
							if ((m_phaseLoop == 2) && m_waspAttacking && (Mathf.Abs(Mathf.DeltaAngle(playerAngle * Mathf.Rad2Deg - 90f, waspAngle * Mathf.Rad2Deg)) < 30f)) {
								attack = true;
							}
							if (m_phaseLoop == 1) waspAngle -= 45f * Mathf.Deg2Rad;
							else waspAngle += 45f * Mathf.Deg2Rad;
						}
						Vector3 waspTargetPos;
						if (attack && player) {
							// Seeking wasps head for the point 5 units from the origin toward the
							// player, at speed 2.
							waspTargetPos = playerPos.normalized * 5f;
							m_waspPool[i].gameObject.SendMessage("SetControlledSeek", null);
							m_waspPool[i].gameObject.SendMessage("setControlledSpeed", 2f);
						} else waspTargetPos = new Vector3(Mathf.Sin(waspAngle), 0.5f, Mathf.Cos(waspAngle)) * ballRadius + nextPos;
						m_waspPool[i].gameObject.SendMessage("setControlledPosition", waspTargetPos);
					}
				}
			} else {
				// First frame of the ball phase: free the body, let gravity act, and drop the tag.
				if (m_phaseLoop == 0) animation.CrossFade("idle_to_ball", 0.125f);
				else animation.Play("damage_to_ball");
				rigidbody.constraints = RigidbodyConstraints.None;
				rigidbody.useGravity = true;
				m_ballForm = true;
				m_ballFormComplete = true;
				gameObject.tag = "Untagged";
				// Loop 0 eases from 0 toward 90 wasps and takes 150 damage. Loops 1 and 2 start at
				// -50, ease toward 150 and take 180.
				switch (m_phaseLoop) {
					case 0: {
						m_waspLimitTarget = Mathf.Min(90, m_waspCount);
						m_waspLimit = 0;
						m_hitPointsBall = 150;
						break;
					}
					case 1: {
						m_waspLimitTarget = Mathf.Min(150, m_waspCount);
						m_waspLimit = -50;
						m_hitPointsBall = 180;
						break;
					}
					case 2: {
						m_waspLimitTarget = Mathf.Min(150, m_waspCount);
						m_waspLimit = -50;
						m_hitPointsBall = 180;
						break;
					}
				}
				m_spinTime = 1f;
				m_waspAttackTimer = m_waspAttackTime;
				m_waspAttacking = false;
			}
		} else {
			if (m_ballForm == false) {
				Vector3 goalVelocity = Vector3.zero;
				//Wasp Spin
				if (m_phaseLoop == 2) WaspSpinBasic();
				if (m_stateMelee) {
					// Up to three hits land when the melee animation passes 0.125, 0.25 and 0.375
					// seconds. Each deals 4 damage and knocks back at speed 10 any targetable
					// player within 3 units.
					if ((m_meleeAttack < 3) && (animation["melee"].time > 0.125f + m_meleeAttack * 0.125f)) {
						m_meleeAttack++;
						//Damage
						foreach (GameObject player_ in s_playerTargets) {
							if (((cactus_behaviour)player_.GetComponent(typeof(cactus_behaviour))).getCharacterTargetable()) {
								if ((player_.transform.position - transform.position).magnitude < 3f) {
									((cactus_behaviour)player_.GetComponent(typeof(cactus_behaviour))).InflictDamage(4);
									((cactus_behaviour)player_.GetComponent(typeof(cactus_behaviour))).SetKnockdownVelocity((player_.transform.position - transform.position).normalized * 10f);
								}
							}
						}
					}
					// After the melee the burst cycle restarts with its full delay.
					if (!animation.IsPlaying("melee")) {
						m_stateMelee = false;
						m_projectileBurstCount = 0;
						m_projectileBurstTimer = m_projectileBurstTime;
					}
				} else {
					animation.CrossFade("idle");
					player = ClosestAvatar(true);
					Vector3 passagePos = new Vector3();
					Transform newprojectileBurst = null;
					if (m_phaseLoop == 0) {
						// The goal is the boss's own bearing turned 15 degrees, at radius 6.8, so
						// the boss keeps circling the arena while facing its centre.
						passagePos = Quaternion.Euler(0, 15f, 0) * transform.position.normalized * 6.8f;
						goalVelocity = Vector3.ClampMagnitude((passagePos - transform.position), 1f) * m_moveSpeed;
						m_wantedAngle = Mathf.Atan2(-transform.position.x, -transform.position.z) * Mathf.Rad2Deg;
						
						// One burst is fired per left emitter, m_projectileBurstRate apart, and
						// each gets a shorter timer: 1, 0.85, 0.7 and so on. After the last
						// emitter it waits m_projectileBurstTime.
						m_projectileBurstTimer = Mathf.Max(0, m_projectileBurstTimer - Time.deltaTime);
						if (m_projectileBurstTimer == 0) {
							newprojectileBurst = (Transform)Object.Instantiate(m_projectileBurst, m_projectileArrayLeft[m_projectileBurstCount].position, m_projectileArrayLeft[m_projectileBurstCount].rotation);
							newprojectileBurst.SendMessage("SetBurstTimer", 1f + -0.15f * m_projectileBurstCount);
							m_projectileBurstCount += 1;
							if (m_projectileBurstCount >= m_projectileArrayLeft.Length) {
								m_projectileBurstCount = 0;
								m_projectileBurstTimer = m_projectileBurstTime;
							} else {
								m_projectileBurstTimer = m_projectileBurstRate;
							}
						}
					} else if (m_phaseLoop == 1) {
						passagePos = Quaternion.Euler(0, -15f, 0) * transform.position.normalized * 6.8f;
						goalVelocity = Vector3.ClampMagnitude((passagePos - transform.position), 1f) * m_moveSpeed;
						m_wantedAngle = Mathf.Atan2(-transform.position.x, -transform.position.z) * Mathf.Rad2Deg;
						
						// Vines only grow once the stand-up has finished.
						if (m_upright == 0) ManageVines();
					} else if (m_phaseLoop == 2) {
						m_goalTimer -= Time.deltaTime;
						if (m_goalTimer <= 0) {
							m_goalTimer += 5f;
							// Every five seconds the goal is moved to the opposite side at radius
							// 5, turned 25 degrees.
							m_goal = Quaternion.Euler(0, 25f, 0) * transform.position.normalized * -5f;
						}
						goalVelocity = Vector3.ClampMagnitude((m_goal - transform.position), 1f) * m_moveSpeed;
						// Spins a quarter turn per second.
						m_wantedAngle = Mathf.Repeat(m_wantedAngle + (360f/4f) * Time.deltaTime, 360f);
						m_l2_projectileTimer -= Time.deltaTime;
						if (m_l2_projectileTimer <= 0) {
							m_l2_projectileTimer += m_l2_projectileTime;
							// Always fires from the second left emitter, so that array needs at
							// least two entries.
							Transform newProjectile = (Transform)Object.Instantiate(m_projectileBurst, m_projectileArrayLeft[1].position, m_projectileArrayLeft[1].rotation);
							newProjectile.SendMessage("SetBurstTimer", 1f);
						}
					}
				}

				if (player) {
					distance = Vector3.Distance(shadowPos, player.position);
					// Coming within 1.2 units of a player starts a melee, which also resets the
					// burst cycle.
					if (!m_stateMelee && (distance < 1.2f)) {
						m_stateMelee = true;
						m_meleeAttack = 0;
						animation.CrossFade("melee");
						m_projectileBurstCount = 0;
						m_projectileBurstTimer = m_projectileBurstTime;
					}
				}

				// Turning is capped at m_turnAccel degrees per second.
				float wantedAngle = Mathf.MoveTowardsAngle(transform.eulerAngles.y, m_wantedAngle, m_turnAccel * Time.deltaTime);
				Vector3 eulerAngles = transform.eulerAngles;
				eulerAngles.y = wantedAngle;
				transform.eulerAngles = eulerAngles;

				m_velocity = Vector3.Lerp(m_velocity, goalVelocity, Time.deltaTime * 2f);
				rigidbody.velocity = m_velocity;
			} else {
				// First frame of the standing phase: restore the constraints and tag, then record
				// the pose to blend from.
				m_ballForm = false;
				animation.Play("ball_return");
				rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
				rigidbody.useGravity = false;
				gameObject.tag = "enemy";
				// Keeps the damage guards closed for one more second.
				StartCoroutine(DelayBallFormComplete());
				m_projectileBurstCount = 0;
				m_projectileBurstTimer = m_projectileBurstTime;
				m_upright = 1f;
				m_uprightHeight = transform.position.y;
				m_uprightStart = transform.rotation;
				player = ClosestAvatar(false);
				float playerAngle = Mathf.Atan2(player.position.x - transform.position.x, player.position.z - transform.position.z) * Mathf.Rad2Deg;
				// The stand-up ends facing the nearest avatar.
				m_uprightFinish = Quaternion.Euler(0, playerAngle, 0);
				// Loop 2 restarts its wasps for the standing ring, easing from -10 toward 30.
				if (m_phaseLoop == 2) {
					m_waspLimitTarget = Mathf.Min(30, m_waspCount);
					m_waspLimit = -10f;
					m_spinTime = 1f;
				}
				m_velocity = Vector3.zero;
			}

			// The blend weight is m_upright squared, so the rotation and the drop to the ground
			// move fast at first and ease into the end pose.
			if (m_upright > 0) {
				m_upright = Mathf.Max(0, m_upright - Time.deltaTime * 1);
				transform.rotation = Quaternion.Slerp(m_uprightFinish, m_uprightStart, m_upright * m_upright);
				Vector3 newUprightPos = transform.position;
				newUprightPos.y = Mathf.Lerp(0, m_uprightHeight, m_upright * m_upright);
				transform.position = newUprightPos;
			}
		}
	}
	
	public virtual void FixedUpdate() {
		if ((m_phaseState == 0) && m_ballForm) {
			Vector3 point = m_shadowBone.position;
			point.y = 1.5f;
			// The push is applied 1.5 units up, so it adds torque whenever that point is off the
			// centre of mass.
			rigidbody.AddForceAtPosition(m_ballForce, point);
		}
	}
	
	/// <summary>
	/// Alternates between growing and resetting. While active, every interval each live head turns
	/// toward a player, steps forward and drops a pooled segment. While inactive, it waits until no
	/// segment is active, then puts the heads back on their start points.
	/// </summary>
	public virtual void ManageVines() {
		if (m_12_vineActive) {
			m_12_vineIntervalTimer -= Time.deltaTime;
			if (m_12_vineIntervalTimer < 0) {
				m_12_vineIntervalTimer += m_12_vineInterval;
				m_12_vineMaxStepCount++;
				bool anyVines = false;
				for (int i = 0; i < m_12_vinePoints.Length; i++) {
					// The counter is raised before this check, so with the defaults heads step 9
					// times and stop on the 10th tick, about 2.5 seconds in.
					if (m_12_vineMaxStepCount >= m_12_vineMaxStep) {
						m_12_vinePoints[i].SetActive(false);
					} else if (m_12_vinePoints[i].activeSelf) {
						Transform targetPlayer = null;
						float nearestPlayer = Mathf.Infinity;
						float pScore = 0;
						foreach (GameObject player_ in s_playerTargets) {
							if (((cactus_behaviour)player_.GetComponent(typeof(cactus_behaviour))).getCharacterTargetable()) {
								//Find Closest Player
								pScore = (player_.transform.position - m_12_vinePoints[i].transform.position).sqrMagnitude + Vector3.Angle(m_12_vinePoints[i].transform.TransformDirection(Vector3.forward), player_.transform.position - m_12_vinePoints[i].transform.position);
								if (pScore < nearestPlayer) {
									targetPlayer = player_.transform;
									nearestPlayer = pScore;
								}
							}
						}
						// Turns at most m_12_vineTurn degrees per step.
						if (targetPlayer) m_12_vinePoints[i].transform.rotation = Quaternion.RotateTowards(m_12_vinePoints[i].transform.rotation, Quaternion.LookRotation(targetPlayer.position - m_12_vinePoints[i].transform.position), m_12_vineTurn);
						
						int vineLayerMask = (1 << 9) | (1 << 10) | (1 << 11);
						Ray ray = new Ray(m_12_vinePoints[i].transform.position + new Vector3(0, 0.5f, 0), m_12_vinePoints[i].transform.TransformDirection(Vector3.forward));
						// A sphere of radius 0.25, cast from 0.5 above the head along one step,
						// stops the head when it meets layers 9, 10 or 11.
						if (Physics.SphereCast(ray, 0.25f, m_12_vineStep, vineLayerMask)) {
							m_12_vinePoints[i].SetActive(false);
						} else {
							m_12_vinePoints[i].transform.position = m_12_vinePoints[i].transform.TransformPoint(Vector3.forward * m_12_vineStep);
							// Takes the first idle segment. If the pool is used up the head still
							// moves but leaves no segment.
							for (int j = 0; j < m_12_vinePool.Length; j++) {
								if (m_12_vinePool[j].gameObject.activeInHierarchy == false) {
									m_12_vinePool[j].position = m_12_vinePoints[i].transform.position;
									m_12_vinePool[j].rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
									m_12_vinePool[j].gameObject.SetActive(true);
									break;
								}
							}
							anyVines = true;
						}
					}
				}
				// When every head has stopped, the counter resets and the reset branch takes over.
				if (anyVines == false) {
					m_12_vineMaxStepCount = 0;
					m_12_vineActive = false;
				}
			}
		} else {
			bool deactivated = true;
			for (int i = 0; i < m_12_vinePool.Length; i++) {
				if (m_12_vinePool[i].gameObject.activeInHierarchy == true) {
					deactivated = false;
					break;
				}
			}
			if (deactivated) {
				for (int i = 0; i < m_12_vinePoints.Length; i++) {
					m_12_vinePoints[i].transform.position = m_12_vineStartPoints[i].position;
					m_12_vinePoints[i].transform.rotation = m_12_vineStartPoints[i].rotation;
					m_12_vinePoints[i].SetActive(true);
					for (int j = 0; j < m_12_vinePool.Length; j++) {
						if (m_12_vinePool[j].gameObject.activeInHierarchy == false) {
							m_12_vinePool[j].position = m_12_vinePoints[i].transform.position;
							m_12_vinePool[j].rotation = Quaternion.Euler(0, Random.Range(-180f, 180f), 0);
							m_12_vinePool[j].gameObject.SetActive(true);
							break;
						}
					}
				}
				m_12_vineActive = true;
			}
		}
	}
	
	public virtual IEnumerator DelayBallFormComplete() {
		yield return new WaitForSeconds(1);
		m_ballFormComplete = false;
	}
	
	/// <summary>
	/// Standing-phase wasp ring for loop 2, centred on the boss with a fixed radius of 3.5. Wasps
	/// inside it advance 18 degrees.
	/// </summary>
	public virtual void WaspSpinBasic() {
		float ballRadius = 3.5f;
		if (m_waspLimit < m_waspLimitTarget) m_waspLimit = Mathf.Lerp(m_waspLimit, (float)m_waspLimitTarget, Time.deltaTime * 0.25f);
		float balloutbounds = (ballRadius + 0.5f) * (ballRadius + 0.5f);
		for (int i = 0; i < m_waspLimit; i++) {
			if (m_waspPool[i].gameObject.activeInHierarchy == false) {
				Vector3 startPos = m_shadowBone.position + (Random.onUnitSphere * 5f);
				startPos.y = 0;
				startPos = Vector3.ClampMagnitude(startPos, 7f);
				startPos.y = Random.Range(4f, 6f);
				m_waspPool[i].position = startPos;
				m_waspPool[i].gameObject.SetActive(true);
			} else {
				float waspAngle = Mathf.Atan2(m_waspPool[i].position.x - transform.position.x, m_waspPool[i].position.z - transform.position.z);
				if ((m_waspPool[i].position - transform.position).sqrMagnitude < balloutbounds) {
					waspAngle += 18f * Mathf.Deg2Rad;
				}
				m_waspPool[i].gameObject.SendMessage("setControlledPosition", new Vector3(Mathf.Sin(waspAngle), 0, Mathf.Cos(waspAngle)) * ballRadius + transform.position);
			}
		}
	}
	
	/// <summary>
	/// Carries on the stand-up during a stun and holds the walking velocity at zero.
	/// </summary>
	public override void UpdateStun() {
		if (m_upright > 0) {
			m_upright = Mathf.Max(0, m_upright - Time.deltaTime * 1);
			transform.rotation = Quaternion.Slerp(m_uprightFinish, m_uprightStart, m_upright * m_upright);
			Vector3 newUprightPos = transform.position;
			newUprightPos.y = Mathf.Lerp(0, m_uprightHeight, m_upright * m_upright);
			transform.position = newUprightPos;
		}
		m_velocity = Vector3.zero;
		base.UpdateStun();
	}
	
	public override void ParticleCollision(GameObject other) {
		// The same guard is used by cannonballHit, stun and Damage. Hits count only in the
		// standing phase, and only after the one-second window that follows the ball.
		if ((m_phaseState != 0) && (m_ballFormComplete == false)) {
			base.ParticleCollision(other);
		}
	}
	
	public override void cannonballHit(cannonballBehaviour _cannonballScript) {
		if ((m_phaseState != 0) && (m_ballFormComplete == false)) {
			base.cannonballHit(_cannonballScript);
		} else {
			// In the ball phase a cannonball is destroyed without dealing damage.
			_cannonballScript.die(true);
		}
	}
	
	public override void stun(float _stunLength) {
		if ((m_phaseState != 0) && (m_ballFormComplete == false)) {
			base.stun(_stunLength);
		}
	}
	
	/// <summary>
	/// Damage in the ball phase arrives only here. It adds StunDamage(1) to the player's share,
	/// then ends the phase once the total reaches m_hitPointsBall.
	/// </summary>
	public virtual void UnitDestroyed(int _playerID) {
		if (m_phaseState == 0) {
			m_damageRatios[_playerID] = m_damageRatios[_playerID] + StunDamage(1);
			if (sumDamageRatios() >= m_hitPointsBall) Die(_playerID);
			else BallDamage();
		}
	}
	
	public override void Damage() {
		if ((m_phaseState != 0) && (m_ballFormComplete == false)) {
			base.Damage();
		}
	}
	
	/// <summary>
	/// Each call ends one phase. Only the last phase of loop 2 leads to real death.
	/// </summary>
	protected override void Die(int _player) {
		if (m_invulnerable == false) {
			FadeBullets();
			foreach (Transform wasp in m_waspPool) if (wasp.gameObject.activeInHierarchy) wasp.SendMessage("Suicide", null);
			// Player indices below 4 get credit: the killer with points, every other contributor
			// with zero.
			if (_player < 4) ((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).addPlayerKill(_player, GetPoints());
			int i = 0;
			foreach (int score_ in m_damageRatios) {
				if ((_player != i) && (score_ > 0) && (i < 4)) ((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).addPlayerKill(i, 0);
				i++;
			}
			
			// CurrentPhase is read before the phase advances and counts the phases left after this
			// one. Loop 0, phase 0 gives 5/6.
			float hpScore = CurrentPhase();
			hpScore /= 6f;
			m_hudScript.SetBossHealth(hpScore);
			m_damageFlashTimer = 0;
			m_damageFlashQueue = 0;
			clearDamageRatios();
			animation.Stop();
			m_timePassed = 0;
			
			// Phase 0 goes to phase 1 of the same loop, and phase 1 goes to phase 0 of the next
			// loop. The boss dies at loop 2, phase 1.
			if ((m_phaseLoop < 2) || (m_phaseState < 1)) {
				m_phaseState++;
				if (m_phaseState > 1) {
					m_phaseState = 0;
					m_phaseLoop++;
				}
				m_stunTime = 0;
				m_state = EnemyState.DEFAULT;
				m_originalMat.color = m_tintNormal;
				if (m_lockdown != null) m_lockdown.animation.Play("lockdownFadeOut");
				s_damageParticles.SendMessage("DeathBossFlinch", m_shadowBone.position);
				s_itemManager.forceSpawnTime(transform.position, 1);
				// The track advances each time a standing phase begins.
				if (m_phaseState == 1) ((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).AdvanceTrack();
			} else {
				m_state = EnemyState.DEAD;
				collider.enabled = false;
				bulletCatcherEnable(false);
				animation.Stop();
				animation.Play("death");
				if (m_lockdown != null) m_lockdown.animation.Play("lockdownFadeOut");
				s_damageParticles.SendMessage("DeathBoss", m_shadowBone.position);
				if (m_bodyMesh) {
					m_originalMat.color = m_tintNormal;
					m_originalMat.SetColor("_Indicator", Color.clear);
				}
				m_indicatorScript.setFadeState((int)FadeState.DEAD);
				if (GameObject.FindWithTag("spawnmanager")) GameObject.FindWithTag("spawnmanager").BroadcastMessage("smEnemyDeath", 1);
			}
		}
	}
	
	/// <summary>
	/// Damage fraction from 0 to 1 tints the indicator from blue to red and fills the part of the
	/// bar for the current phase. In loop 0, 75 of 150 gives (5 + 0.5) / 6 ≈ 0.92.
	/// </summary>
	public virtual void BallDamage() {
		float score = sumDamageRatios();
		score /= m_hitPointsBall;
		m_originalMat.SetColor("_Indicator", Color.Lerp(new Color(0.1f, 0.5f, 1f, 1f), new Color(1f, 0.1f, 0.1f, 1f), score));
		m_indicatorScript.setColor(Color.Lerp(new Color(0.1f, 0.5f, 1f, 1f), new Color(1f, 0.1f, 0.1f, 1f), score));
		
		float hpScore = CurrentPhase() + (1f - score);
		hpScore /= 6f;
		m_hudScript.SetBossHealth(hpScore);
	}

	/// <summary>
	/// Phases left after the current one: 5 at loop 0 phase 0, down to 0 at loop 2 phase 1.
	/// </summary>
	public override int CurrentPhase() {
		return ((2 - m_phaseLoop) * 2 + (1 - m_phaseState));
	}
	
	public override void FadeBullets() {
		base.FadeBullets();
		// Also removes every object tagged "burst", with one fade particle at each.
		GameObject[] projectileBursts = GameObject.FindGameObjectsWithTag("burst");
		foreach (GameObject projectile_ in projectileBursts) {
			m_fadeParticles.Emit(projectile_.transform.position, projectile_.transform.TransformPoint(Vector3.forward * 0.1f), 0.5f, 1f, Color.white);
			Object.Destroy(projectile_);
		}
	}
}
