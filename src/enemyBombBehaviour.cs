using UnityEngine;
using System.Collections;

/// <summary>
/// Bomb enemy that homes on the nearest targetable player and explodes on contact. With m_enemyMode
/// off it is driven through create and launch, burns a fuse after launch, and is not reported to
/// the spawn manager.
/// </summary>
public class enemyBombBehaviour : enemyBaseBehaviour
{
	public bool m_enemyMode = true;
	
	public float m_fuseTime = 6.0f;
	private float m_fuseTimer = 0;
	
	public Transform m_puffParticles;
	
	private float m_deathDelay = 0;
	
	// call regular awake stuff
	public override void Awake()
	{
		m_bulletCatcherAlign = false;
		base.Awake();
	}
	
	protected override void spawnSetup()
	{
		
		// set lockdown
		m_lockdownOffset = new Vector3(0, GetComponent<SphereCollider>().radius * transform.localScale.y * -1, 0);
		
		//set up score hover
		m_indicatorScript.setColor(new Color(0.1f,0.5f,1.0f,1.0f));
		m_indicatorScript.SetValue(m_enemyPoints);
		
		//set spawn position for initial spawn (this is also called on death)
		if (m_spawnType == spawnMethodType.instant)
		{
			// set height (for breaking out of ground)
			transform.position = transform.position = new Vector3(	transform.position.x,
																	transform.position.y + GetComponent<SphereCollider>().radius,
																	transform.position.z);
		}
		else if (m_spawnType == spawnMethodType.drop)
		{
			transform.position = transform.position = new Vector3(	transform.position.x,
																	transform.position.y + 4,
																	transform.position.z);
		}
		
		rigidbody.AddForce(transform.TransformDirection(Vector3.up) * -120);// pin to ground
		rigidbody.AddTorque(Vector3.up*10);
		
		m_state = EnemyState.DEFAULT;
		
		//aim towards closest player if spawning instantly
		if (m_spawnType == spawnMethodType.instant)
		{
			Transform target = null;
			// Squared distances are compared so no square root is taken per candidate. Starting at
			// Infinity lets the first targetable player always win.
			float dist = Mathf.Infinity;
			
			foreach(GameObject targetObj in s_playerTargets)
			{
				if (targetObj.GetComponent<cactus_behaviour>().getCharacterTargetable())
				{
					float newDist = (transform.position - targetObj.transform.position).sqrMagnitude;
					if (newDist < dist)
					{
						target = targetObj.transform;
						dist = newDist;
					}
				}
			}
			// When no player is targetable, no nudge is given.
			if (target != null)
				rigidbody.AddForce((target.position + new Vector3(0, 0.5f, 0) - transform.position).normalized*4, ForceMode.VelocityChange);
			
			m_indicatorScript.setFadeState((int)FadeState.DEFAULT);
		}
		else
		{
			m_indicatorScript.setFadeState((int)FadeState.SPAWNING);	
		}
		
		collider.isTrigger = false;// process collisions
		
		bulletCatcherEnable(true);
	}
	
	public override void UpdateDefault()
	{
		
		//pin to ground
		if (rigidbody.velocity.y <= 0)
		{
			// The pull applies only while level or falling, so upward bounces are not damped. It
			// adds 30 units/s of downward speed per second of frame time.
			rigidbody.AddForce(Vector3.up * -30 * Time.deltaTime, ForceMode.VelocityChange);
		}
		
		//move towards closest player
		Transform target = null;
		// -1 means no targetable player was found.
		int targetIndex = -1;
		float dist = Mathf.Infinity, newDist;

		for (int i = 0; i < s_playerTargets.Length; i++)
		{
			if (s_playerTargets[i].GetComponent<cactus_behaviour>().getCharacterTargetable())
			{
				newDist = (s_playerTargets[i].transform.position - transform.position).sqrMagnitude;
				if (newDist < dist)
				{
					targetIndex = i;
					dist = newDist;
				}
			}
		}
		if (targetIndex != -1)
		{
			target = s_playerTargets[targetIndex].transform;
		}
		
		if (target != null)
		{
			rigidbody.AddForce(Vector3.Normalize(target.position - transform.position) * 150 * Time.deltaTime);
			// auto detonate
			float dis = Vector3.Distance(target.position, transform.position);
			// Both conditions are needed: within 0.8 of the target and below height 0.5. A bomb
			// passing over a player's head does not go off.
			if (dis < 0.8f)
			{
				if (transform.position.y < 0.5f)
				{
					// explode
					int playerID = target.GetComponent<cactus_behaviour>().getPlayerID();
					// A -1 id becomes 4, which Die and DiePause treat as no credited player: no
					// kill score and no player id on the corpse.
					if (playerID == -1) playerID = 4;
					Die(playerID);
				}
			}
		}
		
		//fall below ground
		if (transform.position.y < -0.25f)
		{
			Die();
		}
		
		//check fuse
		if (!m_enemyMode)
		{
			// The fuse only burns outside enemy mode. launch sets its starting value.
			m_fuseTimer -= Time.deltaTime;
			if (m_fuseTimer < 0) Die ();
		}
	}
	
