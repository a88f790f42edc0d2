using UnityEngine;
using System.Collections;

[System.Serializable]
public class enemyBossBehaviour : enemyBaseBehaviour {
	public string m_dialogueName;			//Name of the NPC to use for the dialogue.
	public Transform m_bossNamePanel;		//The name panel to use for this boss.
	public Transform m_spawnBurst;		//The particle burst to create on spawn impact.
	
	public ParticleEmitter m_fadeParticles;	//The fade particles to use for this boss.
	
	//Stun
	private float m_stunDamageBucket = 0;		//Stores the bucket for applying extra damage during stun.
	//Phase
	protected int m_phaseState = 0;				//Phase state for the boss' normal phase. 0 = entering phase, 1 = idling between bursts, 2 =  bursting into bullets.
	protected int m_phaseLoop = 0;			//Current loop count for the phase sequence.
	
	//Hud
	protected HUDBehaviour m_hudScript;	//Reference to the HUD script.
	
	//Movement variables
	public string m_audioMove;		//The audio to play for moving.
	public float m_moveSpeed = 1.0f;	//The base move speed of the enemy.
	public float m_turnAccel = 2.0f;	//The turn acceleration to use when turning to move around.
	protected float m_wantedAngle;	//The wanted angle of the enemy.
	protected Vector3 m_lastUpdatePosition;	//The last known position, updated at the very end of the update.
	protected float m_lastAnimTime;		//The last animtime to test for footsteps against.
	protected float m_timePassed = 0;		//Stores the amount of time passed for this boss.
	
	//////////////////// Enemy Core ///////////////////
	//	Function: Awake                //
	//	Description: Sets up the HUD reference.
	//  Inputs: n/a       //
	//	Outputs: n/a //
	/////////////////////////////////////////
	public override void Awake() {
		// An object tagged "hud" with a HUDBehaviour must exist when any boss wakes.
		m_hudScript = (HUDBehaviour)GameObject.FindWithTag("hud").GetComponent(typeof(HUDBehaviour));
		m_hudScript.SetBossMode();
		base.Awake();
	}
	
