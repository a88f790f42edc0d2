using UnityEngine;
using System.Collections;
using System.Collections.Generic;

///
////<summary>
///Defines all of the common behaviour and processes that go in
///collecting and using an enemy keg. Unlike normal kegs, this one
///can be maved using RigidBody, and will need its own set of AI. 
///</summary>
///
[System.Serializable]
public class enemyKegBehaviour : enemyMoveBehaviour {
	/// <summary>
	/// Used for the muzzle flash. Shots use only its height and forward offset, with its sideways
	/// offset dropped (see where m_firePosition is set).
	/// </summary>
	public Transform 	m_bulletSpawnPoint;

	//Audio
	private float 		m_lastMovementTime;
	private AudioSource m_audio;
	public float		m_audioMinDistance = 1;
	public AudioClip[] 	m_spawnDropSound;
	public float		m_spawnDropSoundVolume = 1;
	public AudioClip[] 	m_spawnRiseSound;
	public float 		m_spawnRiseSoundVolume = 1;
	public AudioClip 	m_walkSound;
	public float 		m_walkSoundVolume = 1;
	
	public bool			m_meleeMode;
	public meleeBehaviour m_meleeTrigger;
	public Animation	m_meleeSlash;
	
	//Firing Values
	private bool 		m_firing;
	private Vector3 	m_firePosition;
	public float		m_fireDelay = 3;
	public float		m_fireRate = 0.2f;
	private float		m_fireRateValue;
	public FireEffectEnemy m_fireEffect = FireEffectEnemy.normal;
	public float 		m_firePause = 0.1f;
	private float 		m_firePauseValue;
	
	//Spawn Animations
	private string		m_spawnAnim;
	/// <summary>
	/// Static, so the last drop animation index chosen is shared by all kegs, and the next keg to
	/// drop avoids it. -1 means none has been chosen yet.
	/// </summary>
	[System.NonSerialized] private static int s_spawnAnimDrop = -1;
	public string[]		m_spawnAnimDrop;
	[System.NonSerialized] private static int s_spawnAnimRise = -1;
	public string[]		m_spawnAnimRise;
	
	//Movement Animations
	private float 		m_moveScale = 1;
	/// <summary>
	/// Smoothed 0..1 blend between the idle clips (0) and the walk clips (1).
	/// </summary>
	private float 		m_motionCurrent;
	/// <summary>
	/// Smoothed -1..1 turn amount. Positive values weight the left-turn clips and negative values
	/// the right-turn clips.
	/// </summary>
	private float		m_turnCurrent;
	
	///<summary>
	///Set up any animations that are set on this keg-
	///-in the Unity Editor, and add the audio source-
	///-to the shadow bone.
	///</summary>
	public override void Awake()
	{
		base.Awake();
		//Setup layers for basic and firing animations
		animation["fire"].layer = 10;
		// Additive on layer 10, above the movement clips, so firing plays over the walk/idle blend
		// instead of replacing it.
		animation["fire"].blendMode = AnimationBlendMode.Additive;
		
		//this is for the ratio of the base animation to actual speed.
		//Adjust the animaton speed if speed is adjusted.
		m_moveScale = 1.0f/(m_moveSpeed / transform.localScale.x);
		
		// Faster or smaller kegs play their movement clips faster. Example: m_moveSpeed 2 at scale
		// 1 plays at double speed.
		animation["walk"].speed = m_moveSpeed/transform.localScale.x;
		animation["walk_turn_left"].speed = m_moveSpeed/transform.localScale.x;
		animation["walk_turn_right"].speed = m_moveSpeed/transform.localScale.x;
		animation["idle"].speed = m_moveSpeed/transform.localScale.x;
		animation["idle_turn_left"].speed = m_moveSpeed/transform.localScale.x;
		animation["idle_turn_right"].speed = m_moveSpeed/transform.localScale.x;
		
		// All six movement clips share layer -1, so UpdateDefault can blend them by weight under
		// the fire layer.
		animation["walk"].layer = -1;
	    animation["walk_turn_left"].layer = -1;
	    animation["walk_turn_right"].layer = -1;
	    animation["idle"].layer = -1;
	    animation["idle_turn_left"].layer = -1;
	    animation["idle_turn_right"].layer = -1;
	    
		//Audio setup
		//Add AudioSource only to the bone that moves during animations (aka shadow)
		if (m_shadowBone)
		{
			// The source sits on the shadow bone so sound follows the animated body. With no
			// shadow bone, m_audio stays null, and the audio code checks for it.
			m_audio = m_shadowBone.gameObject.AddComponent<AudioSource>();
			m_audio.playOnAwake = false;
			m_audio.priority = 230; //Same magic number as guns
			m_audio.minDistance = m_audioMinDistance;
			volumeSet volume = m_shadowBone.gameObject.AddComponent<volumeSet>();
			volume.m_volumeType = volumeType.sfx;
		}
	}
	