	public override void knockBack(Vector3 movement)
	{
		// The force is scaled by frame time and ignored outside DEFAULT.
		if (m_state == EnemyState.DEFAULT) //dont get knocked back whilst spawning or dying
			rigidbody.AddForce(movement * 100 * Time.deltaTime);
	}
	
	public override void stun(float stunLength)
	{
		//bomb will freeze in mid air if stunned - this isn't intentional, so just freeze it's velocity
		if (m_state == EnemyState.DEFAULT)
		{
			rigidbody.velocity = Vector3.zero;
			rigidbody.angularVelocity = Vector3.zero;
			base.stun(stunLength);
		}
	}
	
	protected override void Die(int _player)
	{
		//player
		if (m_state == EnemyState.SPAWNING || m_state == EnemyState.DEAD) return;
		// Invulnerability only protects in enemy mode. A fused bomb always goes off.
		if (m_invulnerable && m_enemyMode) return;
		
		m_state = EnemyState.DEAD;
	    // tell player gameManager object that this player has got a kill, thereby adding to their running score
		
		// animation and shake is handled in die pause
		
		if (_player < 4)
		{
            // first, add to last hit player score the kill value
			GameObject.FindWithTag("levelmanager").GetComponent<LevelManager>().addPlayerKill(_player, GetPoints ());
		}
		
        // now we have to do the same for anyone else who shared the damage
		
		int step = 0;
		// step is the player index into m_damageRatios. Only players 0-3 who did damage and are
		// not the killer get a kill worth 0 points.
		foreach (int ratio in m_damageRatios)
		{
			if (_player != step && ratio > 0 && step < 4)
			{
				// had damage of somt kind, so add to their score by giving them points for destroying a bomb
				GameObject.FindWithTag("levelmanager").GetComponent<LevelManager>().addPlayerKill(step, 0);
			}
			step ++;
		}
		
		m_originalMat.SetColor("_Indicator", new Color(1.0f,0.1f,0.1f,1.0f));
		m_indicatorScript.setColor(new Color(1.0f,0.1f,0.1f,1.0f));
		
		StartCoroutine(DiePause(_player));
	}
	
	protected virtual IEnumerator DiePause(int _player)
	{
			// time based on velocity
			float bombVelocity = rigidbody.velocity.magnitude;
			// Faster bombs linger longer. At 12 units/s the wait is (12-2)*0.02 = 0.2 s, before
			// the fixed 0.125 s.
			if (bombVelocity > 2f)
				yield return new WaitForSeconds((bombVelocity - 2f)*0.02f);
		
		// at least an eighth of a second to enjoy bomb
		yield return new WaitForSeconds(0.125f);
		
		while(m_deathDelay > 0)
		{
			yield return new WaitForFixedUpdate();
		}
		
		//notify spawn manager if enemy mode on
		if (m_enemyMode && GameObject.FindWithTag("spawnmanager"))
			GameObject.FindWithTag("spawnmanager").BroadcastMessage("smEnemyDeath", 1);
		
		//fade out lockdown
		if (m_lockdown != null)
		{
			m_lockdown.animation.Play("lockdownFadeOut");
		}
		
		if (m_enemyMode)
		{
			int layerMask = (1 << 9) | (1 << 11);
			// when dying, try drop an item (random but increased chance if carrying a skull)
			if (transform.position.y > 0 && Physics.Raycast(transform.position + new Vector3(0, 0.1f, 0), -Vector3.up, 10, layerMask))
				s_itemManager.spawnItem(transform.position, m_dropCount, true);
			else
				s_itemManager.spawnItem(transform.position, m_dropCount, false);
		}
		
		Transform corpse = Instantiate(m_corpsePrefab, transform.position, transform.rotation) as Transform;
		corpse.GetComponent<enemyCorpseBehaviour>().Setup(transform.parent, m_originalMat.color, m_indicatorScript.getOffscreenAlpha());
		
		//give score to player (and set corpse to belong to player UI element)
		if (_player != 4)
		{
			// The corpse gets a player id only when a player is credited.
			corpse.SendMessage("SetPlayerID",_player);
		}
		
		transform.parent = null;
		
		//clear damageratios
		clearDamageRatios();
		
		//reset material
		if (m_bodyMesh)
		{
			// Tint and indicator are reset to the spawn blue because the object is deactivated,
			// not destroyed, and can be reused.
			m_originalMat.color = m_tintNormal;
			m_originalMat.SetColor("_Indicator", new Color(0.1f,0.5f,1.0f,1.0f));
		}
		
		AudioController.Play(m_audioDeath, m_shadowBone.position, null);
		
		s_damageParticles.SendMessage("DeathShudder", 1);
		s_damageParticles.SendMessage("mineFlash", transform.position);
		
		gameObject.SetActive(false);
	}
	
