/*
 * Awake caches scene objects in static fields shared by all enemies and registers this script with
 * every bullet catcher in m_bulletCatcherGroup. setSpawnType runs the spawn setup, and Update
 * dispatches to per-state methods that subclasses override. Hits come through the catchers, add to
 * a per-player damage tally, and either queue a material flash or call Die once the tally reaches
 * m_hitPoints. A stun doubles incoming damage, tints the material and drives a lockdown prefab
 * until its timer runs out. Die credits kills, spawns items and a corpse, resets damage and tint,
 * and deactivates the object.
 */
using UnityEngine;

[System.Serializable]
public class enemyBaseBehaviour : MonoBehaviour {
	#region Variables:
	//State
	protected EnemyState m_state = EnemyState.DEFAULT;
	/// <summary>
	/// When true, Die returns at once. Because the damage sum has then reached m_hitPoints, later
	/// hits are ignored too and the enemy stays active.
	/// </summary>
	protected bool m_invulnerable = false;
	
	//Needs to be Static to save time:
	[System.NonSerialized]
	protected static GameObject[] s_playerTargets;
	[System.NonSerialized]
	protected static ParticleEmitter s_weaponParticles;
	[System.NonSerialized]
	protected static ParticleEmitter s_weaponAccelParticles;
	[System.NonSerialized]
	protected static ParticleEmitter s_weaponFlashParticles;
	[System.NonSerialized]
	protected static damageParticlesBehaviour s_damageParticles;
	[System.NonSerialized]
	protected static itemSpawnBehaviour s_itemManager;
	protected indicatorBehaviour m_indicatorScript;
	
	protected float m_sfxVolume;
	
	//Bullet Tools:
	public Renderer m_bodyMesh;
	public Transform m_shadowBone;
	public Transform m_bulletCatcherGroup;
	protected bool m_bulletCatcherEnabled = false;
	protected bool m_bulletCatcherAlign = true;
	protected bool m_bulletCatcherRotate = true;
	
	//Death:
	public Transform m_corpsePrefab;
	
	//Damage & Hitpoint Management:
	public int m_hitPoints = 40;
	[System.NonSerialized]
	protected static Color s_tintStun = new Color(0.0f, 0.0f, 0.5f, 1.0f); //Dark Blue
	/// <summary>
	/// Five slots: indices 0-3 are players, and index 4 collects hits with no known player;
	/// allocated in Awake.
	/// </summary>
	protected int[] m_damageRatios;//Damage done from each player vs total hitPoints;
	public int m_enemyPoints = 100;
	public int m_dropCount = 1;
	
	//Damage Visuals:
	public Material m_damageFlashMat;
	protected Material m_originalMat;
	protected bool m_damageFlash = false;
	/// <summary>
	/// The queue counts pending flashes, capped at m_damageFlashMax. Each flash shows
	/// m_damageFlashMat for m_damageFlashTimeOn seconds, then the original material for
	/// m_damageFlashTimeOff.
	/// </summary>
	protected int m_damageFlashQueue = 0;
	protected float m_damageFlashTimer = 0;
	protected int m_damageFlashMax = 2;
	protected float m_damageFlashTimeOn = 0.0333f;
	protected float m_damageFlashTimeOff = 0.01666f;
	
	//Spawn
	protected spawnMethodType m_spawnType = spawnMethodType.drop;

	
	//Lockdown:
	public Transform m_lockdownPrefab;
	protected Transform m_lockdown;
	protected Vector3 m_lockdownOffset = Vector3.zero;//This is applied to the prefab when spawned to ensure it's in the right position(in the air)
	/// <summary>
	/// Seconds of stun left, 0 when not stunned; also used directly as a lerp factor for the tint
	/// and divided by 5 for the lockdown mask.
	/// </summary>
	protected float m_stunTime = 0;
	protected Color m_tintNormal;
	
	//Attacking:
	public float m_attackDelay = 0.5f;
	protected float m_attackDelayValue;
	
	//Audio:
	public string m_audioSpawn;
	public string m_audioDeath="EnemyDeathGeneric";
	#endregion
	