	///<summary>
	/// Set up the spawn animation and state to the object prior to when it is spawned.
	///</summary>
	protected override void spawnSetup()
	{
		base.spawnSetup();
		if (m_spawnType == spawnMethodType.drop)
		{
			//Facing the player when dropping
			Vector3 facingAngles = transform.eulerAngles;
			// Snaps without turning to the angle the base spawnSetup aimed at the closest player.
			facingAngles.y = m_wantedAngle;
			transform.eulerAngles = facingAngles;
			if (m_spawnAnimDrop.Length > 0)
			{
				// If the roll matches the previous keg's choice, step to the next index. Example:
				// 3 clips, previous 2, roll 2 gives (2+1)%3 = 0. With one clip it wraps back to 0
				// and repeats.
				int startAnimation = Random.Range(0, m_spawnAnimDrop.Length);
				if (startAnimation == s_spawnAnimDrop)
					startAnimation = (startAnimation + 1) % m_spawnAnimDrop.Length;
				m_spawnAnim = m_spawnAnimDrop[startAnimation];
				s_spawnAnimDrop = startAnimation;
			}
			animation.Play(m_spawnAnim);
			
			AudioController.Play(m_audioSpawn, m_shadowBone);
		}
		else if (m_spawnType == spawnMethodType.rise)
		{
			if (m_spawnAnimRise.Length > 0)
			{
				int startAnimation = Random.Range(0, m_spawnAnimRise.Length);
				if (startAnimation == s_spawnAnimRise)
					startAnimation = (startAnimation + 1) % m_spawnAnimRise.Length;
				m_spawnAnim = m_spawnAnimRise[startAnimation];
				s_spawnAnimRise = startAnimation;
			}
			animation.Play(m_spawnAnim);
			
			// Needs the shadow-bone source. A random rise clip plays once, at the sfx-scaled
			// volume.
			if (m_audio && m_spawnRiseSound.Length > 0)
			{
				m_audio.clip = m_spawnRiseSound[Random.Range(0, m_spawnRiseSound.Length)];
				m_audio.volume = m_spawnRiseSoundVolume * m_sfxVolume;
				m_audio.loop = false;
				m_audio.Play();
			}
		}
		//Extra safety in case it was left enabled
		if (m_meleeSlash)
			m_meleeSlash.gameObject.SetActive(false);
	}
	
	///<summary>
	/// Update for the keg as is spawning after the spawn-
	/// state has been set.
	///</summary>
	public override void UpdateSpawn()
	{
		//Because of custom animation setup, we blend at the end (+0.2, near the end of animation)
		//instead of the 0.9 local time used in other enemies
		if (CheckAnimTimeFromEnd(m_spawnAnim, 0.2f))
		{
			// A stun that landed during spawning sends the keg straight into STUN.
			if (m_stunTime == 0)
				m_state = EnemyState.DEFAULT;
			else
				m_state = EnemyState.STUN;
			// Enabled here as well, because the 0.9 branch below only runs while the
			// end-of-animation check is still false.
			collider.enabled = true;
			bulletCatcherEnable(true);
			animation.Blend(m_spawnAnim, 0, 0.2f);
		}
		else if (CheckAnimTimeFromStart(m_spawnAnim, 0.9f))
		{
			collider.enabled = true;
			bulletCatcherEnable(true);
		}
		// Zeroed every spawn frame, so the keg does not move while spawning.
		rigidbody.velocity = Vector3.zero;
	}
	
