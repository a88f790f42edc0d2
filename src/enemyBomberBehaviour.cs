using UnityEngine;
using System.Collections;

[System.Serializable]
public class enemyBomberBehaviour : enemyMoveBehaviour
{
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
		m_attackDelayValue = 0;
		if (m_spawnType == spawnMethodType.drop)
		{
			Vector3 __angles__ = transform.eulerAngles;
			__angles__.y = m_wantedAngle;
			transform.eulerAngles = __angles__;
			animation.Play("spawn_drop");
			AudioController.Play(m_audioSpawn, m_shadowBone);
		}
	}
	
	public override void UpdateSpawn()
	{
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
			if (animation.IsPlaying("spawn_drop") && !(animation["spawn_drop"].time <= 0.3f))
			{
				collider.enabled = true;
				bulletCatcherEnable(true);
			}
		}
		rigidbody.velocity = Vector3.zero;
	}
	
	public override void Update()
	{
		base.Update();
		if (m_mineLeft != -1)
			m_minePool[m_mineLeft].SendMessage("Flash", m_damageFlash);
		if (m_mineRight != -1)
			m_minePool[m_mineRight].SendMessage("Flash", m_damageFlash);
	}
	
	public override void UpdateDefault()
	{
		var __navVelocity__ = ((transform.position - m_lastUpdatePosition) / Time.deltaTime);
		m_lastUpdatePosition = transform.position;
		Transform __target__ = null;
		var __best_i__ = -1;
		var __smallestDistance__ = Mathf.Infinity;
		var __distance__ = 0.0f;
		var __layerMask__ = 2560;
		RaycastHit __hitTarget__ = new RaycastHit();
		
		for (var i = 0; i < s_playerTargets.Length; ++i)
		{
			var __playerTarget__ = s_playerTargets[i].GetComponent<cactus_behaviour>();
			if (__playerTarget__.getCharacterTargetable() && !Physics.Linecast(transform.position + (new Vector3(0, 0.5f, 0)), s_playerTargets[i].transform.position + (new Vector3(0, 0.5f, 0)), out __hitTarget__, __layerMask__))
			{
				__distance__ = (s_playerTargets[i].transform.position - transform.position).sqrMagnitude;
				if (__distance__ < __smallestDistance__)
				{
					__best_i__ = i;
					__smallestDistance__ = __distance__;
				}
			}
		}
		
		if (__best_i__ != -1)
		{
			__target__ = s_playerTargets[__best_i__].transform;
			m_wantedAngle = (Mathf.Atan2(__target__.position.x - transform.position.x, __target__.position.z - transform.position.z) * Mathf.Rad2Deg);
		}
		
		Vector3 __newVelocity__ = Vector3.zero;
		if (!animation.IsPlaying("load") && !animation.IsPlaying("launch"))
		{
			if (__target__ != null)
			{
				if (__smallestDistance__ > 2.5f)
					__newVelocity__ = transform.TransformDirection(Vector3.forward) * m_moveSpeed;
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
				Vector3 __target__2 = new Vector3();
				if (s_pathScript != null)
					__target__2 = s_pathScript.GetGoal(transform.position);
				else
					__target__2 = new Vector3(0, -1, 0);
		
				if (__target__2.y >= 0)
				{
					m_wantedAngle = (Mathf.Atan2(__target__2.x - transform.position.x, __target__2.z - transform.position.z) * Mathf.Rad2Deg);
					__newVelocity__ = transform.TransformDirection(Vector3.forward) * m_moveSpeed;
				}
			}

			if (!animation.IsPlaying("load") && !animation.IsPlaying("launch"))
			{
				var __localNavVelocity__ = transform.InverseTransformDirection(__navVelocity__).z;
				if (__localNavVelocity__ > 0.1f)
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
		
		var __newAngle__ = Mathf.MoveTowardsAngle(transform.eulerAngles.y, m_wantedAngle, m_turnAccel * Time.deltaTime);
		Vector3 __angles__ = transform.eulerAngles;
		__angles__.y = __newAngle__;
		transform.eulerAngles = __angles__;
		if (m_knockbackForce > 0)
		{
			rigidbody.velocity = Vector3.Lerp(__newVelocity__, m_knockbackVelocity, m_knockbackForce * 0.5f);
			m_knockbackForce -= Time.deltaTime;
			if (m_knockbackForce < 0)
				m_knockbackForce = 0;
		}
		else
			rigidbody.velocity = __newVelocity__;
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
			var p = -1;
			var l = -1;
			for (;i < m_minePool.Length && (p == -1 || l == -1);i++)
				if (!m_minePool[i].gameObject.activeInHierarchy)
				if (p == -1)
					p = i;
				else
					l = i;
			if (p == -1 || l == -1)
				yield break;
			animation.CrossFade("load");
			yield return new WaitForSeconds(0.5f);
			if (m_state == EnemyState.DEFAULT && animation.IsPlaying("load"))
			{
				m_mineRight = l;
				Transform __socket__ = transform.Find("bomberBip/bomberBip Pelvis/bomberBip Spine/bomberBip Spine1/bomberBip R Clavicle/bomberBip R UpperArm/bomberBip R Forearm/bomberBip R Bomb");
				m_minePool[m_mineRight].parent = __socket__;
				m_minePool[m_mineRight].localPosition = Vector3.zero;
				m_minePool[m_mineRight].localRotation = Quaternion.identity;
				m_minePool[m_mineRight].gameObject.SetActive(true);
				m_minePool[m_mineRight].SendMessage("create");
				yield return new WaitForSeconds(0.5f);
			}
			if (m_state == EnemyState.DEFAULT && animation.IsPlaying("load"))
			{
				m_mineLeft = p;
				Transform __socket2__ = transform.Find("bomberBip/bomberBip Pelvis/bomberBip Spine/bomberBip Spine1/bomberBip L Clavicle/bomberBip L UpperArm/bomberBip L Forearm/bomberBip L Bomb");
				m_minePool[m_mineLeft].parent = __socket2__;
				m_minePool[m_mineLeft].localPosition = Vector3.zero;
				m_minePool[m_mineLeft].localRotation = Quaternion.identity;
				m_minePool[m_mineLeft].gameObject.SetActive(true);
				m_minePool[m_mineLeft].SendMessage("create");
				yield return new WaitForSeconds(animation["load"].clip.length - animation["load"].time - 0.2f);
			}
			if (m_state == EnemyState.DEFAULT && animation.IsPlaying("load"))
				animation.CrossFade("idle", 0.2f);
			m_attackDelayValue = 0.5f;
		}
	}
	
	private IEnumerator launchBombs()
	{
		animation.CrossFade("launch");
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
		m_attackDelayValue = 0;
		base.Damage();
	}
	
	protected override void Die(int _player)
	{
		m_mineLeft = -1;
		m_mineRight = -1;
		if (m_minePool != null)
		foreach (Transform a in m_minePool)
			if (a.parent != null)
		{
			a.parent = null;
			a.gameObject.SetActive(false);
		}
		base.Die(_player);
	}
}
