/*
 * An enemy that walks toward the nearest reachable player, loads two pooled mines into its hands,
 * and throws them once it faces the target. Awake builds a fixed pool of inactive mine instances.
 * loadBombs claims two inactive ones, attaches them to the right and left bomb bones, and stores
 * their pool indices in m_mineRight and m_mineLeft; launchBombs sends "launch" to each and clears
 * those indices. UpdateDefault chooses each frame between moving, loading and launching, with
 * m_attackDelayValue as the cooldown. Die hides any mine that still has a parent.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class enemyBomberBehaviour : enemyMoveBehaviour
{
	/// <summary>
	/// Pool index of the mine held in each hand, or -1 when that hand is empty. launchBombs indexes
	/// the pool with both, so it is only started when both are set.
	/// </summary>
	private int m_mineLeft = -1;
	private int m_mineRight = -1;
	
	public Transform m_minePrefab;
	public int m_mineCount = 4;
	private Transform[] m_minePool;

	public override void Awake()
	{
		base.Awake();
		if (m_minePrefab)
		{
			// Every instance starts inactive, so loadBombs can find free mines by their active
			// flag. A volley needs two, so with m_mineCount below 2 loading never succeeds.
			m_minePool = new Transform[m_mineCount];
			for (var i = 0; i < m_minePool.Length; i++)
			{
				m_minePool[i] = (Transform)GameObject.Instantiate(m_minePrefab);
				m_minePool[i].gameObject.SetActive(false);
			}
		}
	}
	
	protected override void spawnSetup()
	{
		base.spawnSetup();
		// Clearing the cooldown lets the bomber start loading as soon as it spawns.
		m_attackDelayValue = 0;
		if (m_spawnType == spawnMethodType.drop)
		{
			Vector3 angles = transform.eulerAngles;
			angles.y = m_wantedAngle;
			transform.eulerAngles = angles;
			animation.Play("spawn_drop");
			AudioController.Play(m_audioSpawn, m_shadowBone);
		}
	}
	
	public override void UpdateSpawn()
	{
		// The spawn ends during the last 0.2 s of spawn_drop. For a 1.0 s clip the handoff happens
		// at 0.8 s, into STUN if a stun was applied during the drop.
		if (animation["spawn_drop"].time > (animation["spawn_drop"].length - 0.2f))
		{
			if (m_stunTime == 0)
				m_state = EnemyState.DEFAULT;
			else
				m_state = EnemyState.STUN;
			collider.enabled = true;
			bulletCatcherEnable(true);
			animation.CrossFade("idle", 0.2f);
		}
		else
		{
			// Past 0.3 s into the drop the bomber can already be hit while it lands.
			if (animation.IsPlaying("spawn_drop") && !(animation["spawn_drop"].time <= 0.3f))
			{
				collider.enabled = true;
				bulletCatcherEnable(true);
			}
		}
		// Velocity is pinned at zero for the whole spawn, so physics cannot shift the body during
		// the drop.
		rigidbody.velocity = Vector3.zero;
	}
	
	public override void Update()
	{
		base.Update();
		// Each held mine mirrors the body's current damage flash every frame.
		if (m_mineLeft != -1)
			m_minePool[m_mineLeft].SendMessage("Flash", m_damageFlash);
		if (m_mineRight != -1)
			m_minePool[m_mineRight].SendMessage("Flash", m_damageFlash);
	}
	
	public override void UpdateDefault()
	{
		// Velocity measured from the actual change in position; below, it decides whether the walk
		// animation plays.
		var navVelocity = ((transform.position - m_lastUpdatePosition) / Time.deltaTime);
		m_lastUpdatePosition = transform.position;
		Transform target = null;
		var closestIndex = -1;
		var smallestDistance = Mathf.Infinity;
		var distance = 0.0f;
		var layerMask = 2560;
		RaycastHit hitTarget = new RaycastHit();
		
		// Keeps the targetable player with the smallest squared distance whose line of sight, 0.5
		// units above the ground and against layer mask 2560, is unobstructed.
		for (var i = 0; i < s_playerTargets.Length; ++i)
		{
			var playerTarget = s_playerTargets[i].GetComponent<cactus_behaviour>();
			if (playerTarget.getCharacterTargetable() && !Physics.Linecast(transform.position + (new Vector3(0, 0.5f, 0)), s_playerTargets[i].transform.position + (new Vector3(0, 0.5f, 0)), out hitTarget, layerMask))
			{
				distance = (s_playerTargets[i].transform.position - transform.position).sqrMagnitude;
				if (distance < smallestDistance)
				{
					closestIndex = i;
					smallestDistance = distance;
				}
			}
		}
		
		if (closestIndex != -1)
		{
			target = s_playerTargets[closestIndex].transform;
			m_wantedAngle = (Mathf.Atan2(target.position.x - transform.position.x, target.position.z - transform.position.z) * Mathf.Rad2Deg);
		}
		
		Vector3 newVelocity = Vector3.zero;
		// While load or launch plays, newVelocity stays zero, but the bomber still turns toward
		// m_wantedAngle below.
		if (!animation.IsPlaying("load") && !animation.IsPlaying("launch"))
		{
			if (target != null)
			{
				// smallestDistance is squared, so the bomber stops advancing within about 1.58
				// units.
				if (smallestDistance > 2.5f)
					newVelocity = transform.TransformDirection(Vector3.forward) * m_moveSpeed;
				// With both hands loaded it launches only within 20 degrees of the target bearing;
				// otherwise it loads. Either coroutine starts its animation at once, which keeps
				// this branch closed on the following frames.
				if (m_attackDelayValue <= 0)
				{
					if (m_mineLeft != -1 && m_mineRight != -1)
					{
						if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, m_wantedAngle)) < 20)
							StartCoroutine(launchBombs());
					}
					else
						StartCoroutine(loadBombs());
				}
				else
					m_attackDelayValue -= Time.deltaTime;
			}
			else
			{
				Vector3 pathGoal = new Vector3();
				if (s_pathScript != null)
					pathGoal = s_pathScript.GetGoal(transform.position);
				else
					pathGoal = new Vector3(0, -1, 0);
		
				// A negative y means no path goal, so the bomber stands still.
				if (pathGoal.y >= 0)
				{
					m_wantedAngle = (Mathf.Atan2(pathGoal.x - transform.position.x, pathGoal.z - transform.position.z) * Mathf.Rad2Deg);
					newVelocity = transform.TransformDirection(Vector3.forward) * m_moveSpeed;
				}
			}

			if (!animation.IsPlaying("load") && !animation.IsPlaying("launch"))
			{
				var localNavVelocity = transform.InverseTransformDirection(navVelocity).z;
				// It walks when moving forward faster than 0.1 units/s. Otherwise it plays turn,
				// reversed when the angle delta is above 10 degrees.
				if (localNavVelocity > 0.1f)
				animation.CrossFade("walk");
				else
					if (Mathf.DeltaAngle(transform.eulerAngles.y, m_wantedAngle) > 10)
				{
					animation["turn"].speed = -1;
					animation.CrossFade("turn");
				}
				else
					if (Mathf.DeltaAngle(transform.eulerAngles.y, m_wantedAngle) < -10)
				{
					animation["turn"].speed = 1;
					animation.CrossFade("turn");
				}
				else
					animation.CrossFade("idle");
			}
		}
		
		var newAngle = Mathf.MoveTowardsAngle(transform.eulerAngles.y, m_wantedAngle, m_turnAccel * Time.deltaTime);
		Vector3 angles = transform.eulerAngles;
		angles.y = newAngle;
		transform.eulerAngles = angles;
		// Knockback blends in with weight force * 0.5 and decays by one per second. With force 1
		// it starts as a half-and-half blend and fades to plain movement after 1 s.
		if (m_knockbackForce > 0)
		{
			rigidbody.velocity = Vector3.Lerp(newVelocity, m_knockbackVelocity, m_knockbackForce * 0.5f);
			m_knockbackForce -= Time.deltaTime;
			if (m_knockbackForce < 0)
				m_knockbackForce = 0;
		}
		else
			rigidbody.velocity = newVelocity;
	}
	
	public override void UpdateStunAnimation()
	{
		if (!animation.IsPlaying("lock") && !animation.IsPlaying("lockdown"))
			animation.CrossFade("lock", 0.1f);
		else
			if (animation.IsPlaying("lock") && !(animation["lock"].time <= (animation["lock"].length - 0.1f)))
			animation.CrossFade("lockdown", 0.15f);
	}
	
	private IEnumerator loadBombs()
	{
		if (m_minePrefab != null)
		{
			// Mines still held go back to the pool first, so every reload starts with both hands
			// empty.
			if (m_mineRight != -1)
			{
				m_minePool[m_mineRight].gameObject.SetActive(false);
				m_minePool[m_mineRight].parent = null;
				m_mineRight = -1;
			}
			if (m_mineLeft != -1)
			{
				m_minePool[m_mineLeft].gameObject.SetActive(false);
				m_minePool[m_mineLeft].parent = null;
				m_mineLeft = -1;
			}
			var i = 0;
			var leftMine = -1;
			var rightMine = -1;
			// The first inactive entry becomes the left mine and the second the right. Mines that
			// are still active are skipped.
			for (;i < m_minePool.Length && (leftMine == -1 || rightMine == -1);i++)
				if (!m_minePool[i].gameObject.activeInHierarchy)
				if (leftMine == -1)
					leftMine = i;
				else
					rightMine = i;
			if (leftMine == -1 || rightMine == -1)
				yield break;
			animation.CrossFade("load");
			yield return new WaitForSeconds(0.5f);
			// A hand is filled only while the bomber is still in DEFAULT and still playing load.
			// If the load is interrupted, a hand may stay empty, and the next load clears the
			// partial pair.
			if (m_state == EnemyState.DEFAULT && animation.IsPlaying("load"))
			{
				m_mineRight = rightMine;
				Transform rightSocket = transform.Find("bomberBip/bomberBip Pelvis/bomberBip Spine/bomberBip Spine1/bomberBip R Clavicle/bomberBip R UpperArm/bomberBip R Forearm/bomberBip R Bomb");
				m_minePool[m_mineRight].parent = rightSocket;
				m_minePool[m_mineRight].localPosition = Vector3.zero;
				m_minePool[m_mineRight].localRotation = Quaternion.identity;
				m_minePool[m_mineRight].gameObject.SetActive(true);
				m_minePool[m_mineRight].SendMessage("create");
				yield return new WaitForSeconds(0.5f);
			}
			if (m_state == EnemyState.DEFAULT && animation.IsPlaying("load"))
			{
				m_mineLeft = leftMine;
				Transform leftSocket = transform.Find("bomberBip/bomberBip Pelvis/bomberBip Spine/bomberBip Spine1/bomberBip L Clavicle/bomberBip L UpperArm/bomberBip L Forearm/bomberBip L Bomb");
				m_minePool[m_mineLeft].parent = leftSocket;
				m_minePool[m_mineLeft].localPosition = Vector3.zero;
				m_minePool[m_mineLeft].localRotation = Quaternion.identity;
				m_minePool[m_mineLeft].gameObject.SetActive(true);
				m_minePool[m_mineLeft].SendMessage("create");
				// Waits out the rest of the clip less 0.2 s, so the idle crossfade overlaps the
				// clip's end.
				yield return new WaitForSeconds(animation["load"].clip.length - animation["load"].time - 0.2f);
			}
			if (m_state == EnemyState.DEFAULT && animation.IsPlaying("load"))
				animation.CrossFade("idle", 0.2f);
			// Sets a 0.5 s pause before the launch check, even after an interrupted load.
			m_attackDelayValue = 0.5f;
		}
	}
	
	private IEnumerator launchBombs()
	{
		animation.CrossFade("launch");
		// The right mine is released 0.4666 s in and the left 0.2333 s later. Only the second
		// throw sets the full m_attackDelay cooldown; if launch is interrupted, the unthrown
		// indices stay set.
		yield return new WaitForSeconds(0.4666f);
		if (animation.IsPlaying("launch"))
		{
			m_minePool[m_mineRight].SendMessage("launch");
			m_mineRight = -1;
			yield return new WaitForSeconds(0.2333f);
		}
		if (animation.IsPlaying("launch"))
		{
			m_minePool[m_mineLeft].SendMessage("launch");
			m_mineLeft = -1;
			m_attackDelayValue = m_attackDelay;
			yield return new WaitForSeconds(animation["launch"].clip.length - animation["launch"].time - 0.2f);
		}
		if (animation.IsPlaying("launch"))
			animation.CrossFade("idle", 0.2f);
	}
	
	public override void Damage()
	{
		// Being damaged clears the cooldown so the bomber can act again right away.
		m_attackDelayValue = 0;
		base.Damage();
	}
	
	protected override void Die(int _player)
	{
		// Clearing the indices first stops Update from flashing mines after death. Only mines that
		// still have a parent are detached and hidden.
		m_mineLeft = -1;
		m_mineRight = -1;
		if (m_minePool != null)
		foreach (Transform mine in m_minePool)
			if (mine.parent != null)
		{
			mine.parent = null;
			mine.gameObject.SetActive(false);
		}
		base.Die(_player);
	}
}