	///<summary>
	///Handles all default behaviour for the keg enemy,
	///including aggression and targeting, retargeting,
	///as well as blending animations audio components
	///to set states and move.
	///</summary>
	public override void UpdateDefault()
	{
		// Per-second velocity from the last frame's move. It is used later to tell when the keg is
		// stuck at a path dead end.
		Vector3 velocity = (transform.position-m_lastUpdatePosition) / Time.deltaTime;
		m_lastUpdatePosition = transform.position;
		
		Transform target = null;
		int closest = -1;
		float closestDist = float.PositiveInfinity;
		float distance;
		
		//Detect if player is idle (test for "talking" variable)
		bool playerIdle = false;
		
		RaycastHit hit;
		// Layers 9 and 11 block sight. Melee kegs with a path also treat layer 10 as blocking.
		int mask = (1 << 9) | (1 << 11);
		if (m_meleeMode && s_pathScript != null)
			mask = (1 << 9) | (1 << 10) | (1 << 11);
		
		//Run through all the players in the game to see which player is the closest
		for (int i = 0; i < s_playerTargets.Length; i++)
			//Only target players past first cutscene, and target players currently talking
			if (s_playerTargets[i].GetComponent<cactus_behaviour>().getCharacterTargetable() || s_playerTargets[i].GetComponent<cactus_behaviour>().getCharacterTalking())
			{
				//First check if even in LOS, if not ignore player
				if (Physics.Linecast(transform.position + new Vector3(0, 0.5f, 0), s_playerTargets[i].transform.position + new Vector3(0, 0.5f, 0), out hit, mask))
					continue;
				// Squared distance, so the 25 below means 5 units.
				distance = (s_playerTargets[i].transform.position - transform.position).sqrMagnitude;
				//Farther players need a clear line past all blocking layers
				if (distance > 25)
				{
					// Beyond 5 units, layer 10 also blocks sight in every mode.
					int farMask = (1 << 9) | (1 << 10) | (1 << 11);
					if (Physics.Linecast(transform.position + new Vector3(0, 0.5f, 0), s_playerTargets[i].transform.position + new Vector3(0, 0.5f, 0), out hit, farMask))
						continue;
				}
				if (distance < closestDist)
				{
					closest = i;
					closestDist = distance;
				}
			}
		if (closest != -1)
		{
			target = s_playerTargets[closest].transform;
			// A talking player can still be the target, but playerIdle then stops the keg
			// attacking and moving.
			playerIdle = s_playerTargets[closest].GetComponent<cactus_behaviour>().getCharacterTalking();
		}
		
		if (!m_meleeMode)
		{
			if (animation.IsPlaying("fire"))
			{
				m_fireRateValue -= Time.deltaTime;
				if (m_fireRateValue <= 0)
				{
					// Adding the rate instead of resetting it keeps the leftover time, so the shot
					// rate holds across uneven frames. Example: rate 0.2, value -0.05 gives 0.15.
					// Fire start sets the value to 0, so the first shot goes out at once.
					m_fireRateValue += m_fireRate;
					
					if (m_fireEffect == FireEffectEnemy.normal)
					{
						s_weaponParticles.particleEmitter.Emit(m_firePosition, transform.TransformDirection(Vector3.forward * 2), 0.15f, 6, Color.white);
						AudioController.Play("EnemyShotSingle", m_firePosition + transform.TransformDirection(Vector3.forward * 0.5f), null);
					}
					else if (m_fireEffect == FireEffectEnemy.spread)
					{
						//Shoot 3 directions around the front
						s_weaponParticles.particleEmitter.Emit(m_firePosition, transform.TransformDirection(new Vector3(-0.5f, 0, 1).normalized * 2), 0.15f, 6, Color.white);
						s_weaponParticles.particleEmitter.Emit(m_firePosition, transform.TransformDirection(Vector3.forward * 2), 0.15f, 6, Color.white);
						// The side shots point along (±0.5, 0, 1) normalised, about 26.6 degrees
						// either side of forward.
						s_weaponParticles.particleEmitter.Emit(m_firePosition, transform.TransformDirection(new Vector3(0.5f, 0, 1).normalized * 2), 0.15f, 6, Color.white);
						AudioController.Play("EnemyShotTriple", m_firePosition + transform.TransformDirection(Vector3.forward * 0.5f), null);
					}
					s_weaponFlashParticles.particleEmitter.Emit(m_bulletSpawnPoint.position,  transform.TransformDirection(Vector3.forward * -0.01f), 0.3f, 0.25f, Color.white);
				}
				// Losing the target cancels the fire animation mid-burst.
				if (target == null)
				{
					animation.Stop("fire");
					m_firing = false;
				}
			}
			else
				m_fireRateValue = 0;
		}
		
		//Subtract time until enemy can start attacking
		m_attackDelayValue = Mathf.Max(0, m_attackDelayValue - Time.deltaTime);
		
		//Don't have enemies attack if the player is idle/talking
		if (!animation.IsPlaying("fire"))
		{
			if (target != null)
			{
				float sqrDistance = (target.position - transform.position).sqrMagnitude;
				// Atan2(x, z) gives a yaw where 0 faces +Z. Example: a target straight along +X
				// gives 90.
				m_wantedAngle = Mathf.Atan2(target.position.x - transform.position.x, target.position.z - transform.position.z) * Mathf.Rad2Deg;
				if (!playerIdle)
				{
					if (m_meleeMode)
					{
						// A melee attack needs the delay to have expired, the target within 0.8
						// units, and no attack already playing.
						if (m_attackDelayValue == 0 && sqrDistance < 0.8f*0.8f && !animation.IsPlaying("attack"))
						{
							animation.Play("attack");
							StartCoroutine(attackHits());
						}
					}
					else if (sqrDistance < 5 * 5 && (m_attackDelayValue == 0 || sqrDistance < 1.2f * 1.2f))
					{
						//Let the cooldown (fireDelay) overlap into the next one, instead of resetting the value
						m_attackDelayValue = m_attackDelayValue % m_fireDelay + m_fireDelay;
						// m_firing only means the keg is turning to face the target. The fire
						// animation starts once it is within 5 degrees.
						m_firing = true;
					}
				}
			}
			//Keep patrolling without target
			else if (!animation.IsPlaying("fire") && !m_firing && !animation.IsPlaying("attack"))
			{
				//No target - Look for path
				Vector3 checkpointPos;
				if (s_pathScript != null)
					checkpointPos = s_pathScript.GetGoal(transform.position);
				else
					checkpointPos = new Vector3(0, -1, 0);
				if (checkpointPos.y >= 0) //y = -1 is debug for end of path
					m_wantedAngle = Mathf.Atan2(checkpointPos.x - transform.position.x, checkpointPos.z - transform.position.z) * Mathf.Rad2Deg;
				else if (Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, m_wantedAngle)) < 10 &&
					transform.InverseTransformDirection(velocity).z < 0.1f) //Not Moving, and not rotating - at a dead end - ie. reached a cutscene green marker
					m_wantedAngle += 120; //Try a different angle if at dead end
			}
		}
		
		Vector3 movement = Vector3.zero;
		float angleDelta = transform.eulerAngles.y;
		
		if (m_firing || animation.IsPlaying("attack"))
		{
			//Stand still and rotate if about to fire, or doing a melee attack
			float turnedAngle = Mathf.LerpAngle(transform.eulerAngles.y, m_wantedAngle, Time.deltaTime * m_turnAccel * 10);
			// Turning while about to fire or attack is 10 times the normal m_turnAccel rate.
			Vector3 turnedAngles = transform.eulerAngles;
			turnedAngles.y = turnedAngle;
			transform.eulerAngles = turnedAngles;
			
			// Snap the last few degrees and start the burst. The fire position is fixed now, so
			// every shot in the burst leaves from the same point.
			if (m_firing && Mathf.Abs(Mathf.DeltaAngle(transform.eulerAngles.y, m_wantedAngle)) < 5)
			{
				Vector3 facingAngles = transform.eulerAngles;
				facingAngles.y = m_wantedAngle;
				transform.eulerAngles = facingAngles;
				m_firing = false;
				animation.Play("fire");
				m_fireRateValue = 0;
				
				Vector3 posLessY = transform.InverseTransformPoint(m_bulletSpawnPoint.position);
				// Keeps the spawn point's height and forward distance but puts it on the keg's
				// centre line.
				m_firePosition = transform.TransformPoint(0, posLessY.y, posLessY.z);
			}
		}
		else if (!animation.IsPlaying("fire"))
		{
			//Rotate and move as normal if not firing
			Vector3 turnedAngles = transform.eulerAngles;
			turnedAngles.y = Mathf.LerpAngle(transform.eulerAngles.y, m_wantedAngle, Time.deltaTime * m_turnAccel);
			transform.eulerAngles = turnedAngles;
		}
		
		// Old yaw minus new yaw. It is positive when the yaw decreased, which drives the left-turn
		// clips.
		angleDelta = Mathf.DeltaAngle(transform.eulerAngles.y, angleDelta);
		//Not moving if attacking, shooting, or the player is talking
		if (!animation.IsPlaying("fire") && !m_firing && !animation.IsPlaying("attack") && !playerIdle)
			movement = transform.TransformDirection(new Vector3(0, 0, 1)) * m_moveSpeed;
		
		//Clamp prevents overshoot from over speeding being treated as movement
		float motion = Mathf.Clamp(rigidbody.velocity.magnitude * 1.667f / animation["idle"].speed, 0, 1);
		// Below 0.1 counts as standing, so small drifts do not start the walk blend.
		if (motion < 0.1f)
			motion = 0;
		
		// Degrees per second over clip speed, clamped to ±90, then scaled to -1..1. Example: clip
		// speed 1 and 1.5 degrees in a 1/60 s frame give 90, then 1.
		float turn = Mathf.Clamp(angleDelta / (Time.deltaTime * animation["idle"].speed), -90, 90) / 90;
		
		//Blend towards the current motion and turn amounts
		m_motionCurrent = Mathf.MoveTowards(m_motionCurrent, motion, Time.deltaTime * 3);
		m_turnCurrent = Mathf.MoveTowards(m_turnCurrent, turn, Time.deltaTime * 3);
		
		float currTime = syncMovementAnims();
		
		//Play a step sound each time the movement cycle restarts
		if (m_audio && m_walkSound && m_motionCurrent > 0.1f)
		{
			// The scaled cycle time drops when the leading clip loops, and that drop marks a step.
			if (currTime < m_lastMovementTime)
				AudioController.Play(m_audioMove, m_shadowBone);
		}
		m_lastMovementTime = currTime;

		//Do as little steps as possible to update the animation
		if (m_turnCurrent == 0)
		{
			//Update movement without turning
			animation["idle_turn_right"].weight = 0;
			animation["idle_turn_left"].weight = 0;
			animation["idle"].weight = 1 - m_motionCurrent;
			animation["walk_turn_right"].weight = 0;
			animation["walk_turn_left"].weight = 0;
			animation["walk"].weight = 1 * m_motionCurrent;
		}
		else
		{
			//Update movement with turning
			animation["idle_turn_right"].weight = Mathf.Clamp(-m_turnCurrent, 0, 1) * (1 - m_motionCurrent);
			// The weights always sum to 1. Example: turn 0.5, motion 0.4 gives idle_turn_left 0.3,
			// idle 0.3, walk_turn_left 0.2 and walk 0.2.
			animation["idle_turn_left"].weight = Mathf.Clamp(m_turnCurrent, 0, 1) * (1 - m_motionCurrent);
			animation["idle"].weight = (1 - Mathf.Abs(m_turnCurrent)) * (1 - m_motionCurrent);
			animation["walk_turn_right"].weight = Mathf.Clamp(-m_turnCurrent, 0, 1) * m_motionCurrent;
			animation["walk_turn_left"].weight = Mathf.Clamp(m_turnCurrent, 0, 1) * m_motionCurrent;
			animation["walk"].weight = (1 - Mathf.Abs(m_turnCurrent)) * m_motionCurrent;
		}
		
		if (m_knockbackForce > 0)
		{
			// knockBack sets the force to 1, so the keg starts at the full knockback velocity and
			// blends back to normal movement over one second.
			rigidbody.velocity = Vector3.Lerp(movement, m_knockbackVelocity, m_knockbackForce);
			m_knockbackForce -= Time.deltaTime;
			if (m_knockbackForce < 0)
				m_knockbackForce = 0;
		}
		else
			rigidbody.velocity = movement;
	}
	
	///<summary>
	///Handles stunned behaviour, blending out the lockdown
	///animation once the stun has ended.
	///</summary>
	public override void UpdateStun()
	{
		base.UpdateStun();
		// Checked after the base update. Once the stun time reaches 0, the lockdown clip fades out
		// over 0.3 s.
		if (m_stunTime == 0)
			animation.Blend("lockdown", 0, 0.3f);
	}
	
	///<summary>
	///Utilized when updating blend animation behaviour for the enemy,
	///Determines the most weighted movement animation and syncronizes
	///the others to its time.
	///</summary>
	public virtual float syncMovementAnims()
	{
		// All six clips stay enabled so only their weights shape the blend. Clips at weight 0
		// still advance in time.
		animation["idle"].enabled = true;
		animation["idle_turn_left"].enabled = true;
		animation["idle_turn_right"].enabled = true;
		animation["walk"].enabled = true;
		animation["walk_turn_left"].enabled = true;
		animation["walk_turn_right"].enabled = true;
		
		float bestWeight = 0;
		float bestTime;
		string bestAnim = null;
		foreach (string name in new string[] {"idle", "idle_turn_left", "idle_turn_right", "walk", "walk_turn_left", "walk_turn_right"})
		{
			// On ties, the earlier clip in this list is kept.
			if (animation[name].weight > bestWeight)
			{
				bestWeight = animation[name].weight;
				bestAnim = name;
			}
		}
		bestTime = animation[bestAnim].time;
		foreach (string name in new string[] {"idle", "idle_turn_left", "idle_turn_right", "walk", "walk_turn_left", "walk_turn_right"})
		{
			// The other clips copy the leading clip's time, so changing weights does not jump to a
			// different point in the cycle.
			if (name != bestAnim)
				animation[name].time = bestTime;
		}
		
		// Returns the time within one loop, scaled by m_moveScale. UpdateDefault plays a step
		// sound when this value drops.
		return Mathf.Repeat(bestTime, animation[bestAnim].length) * m_moveScale;
	}
	
	///<summary>
	///Waits until certain times in the animation- 
	///-for melee attacks against a target to properly 
	///land hits. Uses the melee weapon trigger.
	///</summary>
	public virtual IEnumerator attackHits()
	{	
		// Only started from the melee branch of UpdateDefault. Needs m_meleeSlash and
		// m_meleeTrigger assigned.
		m_meleeSlash.gameObject.SetActive(true);
		m_meleeSlash.Play();
		// Hits land 0.2 s and 0.433 s after the attack starts. If the attack clip has stopped by
		// then, the slash is hidden and no damage is dealt.
		yield return new WaitForSeconds(0.2f);
		//If attacking, melee hit. If not attacking (probably stunned) don't do effects.
		if (animation.IsPlaying("attack"))
			m_meleeTrigger.DamageTarget(1);
		else
		{
			m_meleeSlash.gameObject.SetActive(false);
			yield break;
		}
		yield return new WaitForSeconds(0.233f);
		if (animation.IsPlaying("attack"))
			m_meleeTrigger.DamageTarget(2);
		else
		{
			m_meleeSlash.gameObject.SetActive(false);
			yield break;
		}
		yield return new WaitForSeconds(0.333f);
		// At 0.766 s, the attack fades out over whatever is left of the clip.
		animation.Blend("attack", 0, animation["attack"].length - animation["attack"].time);
		m_meleeSlash.gameObject.SetActive(false);
	}
}