	//////////////////// Enemy Core ///////////////////
	//	Function: spawnSetup                //
	//	Description: Sets up the boss when spawning.
	//  Inputs: n/a       //
	//	Outputs: n/a //
	/////////////////////////////////////////
	protected override void spawnSetup() {
 		((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).addTarget(gameObject);
		if (m_bossNamePanel != null) m_hudScript.attachBossName((Transform)Instantiate(m_bossNamePanel));
		int closestIndex = -1;
		float closestDist = Mathf.Infinity;
		float distance;
		for (int index = 0; index < s_playerTargets.Length; index++) {
			// Squared distance is enough for picking the nearest target and avoids a square root.
			distance = (s_playerTargets[index].transform.position - transform.position).sqrMagnitude;
			if (distance < closestDist) {
				closestIndex = index;
				closestDist = distance;
			}
		}
		
		// 57.29578 converts radians to degrees. Atan2(x, z) gives a yaw measured from +z, matching
		// eulerAngles.y. With no player targets, m_wantedAngle keeps its old value.
		if (closestIndex != -1) m_wantedAngle = Mathf.Atan2(s_playerTargets[closestIndex].transform.position.x - transform.position.x, s_playerTargets[closestIndex].transform.position.z - transform.position.z) * 57.29578f;	//Angle towards the player.
		
		
		m_attackDelayValue = m_attackDelay;
		
		m_indicatorScript.setColor(new Color(0.1f,0.5f,1,1));
		animation["idle"].weight = 1;	//Assume the faster weight for bosses.
		animation.Stop();
		
		// An instant spawn is live and facing the nearest player at once. Otherwise collision and
		// bullet catching stay off during the spawn animation.
		if (m_spawnType == spawnMethodType.instant) {
			m_state = EnemyState.DEFAULT;
			m_indicatorScript.setFadeState((int)FadeState.DEFAULT);
			collider.enabled = true;
			bulletCatcherEnable(true);
			Vector3 angles = transform.eulerAngles;
			angles.y = m_wantedAngle;
			transform.eulerAngles = angles;
		}
		else {
			m_state = EnemyState.SPAWNING;
			m_indicatorScript.setFadeState((int)FadeState.SPAWNING);
			collider.enabled = false;
			bulletCatcherEnable(false);
			animation.Play("spawn");
			AudioController.Play(m_audioSpawn, m_shadowBone);
		}
	}
	
	//////////////////// Enemy Core ///////////////////
	//	Function: Damage                //
	//	Description: Overrides the damage function to update the HUD boss health bar.
	//  Inputs: n/a       //
	//	Outputs: n/a //
	/////////////////////////////////////////
	public override void Damage() {
		float damageTaken = sumDamageRatios();		//Sum the damage taken.
		damageTaken /= m_hitPoints;	//Normalize.
		// Health bar value is (phases left + fraction of this phase's hit points left) / 6. With
		// CurrentPhase() 3 and a quarter of the hit points taken: (3 + 0.75) / 6 = 0.625. The base
		// CurrentPhase() returns 0, so here the bar never goes above 1/6.
		float currentHealth = CurrentPhase() + (1 - damageTaken);		//Normalize and combine with phase info.
		currentHealth /= 6;	//6 phases.
		
		m_hudScript.SetBossHealth(currentHealth);
		
		base.Damage();
	}
	
	//////////////////// Enemy Core ///////////////////
	//	Function: Die                //
	//	Description: Defines a specialized version of die for stunning bosses.
	//  Inputs: _player - The player who last killed this boss.		//
	//	Outputs: n/a //
	/////////////////////////////////////////
	protected override void Die(int _player) {
		// An invulnerable boss ignores death completely, with no score and no effects.
		if (m_invulnerable) return;
		// Only player indices 0 to 3 are credited. The killer gets the full points.
		if (_player < 4) ((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).addPlayerKill(_player, GetPoints());
		//Add kill points to players that contributed damage.
		int index = 0;
		// index follows every entry of m_damageRatios. Other contributors get a kill for 0 points,
		// and the killer is skipped so it is not counted twice.
		foreach (int ratio in m_damageRatios) {
			if (_player != index && ratio > 0 && index < 4) ((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).addPlayerKill(index, 0);
			index++;
		}
		
		if (GameObject.FindWithTag("spawnmanager")) GameObject.FindWithTag("spawnmanager").BroadcastMessage("smEnemyDeath", 1);
		
		animation.Stop();
		animation.Play("death");
		if (m_lockdown != null) m_lockdown.animation.Play("lockdownFadeOut");
		AudioController.Play(m_audioDeath, m_shadowBone.position, null);
		s_damageParticles.SendMessage("Death", m_shadowBone.position);
			
		//Reset damage flashing.
		m_damageFlashTimer = 0;
		m_damageFlashQueue = 0;
		
		// Detach from any parent so the death animation plays in world space.
		transform.parent = null;
		
		// Damage ratios are cleared after the kill credit above, which reads them.
		clearDamageRatios();		//Clear the damage ratios queue.
		
		if (m_bodyMesh) {
			//Only going to change the material, since animations will end.
			m_originalMat.color = m_tintNormal;
			m_originalMat.SetColor("_Indicator",new Color(0.1f,0.5f,1,1));
		}
		
		//Reset stun time.
		m_stunTime = 0;
	}
	
	//////////////////// Enemy Core ///////////////////
	//	Function: UpdateStun                //
	//	Description: Updates the boss as though it were default but does not allow it to move.
	//               Also updates the time bucket that is added to killPoint calcs.
	//  Inputs: n/a		//
	//	Outputs: n/a //
	/////////////////////////////////////////
	public override void UpdateStun() {
		// Stun time counts toward m_timePassed, and so toward the GetPoints bonus.
		m_timePassed += Time.deltaTime;
		base.UpdateStun();
		//Make sure the boss can't move.
		rigidbody.velocity = Vector3.zero;
	}
	
	//////////////////// Enemy Core ///////////////////
	//	Function: UpdateStunAnimation                //
	//	Description: Plays the lock animation, then moves on to the lockdown animation.		//
	//	Outputs: n/a //
	/////////////////////////////////////////
	public override void UpdateStunAnimation() {
		// Start "lock" once, then cross-fade into "lockdown" 0.1 s before "lock" ends. When
		// neither is playing, "lock" restarts.
		if (!animation.IsPlaying("lock") && !animation.IsPlaying("lockdown")) animation.CrossFade("lock", 0.1f);
		else
		if (animation.IsPlaying("lock") && animation["lock"].time > animation["lock"].length - 0.1f) animation.CrossFade("lockdown", 0.15f);
	}
	
	
	//////////////////// Enemy Core ///////////////////
	//	Function: GetPoints                //
	//	Description: Returns the amount of points this enemy gives per kill.		//
	//	Outputs: Int value for points. //
	/////////////////////////////////////////
	public override int GetPoints() {
		// The multiplier is 1.5 while m_timePassed is 5 s or less, falls linearly to 1.0 at 10 s,
		// and stays there. With 100 points at 7.5 s: 100 * 1.25 = 125. The int cast truncates any
		// fraction.
		return (int)(m_enemyPoints * Mathf.Lerp(1.0f,1.5f,Mathf.InverseLerp(10.0f,5.0f,m_timePassed)));
	}
	
	
	//////////////////// Enemy Core ///////////////////
	//	Function: StunDamage                //
	//	Description: Returns the amount of damage that the boss should take during the stun sequence.		//
	//	Outputs: Int value for damage. //
	/////////////////////////////////////////
	public override int StunDamage(int _damage) {
		int damage = _damage;
		
		//Half of damage passes on as stun damage plus normal damage.
		if (m_stunTime > 0) {
			// Half of each hit is stored as a fraction so that small hits still add up. A hit of 3
			// adds 1.5, returns 4 and keeps 0.5; a second hit of 3 brings the bucket to 2.0 and
			// returns 5.
			m_stunDamageBucket += (_damage * 0.5f);
			for(;m_stunDamageBucket >= 1;m_stunDamageBucket--) damage++;
		}
		
		return damage;
	}
	
	//////////////////// Enemy Core ///////////////////
	//	Function: GetStunHitPoints                //
	//	Description: Returns the boss health during stun.		//
	//	Outputs: Int value for hit points. //
	/////////////////////////////////////////
	public override int GetStunHitPoints() {
		int hitPoints;
		if (m_stunTime == 0) hitPoints = m_hitPoints - sumDamageRatios();
		else {
			//When in stun, we don't take as much damage to kill.
			float healthLeft = m_hitPoints - sumDamageRatios();
			// While stunned, the remaining health is shown as divided by 1.5 and rounded up. 10
			// left reads as 7.
			hitPoints = Mathf.CeilToInt(healthLeft / 1.5f);
		}
		return hitPoints;
	}
	
	//////////////////// Enemy Core ///////////////////
	//	Function: SpawnImpact                //
	//	Description: Builds a coroutine for creating the burst when spawning.		//
	//	Outputs: Coroutine enumerator. //
	/////////////////////////////////////////
	public virtual IEnumerator SpawnImpact() {
		//Shake the camera and create the burst object, add in all the rings for dramatic sake.
		s_damageParticles.SendMessage("CameraShake", 0.5f);
		Instantiate(m_spawnBurst, transform.position, Quaternion.identity);
		// Three large shockwaves 0.2 s apart, so the coroutine runs for about 0.6 s.
		for (int index = 0; index < 3; index++) {
			s_damageParticles.SendMessage("ShockwaveLarge", m_shadowBone.position);
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	
	//////////////////// Enemy Core ///////////////////
	//	Function: ClosestAvatar                //
	//	Description: Determines the closest player in the s_playerTargets array, optionally based on what player is alive.		//
	//	Inputs: _alive - True if to only check living players.		//
	//	Outputs: Transform of the target player. //
	/////////////////////////////////////////
	public virtual Transform ClosestAvatar(bool _alive) {
		int closestIndex = -1;
		float closestDist = Mathf.Infinity;
		float distance;
		for (int index = 0; index < s_playerTargets.Length; index++) {
			if (_alive == true && ((cactus_behaviour)s_playerTargets[index].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable() == false) continue;
			distance = (s_playerTargets[index].transform.position - transform.position).sqrMagnitude;
			if (distance < closestDist) {
				closestIndex = index;
				closestDist = distance;
			}
		}
		// Returns null when s_playerTargets is empty or, with _alive, when no player is
		// targetable. Callers must check for null.
		return (closestIndex > -1 ? s_playerTargets[closestIndex].transform : null);
	}
	
	//////////////////// Enemy Boss ///////////////////
	//	Function: CurrentPhase                //
	//	Description: Returns the current boss phase for score calculations..		//
	//	Outputs: Int value of current phase. //
	/////////////////////////////////////////
	public virtual int CurrentPhase() {
		return 0;
	}
	
	//////////////////// Enemy Core ///////////////////
	//	Function: FadeBullets                //
	//	Description: Fades all bullets on the screen using the enemy bullet particle emitter.		//
	//	Outputs: n/a. //
	/////////////////////////////////////////
	public virtual void FadeBullets() {
		//Get the initial particles.
		Particle[] pointParticles = enemyBaseBehaviour.s_weaponParticles.particleEmitter.particles;
		enemyBaseBehaviour.s_weaponParticles.particleEmitter.ClearParticles();
		Particle[] homingParticles = enemyBaseBehaviour.s_weaponAccelParticles.particleEmitter.particles;
		enemyBaseBehaviour.s_weaponAccelParticles.particleEmitter.ClearParticles();
		
		//Get the point and homing particles.
		Particle[] particles = new Particle[pointParticles.Length + homingParticles.Length];
		int index = 0;
		foreach (Particle point in pointParticles) {
			particles[index] = point;
			index++;
		}
		foreach (Particle homing in homingParticles) {
			particles[index] = homing;
			index++;
		}
		
		//Fade particles.
		for (index = 0; index < particles.Length; index++) {
			// Bullets slow to 10% speed and get an energy of 1, so they linger for about a second
			// on the fade emitter and then expire.
			particles[index].velocity = particles[index].velocity * 0.1f;
			particles[index].startEnergy = 1;
			particles[index].energy = 1;
		}
		
		//Activate the fading particles.
		m_fadeParticles.particles = particles;
	}
}