	#region MonoBehaviour:
	//Internal Functions:
	public virtual void Awake () {
		Connections();
		// The flash swaps the renderer between this material and m_damageFlashMat, and tint and
		// indicator colours are written to it.
		m_originalMat = m_bodyMesh.material;
		m_tintNormal = m_bodyMesh.material.color;
		// Every child of m_bulletCatcherGroup must carry a bulletCatcherBehaviour, which then
		// forwards its hits to this script.
		foreach(Transform bullet in m_bulletCatcherGroup)
			((bulletCatcherBehaviour)bullet.GetComponent(typeof(bulletCatcherBehaviour))).registerEnemyScript(this);
		m_damageRatios = new int[5];
		m_sfxVolume = GameManager.getVolumeSFX();
	}
	
	protected virtual	void Connections () {
		// Every enemy's Awake reassigns these statics, and each named object must exist in the
		// scene or the lookup throws.
		s_playerTargets = GameObject.FindGameObjectsWithTag("player");
		s_weaponParticles = GameObject.Find("enemyBulletParticles").particleEmitter;
		s_weaponAccelParticles = GameObject.Find("enemyBulletAccelParticles").particleEmitter;
		s_weaponFlashParticles = GameObject.Find("enemyBulletMuzzleFlash").particleEmitter;
		s_damageParticles = (damageParticlesBehaviour)GameObject.Find("damageParticles").GetComponent(typeof(damageParticlesBehaviour));
		s_itemManager = (itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour));
		m_indicatorScript = (indicatorBehaviour)GetComponent(typeof(indicatorBehaviour));
	}
	
	/// <summary>
	/// Called through setSpawnType; it resets the indicator and attack delay. It then either enters
	/// DEFAULT with the collider and catchers on, or SPAWNING with both off until something
	/// re-enables them.
	/// </summary>
	protected virtual	void spawnSetup () {
		//all enemies start with a spawn animation this function contains this setup:
		
		//Setup Defaults:
		m_attackDelayValue = m_attackDelay;
		m_indicatorScript.setColor(new Color(0.1f, 0.5f, 1.0f, 1));
		m_indicatorScript.SetValue(m_enemyPoints);
		animation["idle"].weight = 1;	//Generic Idle
		animation.Stop();
		
		if(m_spawnType == spawnMethodType.instant) {
			m_state = EnemyState.DEFAULT;
			m_indicatorScript.setFadeState((int)FadeState.DEFAULT);
			collider.enabled = true;
			bulletCatcherEnable(true);
		}
		else {
			m_state = EnemyState.SPAWNING;
			m_indicatorScript.setFadeState((int)FadeState.SPAWNING);
			collider.enabled = false;
			bulletCatcherEnable(false);//We disable the bulletCatcher on spawn since enemies are sometimes spawned inside the player(inside the collider) so they become invulnerable until they move out
		}
		//Specific enemies should override this.
	}
	
	/// <summary>
	/// Empty here, so an enemy in SPAWNING does nothing per frame unless a subclass overrides this.
	/// </summary>
	public virtual	void UpdateSpawn () {
	}
	
	public virtual	void UpdateDefault () {
		//Specific enemies should override this.
	}
	
	/// <summary>
	/// Because m_stunTime is the Lerp factor, the tint stays fully stunned while over a second
	/// remains and fades back to normal during the last second.
	/// </summary>
	public virtual	void UpdateStun () {
		UpdateStunAnimation();
		m_stunTime -= Time.deltaTime;
		
		//Stun Tint
		m_originalMat.color = Color.Lerp(m_tintNormal, s_tintStun, m_stunTime);
		
		//Lockdown Tool
		if(m_lockdown) {
			m_lockdown.position = transform.position + m_lockdownOffset;
			// The mask offset is 1 - stun/5: with 5 s left it is 0, with 2.5 s left 0.5, reaching
			// 1 as the stun ends.
			m_lockdown.renderer.material.SetTextureOffset("_MaskTex", new Vector2(1.0f - m_stunTime / 5, 0));
			var temp = m_lockdown.eulerAngles; temp.y = m_lockdown.eulerAngles.y - Time.deltaTime * 20; m_lockdown.eulerAngles = temp;
			if(m_stunTime < 1 && !m_lockdown.animation.IsPlaying("lockdownFadeOut"))
				m_lockdown.animation.Play("lockdownFadeOut");
		}
		
		// The lockdown clip is blended out over 0.3 s; the lockdown instance is kept and reused by
		// the next stun.
		if(m_stunTime <= 0) {
			m_stunTime = 0;
			m_state = EnemyState.DEFAULT;
			if(animation)
				animation.Blend("lockdown", 0, 0.3f);
		}
	}
	
	public virtual	void UpdateStunAnimation() {
		if(animation)
			animation.CrossFade("lockdown", 0.15f);
	}
	
	public virtual void Update () {
		// Nothing, including the damage flash, advances while time is paused.
		if(Time.timeScale != 0) {
			//State:
			switch(m_state) {
			case EnemyState.SPAWNING:
				UpdateSpawn();
				break;
			case EnemyState.DEFAULT:
				UpdateDefault();
				break;
			case EnemyState.STUN:
				UpdateStun();
				break;
			}
			
			//Bullet Path error fix:
			if(m_bulletCatcherAlign && m_bulletCatcherGroup) {
				m_bulletCatcherGroup.position = new Vector3(m_shadowBone.position.x, 0, m_shadowBone.position.z);
				if(!m_bulletCatcherRotate)
					m_bulletCatcherGroup.rotation = Quaternion.identity;
			}
		
			//Damage Visuals
			if(m_damageFlash || m_damageFlashTimer > 0 || m_damageFlashQueue > 0) {
				m_damageFlashTimer -= Time.deltaTime;
				if(m_damageFlashTimer <= 0) {
					if(m_damageFlash) {
						m_damageFlash = false;
						m_damageFlashTimer += m_damageFlashTimeOff;
						m_bodyMesh.renderer.material = m_originalMat;
					}
					else if(m_damageFlashQueue > 0) {
						m_damageFlashQueue = Mathf.Max(0, (m_damageFlashQueue - 1));
						m_damageFlash = true;
						m_damageFlashTimer += m_damageFlashTimeOn;
						m_bodyMesh.renderer.material = m_damageFlashMat;
					} else
						m_damageFlashTimer = 0;
				}
			}
		}
	}

	//External Functions:
	public virtual	void setSpawnType (spawnMethodType _value) {
		m_spawnType = _value;
		spawnSetup();
	}
	
	//Damage:
	public virtual	void knockBack (Vector3 _movement) {
		//Used soley by enemies that can be knocked back
	}
	
	/// <summary>
	/// From DEFAULT this enters STUN, while SPAWNING keeps its state and only gets the tint and
	/// lockdown. Stuns don't stack: a 2 s stun during 3 s remaining leaves 3 s.
	/// </summary>
	public virtual	void stun (float _stunLength) {
		//Only request a state switch if the state is DEFAULT
		if(m_state == EnemyState.DEFAULT)
			m_state = EnemyState.STUN;
		else if(m_state == EnemyState.SPAWNING) {
			m_originalMat.color = s_tintStun;
		}
		
		//Lockdown:
		if(m_state == EnemyState.STUN || m_state == EnemyState.SPAWNING) {
			// One lockdown instance is created per enemy and reused; if under 1 s of stun remains,
			// its default clip is crossfaded back in to restart the effect.
			if(m_lockdown == null) {
				m_lockdown = (Transform)Instantiate(m_lockdownPrefab);
			} else if(m_stunTime < 1) {
				//re-enable/start effect
				m_lockdown.animation.CrossFade(m_lockdown.animation.clip.name, 0.1f);
			}		
			m_lockdown.position = transform.position + m_lockdownOffset;
		}
		//Only set the stun time if it is going to be longer than any already existing stuns:
		if(_stunLength > m_stunTime)
			m_stunTime = _stunLength;
	}
	
	public virtual	void ParticleCollision (GameObject other) {//Called from bulletCatcher when getting hit from player bullets, then BullCaster.OnParticleCollision
		//Exit if not alive
		if(m_bulletCatcherEnabled && sumDamageRatios() < m_hitPoints) {
			//Get Bullet Source:
			var playerID = 4;
			// Bullets without a bullet_id_behaviour, or with player ID -1, are credited to slot 4,
			// which Die never rewards.
			if((bullet_id_behaviour)other.GetComponent(typeof(bullet_id_behaviour))) {
				playerID = ((bullet_id_behaviour)other.GetComponent(typeof(bullet_id_behaviour))).getPlayerID();
				if(playerID == -1)
					playerID = 4;
			}
			
			//Damage:
			m_damageRatios[playerID] += StunDamage(1);
			
			//Death:
			if(sumDamageRatios() >= m_hitPoints)
				Die(playerID);
			else {
				//Visual feedback of damage:
				Damage();
			}
		}
	}
	
	/// <summary>
	/// Unlike ParticleCollision this skips the m_bulletCatcherEnabled check. The cannonball
	/// computes damage from the stun-adjusted remaining health, the points and the position, and
	/// the damage is doubled again while stunned.
	/// </summary>
	public virtual	void cannonballHit (cannonballBehaviour _cannonballScript) {//Called from bulletCatcher when getting hit from cannonball
		if(sumDamageRatios() < m_hitPoints) {
			var playerID = _cannonballScript.getPlayerID();
			var damage = _cannonballScript.evaulateDamage(GetStunHitPoints(), m_enemyPoints, transform.position);
			
			//Damage:
			m_damageRatios[playerID] += StunDamage(damage);
			
			//Death:
			if(sumDamageRatios() >= m_hitPoints)
				Die(playerID);
			else {
				//Visual feedback of damage:
				Damage();
			}
		}
	}
	
	/// <summary>
	/// Doubles damage while any stun time remains: 3 becomes 6.
	/// </summary>
	public virtual	int StunDamage (int _damage) {
		return m_stunTime <= 0 ? _damage : _damage * 2;
	}

	/// <summary>
	/// While stunned, remaining health is halved and rounded up to match the doubled damage: 40 hit
	/// points with 15 taken gives 25, or 13 when stunned.
	/// </summary>
	public virtual	int GetStunHitPoints () {
		if(m_stunTime == 0)
			return m_hitPoints - sumDamageRatios();
		float healthLeft = m_hitPoints - sumDamageRatios();
		return Mathf.CeilToInt(healthLeft * 0.5f);
	}
	
	public virtual	int GetPoints () {
		return m_enemyPoints;
	}
	
	public virtual	void Damage () {//Called by the above functions:
		// The fraction of health taken blends the indicator from blue to red: 10 of 40 gives 0.25.
		float maxRatio = sumDamageRatios();
		maxRatio /= m_hitPoints;
		s_damageParticles.SendMessage("Damage", m_shadowBone.position);
		m_originalMat.SetColor("_Indicator", Color.Lerp(new Color(0.1f, 0.5f, 1.0f, 1), new Color(1.0f, 0.1f, 0.1f, 1.0f), maxRatio));
		m_indicatorScript.setColor(Color.Lerp(new Color(0.1f, 0.5f, 1.0f, 1), new Color(1.0f, 0.1f, 0.1f, 1.0f), maxRatio));
		// With no flash cycle running a flash starts now; otherwise one more is queued, up to
		// m_damageFlashMax.
		if(!m_damageFlash && m_damageFlashQueue == 0 && m_damageFlashTimer == 0) {
			m_damageFlash = true;
			m_damageFlashTimer = m_damageFlashTimeOn;
			m_bodyMesh.renderer.material = m_damageFlashMat;
		} else
			m_damageFlashQueue = Mathf.Min(m_damageFlashMax, m_damageFlashQueue + 1);
	}
	
	public virtual void Die () {
		Die(4);
	}
	
	protected virtual	void Die (int _player) {//called by the above Die function:
		if(m_invulnerable)
			return;
		// The killing player (0-3) gets the enemy's points; each other player slot that dealt
		// damage gets a kill worth 0.
		if(_player <= 3)
			((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).addPlayerKill(_player, GetPoints());
		var i = 0;
		foreach(var ratio in m_damageRatios) {
			if(_player != i && ratio > 0 && i <= 3)
				((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).addPlayerKill(i, 0);
			i++;
		}
		// Notifies the spawn manager, if present, of one enemy death.
		if(GameObject.FindWithTag("spawnmanager"))
			GameObject.FindWithTag("spawnmanager").BroadcastMessage("smEnemyDeath", 1);
		
		animation.Stop();
		
		//Lockdown Tool
		if(m_lockdown != null)
			m_lockdown.animation.Play("lockdownFadeOut");
		
		//Audio:
		AudioController.Play(m_audioDeath, m_shadowBone.position, null);

		//Visual FX
		s_damageParticles.SendMessage("Death", m_shadowBone.position);//Visual feedback of death
		m_damageFlashTimer = 0;
		m_damageFlashQueue = 0;
		//Spawn Corpse + Items
		DieSpawn();
		// Detaching comes after DieSpawn, which hands the old parent to the corpse.
		transform.parent = null;
		// Damage, tint, indicator colour and stun are reset so the object starts clean when
		// reactivated.
		clearDamageRatios();
		if(m_bodyMesh) {
			m_originalMat.color = m_tintNormal;
			m_originalMat.SetColor("_Indicator", new Color(0.1f, 0.5f, 1.0f, 1));
		}
		m_stunTime = 0;
		gameObject.SetActive(false);//This should be the last thing
	}

	/// <summary>
	/// The corpse receives the current parent, the material colour (still carrying any stun tint,
	/// since Die resets it afterwards) and the indicator's off-screen alpha.
	/// </summary>
	protected virtual	void DieSpawn () {
		//Items:
		s_itemManager.spawnItem(transform.position, m_dropCount);
		
		//Corpse:
		((enemyCorpseBehaviour) ((Transform)Instantiate(m_corpsePrefab, transform.position, transform.rotation)).GetComponent(typeof(enemyCorpseBehaviour))).Setup(transform.parent, m_originalMat.color, m_indicatorScript.getOffscreenAlpha());
	}

	/// <summary>
	/// Total damage over all five slots, compared with m_hitPoints to decide death.
	/// </summary>
	protected virtual	int sumDamageRatios () {
		int sum = 0;
		foreach(var d in m_damageRatios)
			sum = sum + d;
		return sum;
	}
	
	protected virtual	void clearDamageRatios () {
		for(var i = 0; i < m_damageRatios.Length; i++)
			m_damageRatios[i] = 0;
	}

	public virtual	void setInvulnerable (bool _value) {
		m_invulnerable = _value;
	}
	
	/// <summary>
	/// ParticleCollision checks this flag, which is kept separately from the layer each catcher
	/// sets.
	/// </summary>
	protected virtual	void bulletCatcherEnable (bool _value) {
		foreach(Transform bc in m_bulletCatcherGroup)
			((bulletCatcherBehaviour)bc.GetComponent(typeof(bulletCatcherBehaviour))).enable(_value);
		m_bulletCatcherEnabled = _value;
	}
	
	//Check Animation Time:
	protected virtual	bool CheckAnimTimeFromStart (string _animName, float _time) {
		// True only while the clip plays and its time is past _time seconds from the start.
		return (animation.IsPlaying(_animName) && animation[_animName].time > _time) ? true : false;
	}
	/// <summary>
	/// Measured from the end: for a 2 s clip and _time 0.5, true once its time passes 1.5.
	/// </summary>
	protected virtual	bool CheckAnimTimeFromEnd (string _animName, float _time) {
		return (animation.IsPlaying(_animName) && animation[_animName].time > (animation[_animName].length - _time)) ? true : false;
	}
	#endregion
}