	public virtual void create()
	{
		// The lockdown offset is the scaled sphere radius straight down from the centre.
		m_lockdownOffset = new Vector3(0, GetComponent<SphereCollider>().radius * transform.localScale.y * -1, 0); 
		
		// SPAWNING makes Die, knockBack and stun ignore the bomb and lets Flash swap materials
		// while it is held.
		m_state = EnemyState.SPAWNING;
		bulletCatcherEnable(false); 
		// The bomb is trigger and kinematic so it follows its parent without physics until launch.
		collider.isTrigger = true;
		rigidbody.isKinematic = true;
		
		if (!m_enemyMode)
		{
			m_puffParticles.particleEmitter.Emit(10);
			gameObject.SendMessage("CancelAnimation", null);
			gameObject.SendMessage("SetMorph", 0f);
		}
		
		//disable score hover
		m_indicatorScript.enabled = false;
		m_indicatorScript.setColor(new Color(0.1f,0.5f,1.0f,1.0f));
		m_indicatorScript.SetValue(m_enemyPoints);
	}
	
	public virtual void launch()
	{
		m_state = EnemyState.DEFAULT;
		
		m_bodyMesh.renderer.material = m_originalMat;
		
		// With the default 6 s the fuse lands between 5 and 7 s depending on Time.time, so mines
		// launched together do not burst at once.
		m_fuseTimer = m_fuseTime + Mathf.Sin(Time.time);
		
		transform.parent = null;
		bulletCatcherEnable(true);
		collider.isTrigger = false;
		rigidbody.isKinematic = false;
		
		m_indicatorScript.enabled = true;
		m_indicatorScript.setFadeState((int)FadeState.SPAWNING);
		
		//start flash
		if (!m_enemyMode)
		{
			gameObject.SendMessage("TriggerAnimation", null);
		}
		
		//puff
		float particleCount = 30;
		float size = 1;
		// 30 particles on a ring perpendicular to the local x axis, each moving at speed 3.
		for (int i = 0; i < particleCount; i++)
		{
			float angle = Random.value*Mathf.PI*2;
			float x = transform.TransformDirection(0, Mathf.Sin(angle), Mathf.Cos(angle)).x*3;
			float y = transform.TransformDirection(0, Mathf.Sin(angle), Mathf.Cos(angle)).y*3;
			float z = transform.TransformDirection(0, Mathf.Sin(angle), Mathf.Cos(angle)).z*3;
			
			m_puffParticles.particleEmitter.Emit(transform.position, new Vector3(x,y,z), Random.Range(0.1f, 0.4f), size, Color.white);
		}
		
		//add some horizontal force
		rigidbody.AddForce(transform.TransformDirection(Vector3.right) * -120);
	}
	
	public virtual void Flash(bool _flash)
	{
		// Flashing only shows while held. After launch the original material stays.
		if (m_state == EnemyState.SPAWNING)
		{
			if (_flash)
				m_bodyMesh.renderer.material = m_damageFlashMat;
			else
				m_bodyMesh.renderer.material = m_originalMat;
		}
	}
}
