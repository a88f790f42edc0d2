/*
 * Runs a boss enemy through three attack phases, played twice: phaseLoop 0 and then phaseLoop 1.
 * Update dispatches on characterState: 1 spawning, 0 fighting, 2 dying, 3 dissolving, 4 stunned, 5
 * in dialogue. Hits from ParticleCollision and cannonballHit build up in m_damageBuffer and in
 * per-player m_damageRatios. Update applies that buffer in one step, calling Damage for the flash
 * and health bar, or Die once hit points run out. Die either moves to the next phase, refills hit
 * points and plays a damage-then-jump sequence, or starts the final death and splits kill points
 * by damage share. Bullets come from shared emitters found by name in Awake, and voice clips wait
 * in m_voiceQueue until the voice source is idle.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;

[System.Serializable]
public class bossEggBehaviour : MonoBehaviour {
	 
	//Enemy Dialogue Variables//////////////////////////////
	public string m_dialogueName = "Embryo";
	//Enemy Variables///////////////////////////////////////
	int characterState = 0;
	bool invulnerable = false;
	/// <summary>
	/// Current attack inside the loop: 0 chases and fires the gun burst, 1 spins and fires ring
	/// patterns, 2 backs away launching missiles. Die increments it and wraps it back to 0 after 2,
	/// incrementing phaseLoop at the same time.
	/// </summary>
	int phaseState = 0;
	/// <summary>
	/// 0 on the first pass through the three phases and 1 on the second. It scales movement speed,
	/// burst drain, fire rate and bullet speed. Die only treats a break as final when phaseLoop
	/// &gt;= 1 and phaseState &gt;= 2.
	/// </summary>
	int phaseLoop = 0;
	/// <summary>
	/// These are fight sub-states, checked in the order damage, jump, thump. stateDamage holds
	/// until the damage clip ends and then turns into stateJump. stateThump runs the close-range
	/// slam.
	/// </summary>
	bool stateDamage = false;
	bool stateJump = false;
	bool stateThump = false;
	GameObject[] playerTargets;
	/// <summary>
	/// Aim target for phase 0. Update replaces it with the nearest player only when it is unset,
	/// outside phase 0, or during a fire pause, so a burst keeps tracking one player.
	/// </summary>
	Transform m_chosenTarget  = null;
	//Object transform variables
	private Transform m_weaponParticles;
	private Transform m_weaponAccelParticles;
	private Transform weaponFlashParticles;
	private Transform damageParticles;
	public Transform bodyMesh;
	public Transform shadowBone;
	//Enemy Object Variables///////////////////////////////////
	public bulletCatcherBehaviour bulletCatcher = null;
	//Indicator
	public indicatorBehaviour indicatorScript = null;			
	//Drops
	public ParticleEmitter jetParticle = null;
	public Animation jetParticleAnimation = null;
	public AudioClip m_spawnSound = null;
	public AudioClip deathSound = null;
	//Weaponized
	public Transform[] gunArray = null;
	public Transform missilePrefab = null;
	public Transform[] missileArray = null;
	/// <summary>
	/// Index of the next launcher in missileArray. It advances after each missile and wraps to 0.
	/// </summary>
	int missileID = 0;
	public float missileTime = 0.1f;
	float missileTimeCount;
	public Transform lockdownPrefab = null;
	Transform lockdown = null;
	public Transform weaponLight = null;
	public float lightFlashDuration = 0.1f;
	public Color lightFlashBright = Color.red;
	public Color lightFlashDark = Color.blue;
	public int hitPoints = 1000;
	/// <summary>
	/// Kept as a float so that hitPoints/maxHitPoints is a float division, which the colour lerps
	/// and the boss health bar rely on.
	/// </summary>
	float maxHitPoints;
	public int enemyPoints = 100;
	//Enemy motion
	float m_timePassed = 0;
	Vector3 moveDirection;
	Vector3 moveDirectionEase = Vector3.zero;
	public float moveSpeed = 1;
	public float turnAccel = 2;
	float wantedAngle;
	//Enemy shooting
	int bulletPatternID = 0;
	int bulletPatternLoopCount = 0;
	float bulletPatternTimer = 0;
	float fireAngle = 0;
	public bulletPatternType[] bulletPatterns;
	public bulletPatternType[] bulletPatterns2;
	public bulletPatternType[] missileBulletPatterns;
	public float fireRate = 0.2f;
	float fireRateValue;
	public float firePause = 1;
	float firePauseValue;
	public float fireBurst = 2;
	float fireBurstValue;
	public float spinSpeed = 300;
	float currentSpinSpeed;
	//Drops
	public int dropCount = 1;
	itemSpawnBehaviour itemManager;
	//death
	float deathFade = 0;
	Vector3 lastUpdatePosition;
	//Damage Flash
	public Material damageFlashMat = null;
	Material originalMat = null;
	bool damageFlash = false;
	/// <summary>
	/// Pending flash pulses, capped at m_damageFlashMax. Each pulse shows damageFlashMat for
	/// m_damageFlashTimeOn, followed by a gap of m_damageFlashTimeOff.
	/// </summary>
	int m_damageFlashQueue = 0;
	float m_damageFlashTimer = 0;
	int m_damageFlashMax = 2;
	float m_damageFlashTimeOn = 0.0333f;
	float m_damageFlashTimeOff = 0.01666f;
	//Knockback
	Vector3 knockbackVelocity;
	float knockbackForce;
	//stun
	float stunTime = 0;
	Color tintNormal;
	Color tintStun = new Color(0,0,0.5f,1);
	/// <summary>
	/// Fractional bonus damage built up while stunned. StunDamage pays it out in whole points.
	/// </summary>
	float stunDamageBucket;
	//movement vars
	float motionCurrent = 0;
	float turnCurrent = 0;
	//Damage Registration
	HUDBehaviour hudScript;
	/// <summary>
	/// Damage taken since the last Update. Update subtracts it from hitPoints in one step and then
	/// zeroes it.
	/// </summary>
	int m_damageBuffer = 0;
	/// <summary>
	/// Damage per source, five slots. Indexes 0-3 are player IDs and index 4 collects hits whose
	/// owner is unknown. The kill split in Update reads only the first four.
	/// </summary>
	int[] m_damageRatios;
	//drop item with damage
	int DamageCount = 0;
	public int DamageThreshold = 50;
	//drop pickup with enemy hits
	float m_pickupCount = 0.5f;
	//Death Fade
	public ParticleEmitter fadeParticles = null;
	//Animation Testing
	float lastAnimTime;
	//Boss name
	public Transform bossNameText = null;
	//Object that pushes away player on death and disables menus
	public Transform m_pushAway = null;
	public Transform m_spawnBurst = null;
	//Camera targets
	public Transform m_cameraBone = null;
	public Transform m_cameraBoneDeath = null;
	//Dialogue Animations
	bool m_dialogueSpeaking = false;
	float m_dialogueFacingStart;
	/// <summary>
	/// A value of -1 means no facing was requested, so dialogueStart skips the turn and animates at
	/// once.
	/// </summary>
	float m_dialogueFacing = -1.0f;
	float m_dialogueFacingPercent = 0;
	//Player fight count
	int m_livingPlayerCount = -1;
	//VOICEBARKS___________________________________________________
	AudioSource m_voiceSource;
	AudioClip m_voiceQueue = null;
	public float m_voiceVolume = 1.0f;
	
	public VoiceBank m_voiceInjury = null;
	public VoiceBank m_voiceDefeat = null;
	public VoiceBank m_voiceSuccess = null;
	public VoiceBank[] m_voicePhase = null;
	public VoiceBank m_voiceReactionAttack = null;
	
	/// <summary>
	/// Highest phase voice index already played. Starting at -1 makes the first fighting frame bark
	/// index 0.
	/// </summary>
	int m_usedVoiceThisPhase = -1;
	
	//AUDIO_________________________________________________________
	//SPAWNING
	public string m_audioSpawn = null;
	//SHOOTING
	public string m_audioBarrage1 = null;
	public string m_audioBarrage2 = null;
	/// <summary>
	/// Handle to the looping barrage sound started during phase 0 bursts. BarrageStop stops it and
	/// clears it.
	/// </summary>
	private PoolableReference<AudioObject> m_audioBarrageRef = null;
	//THUMP
	public string m_audioThump = null;
	//DAMAGE
	public string m_audioFlinch = "EnemyDeathGeneric";
	//DEATH
	public string m_audioDeath = null;
	
	/// <summary>
	/// Looks up scene-wide helpers by name or tag, scales hit points and score by the game's enemy
	/// factor, and adds a dedicated voice AudioSource to this object.
	/// </summary>
	public virtual void Awake(){
		playerTargets = GameObject.FindGameObjectsWithTag("player");
		m_weaponParticles = GameObject.Find("enemyBulletParticles").transform;
		m_weaponAccelParticles = GameObject.Find("enemyBulletAccelParticles").transform;
		weaponFlashParticles = GameObject.Find("enemyBulletMuzzleFlash").transform;
		damageParticles = GameObject.Find("damageParticles").transform;
		itemManager = (itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour));
		originalMat = bodyMesh.renderer.material;
		tintNormal = bodyMesh.renderer.material.color;
		// The scaling must run before maxHitPoints is captured, or phase refills and health ratios
		// would use the unscaled value.
		hitPoints = (int)(hitPoints*GameManager.GetEnemyFactor());
		enemyPoints = (int)(enemyPoints*GameManager.GetEnemyFactor());
		maxHitPoints = hitPoints;
		if (bulletCatcher != null) bulletCatcher.registerEnemyScript(this);
		hudScript = (HUDBehaviour)GameObject.FindWithTag("hud").GetComponent(typeof(HUDBehaviour));
		hudScript.SetBossMode();
		//VOICE____________________________________________________
		m_voiceSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
			m_voiceSource.playOnAwake = false;
			m_voiceSource.priority = 20;
			m_voiceSource.minDistance = 10.0f;
			m_voiceSource.volume = m_voiceVolume * GameManager.getVolumeVoice();
			// Muting at zero volume keeps a silent source from playing at all.
			if (m_voiceSource.volume == 0) m_voiceSource.mute = true;
		//DAMAGE AREAS_________________________________
		m_damageRatios = new int[5];
		// Putting the dialogue clips on layer 10 lets them override the lower-layer fight
		// animations while they play.
		animation["dialogue_idle"].layer = 10;
		animation["dialogue_talk"].layer = 10;
		
	}
	
	/// <summary>
	/// Refreshes the player list on each enable, so re-enabled bosses see the players that
	/// currently exist.
	/// </summary>
	public virtual void OnEnable(){
		playerTargets = GameObject.FindGameObjectsWithTag("player");
		indicatorScript.setColor(new Color(0.1f,0.5f,1.0f,1));
		indicatorScript.SetValue(enemyPoints);
	}
	
	/// <summary>
	/// Starts the spawn sequence. The collider is a trigger and the bullet catcher is off, so the
	/// boss cannot be hit until Update's spawn branch reaches the impact frame. It also registers
	/// the boss with the camera, the HUD, the level manager and its dialogue, and stops item
	/// dispensing until the final death.
	/// </summary>
	public virtual void setSpawnType(int value){
		((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).addTarget(gameObject);
		if (bossNameText != null) hudScript.attachBossName((Transform)Instantiate(bossNameText));
	
		animation.Stop();
		moveDirection = new Vector3(0, 0, -1);
		moveDirectionEase = Vector3.zero;
		characterState = 1;
		indicatorScript.setFadeState((int)FadeState.SPAWNING);
		collider.isTrigger = true;
		bulletCatcher.enable(false);
		animation.Play("spawn");
		jetParticle.emit = true;
		AudioController.Play(m_audioSpawn, shadowBone);
		LevelManager levelManager = (LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager));
			levelManager.registerBoss(gameObject);
			levelManager.dialogueAddParticipant(gameObject);
		itemManager.setDispenseDisabled(true);
	}
	
	/// <summary>
	/// Restores hit points, tint, dissolve cutoff and indicator colour so a disabled boss can be
	/// enabled again from a clean state.
	/// </summary>
	public virtual void OnDisable(){ //Reset things
		animation.Stop();
		hitPoints = (int)maxHitPoints;
		if (bodyMesh){
			originalMat.color = tintNormal;
			originalMat.SetFloat("_Cutoff", 0);
			originalMat.SetColor("_Indicator", new Color(0.1f,0.5f,1.0f,1));
		}
		deathFade = 0;
		stunTime = 0;
		if (lockdown != null) Destroy(lockdown.gameObject);
	}
	
	/// <summary>
	/// Shakes the camera once, then plays three large shockwaves 0.2 s apart, about 0.4 s in total.
	/// </summary>
	public virtual IEnumerator SpawnImpact(){
		damageParticles.SendMessage("CameraShake", 0.5f);
		Instantiate(m_spawnBurst, transform.position, Quaternion.identity);
		for (int i=0; i<3; i++){
			damageParticles.SendMessage("ShockwaveLarge", shadowBone.position);
			yield return new WaitForSeconds(0.2f);
		}
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// Each branch may set this. At the end of Update it becomes the rigidbody velocity unless
		// the body is kinematic, so a branch that leaves it at zero stops the boss.
		Vector3 moveVelocity = Vector3.zero;
		Vector3 currentVelocity = (transform.position - lastUpdatePosition) / Time.deltaTime;
		lastUpdatePosition = transform.position;
		if (characterState == 1){ //Spawn until done
			// Comparing against lastAnimTime from the previous frame makes the impact fire on
			// exactly one frame, the one where the spawn clip crosses 1 s.
			if (animation["spawn"].time >= 1 && lastAnimTime < 1){
				StartCoroutine(SpawnImpact());
				bulletCatcher.enable(true);
				collider.isTrigger = false;
			}
			// Ends the spawn 0.1 s before the clip finishes. A stun received during the spawn
			// sends the boss straight into the stun state.
			if (animation["spawn"].time > animation["spawn"].length - 0.1f){
				if (stunTime == 0) characterState = 0;
				else characterState = 4;
			}
			lastAnimTime = animation["spawn"].time;
		}else if (characterState == 0){ //Fight
			// Each phase bark plays once. The index is phaseState + phaseLoop*3, so it runs from 0
			// to 5, for example 2 + 1*3 = 5 in the final phase. It is deferred while the damage or
			// jump sequence is running.
			if (!stateDamage && !stateJump && m_usedVoiceThisPhase < (phaseState + phaseLoop*3)){
				m_usedVoiceThisPhase = phaseState + phaseLoop*3;
				VoiceBark(m_voicePhase[m_usedVoiceThisPhase]);
			}
			Transform nearestPlayer = null;
			bool targetVisible = false;
			int closestIndex = -1;
			float closestSqrDistance = float.PositiveInfinity;
			float sqrDistance;
			RaycastHit visRayhit;
			int raycastMask = 512 | 2048; //Level, Player
			// Picks the closest player that is targetable and in unobstructed line of sight
			// between points raised 0.5 above each position. Squared distances avoid a square
			// root.
			for (int i = 0; i < playerTargets.Length; i++){
				if (((cactus_behaviour)playerTargets[i].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable()){
				if (!Physics.Linecast(transform.position + new Vector3(0, 0.5f, 0), playerTargets[i].transform.position + new Vector3(0, 0.5f, 0), out visRayhit, raycastMask)){
					sqrDistance = (playerTargets[i].transform.position - transform.position).sqrMagnitude;
					if (sqrDistance < closestSqrDistance){
						closestIndex = i;
						closestSqrDistance = sqrDistance;
					}
				}
				}
			}
			if (closestIndex != -1){
				targetVisible = true;
				nearestPlayer = playerTargets[closestIndex].transform;
				// A visible player within 0.8 triggers the slam, but only when no damage, jump or
				// slam is already running. The boss becomes a trigger and cannot be hit until the
				// slam lands.
				if (!stateDamage && !stateJump && !animation.IsPlaying("thump")){
					if ((nearestPlayer.transform.position - transform.position).magnitude < 0.8f){
						animation.CrossFade("thump");
						stateThump = true;
						bulletCatcher.enable(false);
						collider.isTrigger = true;
						BarrageStop();
						AudioController.Play(m_audioThump, shadowBone);
						this.VoiceBark(m_voiceReactionAttack);
					}
				}
			}else{
				// With no visible player, the boss still aims at the nearest one regardless of
				// visibility or targetability, and targetVisible stays false.
				nearestPlayer = closestAvatar();
			}
			if (!m_chosenTarget || phaseState != 0 || firePauseValue > 0) m_chosenTarget = nearestPlayer;
			// When the damage clip finishes, the boss switches to the jump. The body goes
			// kinematic so the iTween move in JumpRelocate controls the position instead of the
			// rigidbody.
			if (stateDamage){
				if (animation["damage"].time >= animation["damage"].length){
					stateDamage = false;
					stateJump = true;
					rigidbody.isKinematic = true;
					JumpRelocate(phaseState);
				}
			}else if (stateJump){
				// During the jump the boss keeps turning toward the nearest player at turnAccel,
				// interpolating the yaw through the shortest arc.
				wantedAngle = Mathf.Atan2(nearestPlayer.position.x - transform.position.x, nearestPlayer.position.z - transform.position.z) * Mathf.Rad2Deg;
				Vector3 jumpAngles = transform.eulerAngles;
				jumpAngles.y = Mathf.LerpAngle(transform.eulerAngles.y, wantedAngle, turnAccel * Time.deltaTime);
				transform.eulerAngles = jumpAngles;
				// Landing restores the solid collider, the bullet catcher and the physics that
				// were disabled for the jump.
				if (animation["jump"].time >= animation["jump"].length){
					stateJump = false;
					bulletCatcher.enable(true);
					collider.isTrigger = false;
					rigidbody.isKinematic = false;
				}
			}else if (stateThump){
				m_timePassed = m_timePassed + Time.deltaTime;
				wantedAngle = Mathf.Atan2(nearestPlayer.position.x - transform.position.x, nearestPlayer.position.z - transform.position.z) * Mathf.Rad2Deg;
				Vector3 thumpAngles = transform.eulerAngles;
				thumpAngles.y = Mathf.LerpAngle(transform.eulerAngles.y, wantedAngle, turnAccel * 2 * Time.deltaTime);
				transform.eulerAngles = thumpAngles;
				// The slam lands once, 0.5 s into the clip. Switching isTrigger back to false is
				// both the guard against repeating and the return to a hittable state.
				if (collider.isTrigger && animation["thump"].time > 0.5f){
					bulletCatcher.enable(true);
					collider.isTrigger = false;
					damageParticles.SendMessage("Shockwave", shadowBone.position);
					damageParticles.SendMessage("CameraShake", 0.25f);
					bool hitSomeone = false;
					foreach (GameObject player in playerTargets){
						if (((cactus_behaviour)player.GetComponent(typeof(cactus_behaviour))).getCharacterTargetable()){
						// Every targetable player within 1.4 of the boss takes 6 damage.
						if ((player.transform.position - transform.position).magnitude < 1.4f){
							((cactus_behaviour)player.GetComponent(typeof(cactus_behaviour))).InflictDamage(6);
							hitSomeone = true;
						}
						}
					}
					// In phase 0 the slam result sets up the next gun cycle: a hit fills the burst
					// so the boss fires at once, and a miss empties it so the next active frame
					// falls through to a fire pause.
					if (phaseState==0){
						if (hitSomeone)	fireBurstValue = fireBurst;
						else fireBurstValue = 0;
					}
				}
				if (animation["thump"].time >= animation["thump"].length){
					stateThump = false;
				}
			}else{ //Active
				m_timePassed = m_timePassed + Time.deltaTime;
				// Normal attack behaviour for the current phase. Phase changes only happen in Die,
				// which also resets the timers and pattern indexes used here.
				switch (phaseState){
					case 0:
						//Chase and shoot (blade pinwheel)
						if (!animation.IsPlaying("shootingpause") 
						&& !animation.IsPlaying("shooting")) animation.CrossFade("shootingpause",0.75f);
						// The boss turns toward m_chosenTarget rather than the nearest player, so
						// it keeps aiming at one player for a whole burst.
						wantedAngle = Mathf.Atan2(m_chosenTarget.position.x - transform.position.x, m_chosenTarget.position.z - transform.position.z) * Mathf.Rad2Deg;
						Vector3 chaseAngles = transform.eulerAngles;
						chaseAngles.y = Mathf.LerpAngle(transform.eulerAngles.y, wantedAngle, turnAccel * Time.deltaTime);
						transform.eulerAngles = chaseAngles;
						// Keeps the boss inside the arena. If one more step of moveDirection would
						// leave radius 6.5 around the origin, the direction becomes the position
						// vector rotated 135 degrees about the up axis, which sends it inward
						// along a slant.
						if ((transform.position + moveDirection).magnitude > 6.5f){
							moveDirection = (Quaternion.AngleAxis(135,Vector3.up) * transform.position).normalized;
						}
						// Distance is measured from the shadow bone. Inside 4 units the boss keeps
						// its heading. Beyond that it steers toward the target, at a turn rate
						// running from 0 at distance 4 up to full at 6.
						float dist2D = Vector3.Distance(m_chosenTarget.transform.position, shadowBone.position);
						if (dist2D > 4){
							moveDirection = Vector3.MoveTowards(moveDirection, 
							(m_chosenTarget.transform.position-shadowBone.position).normalized, 
							Time.deltaTime * Mathf.InverseLerp(4,6,dist2D));
							moveDirection.Normalize();
						}
						moveDirectionEase = Vector3.MoveTowards(moveDirectionEase, moveDirection, Time.deltaTime*4);
						// Speed is phaseLoop+1 plus up to 1 for distance between 4 and 5.5. For
						// example, on the first loop at distance 4.75 the speed is 1 + 0.5 = 1.5.
						moveVelocity = moveDirectionEase*(phaseLoop+1+Mathf.InverseLerp(4,5.5f,dist2D));
						// Fire cycle: pause, then burst, then refill both. While no player is
						// visible the pause cannot drop below 0.5 s, so a burst never starts
						// without line of sight.
						if (firePauseValue > 0){
							firePauseValue -= Time.deltaTime;
							if (!targetVisible) firePauseValue = Mathf.Max(firePauseValue,0.5f);
						}else if (fireBurstValue > 0){
							if (!animation.IsPlaying("shooting")){
								animation.CrossFade("shooting", 0.1f);
								if (phaseLoop == 0) m_audioBarrageRef = new PoolableReference<AudioObject>(AudioController.Play("EnemyShotBossEggBarrage1", shadowBone));
								else m_audioBarrageRef = new PoolableReference<AudioObject>(AudioController.Play("EnemyShotBossEggBarrage2", shadowBone));
							}
							// The second loop drains the burst twice as fast and ticks the fire
							// rate 2.5 times as fast as the first loop, giving shorter but denser
							// bursts.
							fireBurstValue -= Time.deltaTime*(phaseLoop + 1);
							fireRateValue -= Time.deltaTime*(phaseLoop*1.5f + 1);
							if (fireRateValue <= 0){
								fireRateValue += fireRate;
								// Spread grows across the burst from 0.1 to 0.35. For example,
								// with fireBurst 2 and 1 s remaining, the spread is 0.1 + 0.5*0.25
								// = 0.225.
								float bulletSpread = 0.1f + (fireBurst-fireBurstValue)/fireBurst*0.25f;
								foreach (Transform gun in gunArray){
									// Each gun fires a three-bullet fan: left, straight and right.
									// Velocity is 4 times (phaseLoop+1) along the boss's facing.
									m_weaponParticles.particleEmitter.Emit(gun.position, transform.TransformDirection(new Vector3(bulletSpread,0,1) * 4 * (phaseLoop + 1)), 0.15f, 6, Color.white);
									m_weaponParticles.particleEmitter.Emit(gun.position, transform.TransformDirection(Vector3.forward * 4 * (phaseLoop + 1)), 0.15f, 6, Color.white);
									m_weaponParticles.particleEmitter.Emit(gun.position, transform.TransformDirection(new Vector3(-bulletSpread,0,1) * 4 * (phaseLoop + 1)), 0.15f, 6, Color.white);
									weaponFlashParticles.particleEmitter.Emit(gun.position, transform.TransformDirection(Vector3.forward*-0.01f), 0.6f, 0.1f, Color.white);
									damageParticles.SendMessage("muzzleFlash", gun.position + transform.TransformDirection(Vector3.forward) * (0.5f + Random.Range(-0.1f,0.3f) * (phaseLoop + 1)));
								}
							}
						}else{
							// Reaching here means the burst is used up. The boss plays the pause
							// clip, stops the barrage sound, and refills both timers for the next
							// cycle.
							if (!animation.IsPlaying("shootingpause")){
								animation.CrossFade("shootingpause", 0.25f);
								this.BarrageStop();
							}
							firePauseValue = firePause;
							fireBurstValue = fireBurst;
						}
					break;
					case 1:
						//Spin and shoot (circles)
						if(!animation.IsPlaying("spin")) animation.CrossFade("spin", 1.5f);
						// Spin speed ramps up by spinSpeed per second, reaching full speed after
						// about one second. The last step can overshoot slightly.
						if (currentSpinSpeed < spinSpeed) currentSpinSpeed += spinSpeed * Time.deltaTime;
						Vector3 spinAngles = transform.eulerAngles;
						spinAngles.y = transform.eulerAngles.y + currentSpinSpeed * Time.deltaTime;
						transform.eulerAngles = spinAngles;
						// On the second loop the boss also drifts. It is steered back along a -135
						// degree turn whenever the next step would pass radius 7.
						if (phaseLoop == 1){
							if ((transform.position + moveDirection).magnitude > 7){
								moveDirection = (Quaternion.AngleAxis(-135,Vector3.up) * transform.position).normalized;
							}
							moveDirectionEase = Vector3.MoveTowards(moveDirectionEase, moveDirection, Time.deltaTime*4);
							moveVelocity = moveDirectionEase;
						}
						bulletPatternTimer -= Time.deltaTime;
						bulletPatternType bulletSettings = null;
						if (phaseLoop == 0) bulletSettings = bulletPatterns[bulletPatternID];
						else bulletSettings = bulletPatterns2[bulletPatternID];
						// Time for a volley. The base angle turns by the pattern's rotation and
						// wraps into 0-360, so consecutive volleys form a spiral.
						if (bulletPatternTimer <= 0){
							fireAngle += bulletSettings.rotation;
							if (fireAngle > 360) fireAngle -= 360;
							else if (fireAngle < 0) fireAngle += 360;
							Vector3 direction = new Vector3();
							Vector3 sideDirection = new Vector3();
							// Shots are spread evenly around the circle. For example, 8 shots are
							// 45 degrees apart.
							float shotAngle = 360.0f / bulletSettings.shots;
							int skip = bulletSettings.skipStep;
							int skipCount = bulletSettings.skipCount;
							// The skip logic fires skipStep shots and then leaves skipCount+1
							// slots empty. For example, skipStep 2 and skipCount 1 give fire,
							// fire, gap, gap, repeated. A skipStep of 0 fires every slot.
							for (int shot = 0; shot < bulletSettings.shots; shot++){
									if (bulletSettings.skipStep != 0 && skip == 0){
										if (skipCount == 0){
											skip = bulletSettings.skipStep;
											skipCount = bulletSettings.skipCount;
										}else{
											skipCount -=1;
										}
									}else{
										if (bulletSettings.skipStep != 0) skip -= 1;
										direction.x = Mathf.Sin((fireAngle + shotAngle*shot) * Mathf.Deg2Rad);
										direction.z = Mathf.Cos((fireAngle + shotAngle*shot) * Mathf.Deg2Rad);
										
										sideDirection.x = Mathf.Sin((fireAngle + shotAngle*shot + 90) * Mathf.Deg2Rad);
										sideDirection.z = Mathf.Cos((fireAngle + shotAngle*shot + 90) * Mathf.Deg2Rad);
										// Each bullet starts 0.9 out from the centre. Its velocity
										// is radial speed plus a perpendicular skew, which curls
										// the ring sideways.
										m_weaponParticles.particleEmitter.Emit(transform.position + new Vector3(0, 0.5f, 0) + direction * 0.9f, direction * bulletSettings.speed + sideDirection * bulletSettings.skew, 0.15f, 6, Color.white);
										weaponFlashParticles.particleEmitter.Emit(transform.position + new Vector3(0, 0.5f, 0) + direction * 0.9f, direction * -0.1f, 0.3f, Random.Range(0.1f,0.2f), Color.white);
									}
							}
							AudioController.Play("EnemyShotTurret", shadowBone.position);
							bulletPatternLoopCount++;
							// Because the test is > loop, each pattern fires loop+1 volleys before
							// the next one starts. For example, loop 2 gives 3 volleys. The index
							// wraps to the first pattern.
							if (bulletPatternLoopCount > bulletSettings.loop){
								bulletPatternLoopCount = 0;
								bulletPatternID++;
								if (phaseLoop == 0){
									if (bulletPatternID >= bulletPatterns.Length) bulletPatternID = 0;
									bulletSettings = bulletPatterns[bulletPatternID];
								}else{
									if (bulletPatternID >= bulletPatterns2.Length) bulletPatternID = 0;
									bulletSettings = bulletPatterns2[bulletPatternID];
								}
							}
							// Adding the delay instead of assigning it carries any overshoot
							// forward. After a pattern change, the new pattern's delay applies.
							bulletPatternTimer += bulletSettings.delay;
						}
					break;
					case 2:
						//Chase projector (Missile swap)
						if(!animation.IsPlaying("missile")) animation.CrossFade("missile", 0.5f);
						// Phase 2 turns at half turnAccel toward the nearest player. The launcher
						// position is recorded before and after the turn.
						wantedAngle = Mathf.Atan2(nearestPlayer.position.x - transform.position.x, nearestPlayer.position.z - transform.position.z) * Mathf.Rad2Deg;
						Vector3 oldMissileArrayPosition = missileArray[missileID].position;
						Vector3 missileAngles = transform.eulerAngles;
						missileAngles.y = Mathf.LerpAngle(transform.eulerAngles.y, wantedAngle, turnAccel * 0.5f * Time.deltaTime);
						transform.eulerAngles = missileAngles;
						// This leaves the negated distance the current launcher moved during this
						// frame's rotation. Dividing by deltaTime below turns it into the
						// launcher's swing velocity.
						oldMissileArrayPosition -= missileArray[missileID].position;
						// The boss backs away along its facing, with a pull toward the origin of
						// 0.15 times its position. Speed is moveSpeed*0.5*(phaseLoop+1).
						moveVelocity = (transform.TransformDirection(new Vector3(0,0,-1)) - transform.position * 0.15f).normalized * moveSpeed * 0.5f * (phaseLoop+1);
						// The launch timer only advances while a player is visible, and twice as
						// fast on the second loop.
						if (targetVisible) missileTimeCount += Time.deltaTime * (phaseLoop + 1);
						if (missileTimeCount > missileTime){
							missileTimeCount-=missileTime;
							Transform lockMissile = (Transform)Instantiate(missilePrefab, missileArray[missileID].position, missileArray[missileID].rotation);
							lockMissile.rigidbody.velocity = -oldMissileArrayPosition/Time.deltaTime + rigidbody.velocity;
							// The fired launcher recoils back from an offset to its rest position
							// over missileTime*5/(phaseLoop+1) seconds. The missile itself
							// inherits the launcher's swing velocity plus the body's velocity.
							iTween.MoveFrom(missileArray[missileID].gameObject, new Hash{ { "position", missileArray[missileID].localPosition - new Vector3(-0.11767f,0.2856221f,0.0416125f)}, { "time", missileTime*5/(phaseLoop + 1)},{"islocal", true},{"easetype", "easeInOutExpo"}});
							missileID++;
							if (missileID >= missileArray.Length){
								missileID = 0;
							}
						}
						// The second loop adds ring volleys from missileBulletPatterns during the
						// missile phase. The skip and loop rules are the same as phase 1, with a
						// smaller spawn radius.
						if (phaseLoop == 1){
							bulletPatternTimer -= Time.deltaTime;
							if (bulletPatternTimer <= 0){
								fireAngle += missileBulletPatterns[bulletPatternID].rotation;
								if (fireAngle > 360) fireAngle -= 360;
								else if (fireAngle < 0) fireAngle += 360;
								Vector3 direction = new Vector3();
								Vector3 sideDirection = new Vector3();
								float shotAngle = 360.0f / missileBulletPatterns[bulletPatternID].shots;
								int skip = missileBulletPatterns[bulletPatternID].skipStep;
								int skipCount = missileBulletPatterns[bulletPatternID].skipCount;
								for (int shot = 0; shot < missileBulletPatterns[bulletPatternID].shots; shot++){
									if (missileBulletPatterns[bulletPatternID].skipStep != 0 && skip == 0){
										if (skipCount == 0){
											skip = missileBulletPatterns[bulletPatternID].skipStep;
											skipCount = missileBulletPatterns[bulletPatternID].skipCount;
										}else{
											skipCount -=1;
										}
									}else{
										if (missileBulletPatterns[bulletPatternID].skipStep != 0) skip -= 1;
										direction.x = Mathf.Sin((fireAngle + shotAngle*shot) * Mathf.Deg2Rad);
										direction.z = Mathf.Cos((fireAngle + shotAngle*shot) * Mathf.Deg2Rad);
										
										sideDirection.x = Mathf.Sin((fireAngle + shotAngle*shot + 90) * Mathf.Deg2Rad);
										sideDirection.z = Mathf.Cos((fireAngle + shotAngle*shot + 90) * Mathf.Deg2Rad);
										m_weaponParticles.particleEmitter.Emit(transform.position + new Vector3(0, 0.5f, 0) + direction * 0.6f, direction*missileBulletPatterns[bulletPatternID].speed + sideDirection * missileBulletPatterns[bulletPatternID].skew, 0.15f, 6, Color.white);
										weaponFlashParticles.particleEmitter.Emit(transform.position + new Vector3(0, 0.5f, 0) + direction * 0.6f, direction * -0.1f, 0.2f, Random.Range(0.2f, 0.3f), Color.white);
									}
								}
								AudioController.Play("EnemyShotTriple", shadowBone.position);
								bulletPatternLoopCount++;
								if (bulletPatternLoopCount > missileBulletPatterns[bulletPatternID].loop){
									bulletPatternLoopCount = 0;
									bulletPatternID++;
									if (bulletPatternID >= missileBulletPatterns.Length) bulletPatternID = 0;
								}
								// The pattern index may have just advanced, so this is the next
								// pattern's delay.
								bulletPatternTimer += missileBulletPatterns[bulletPatternID].delay;
							}
						}
						break;
				}
			} //End of behaviours
			
				
				
			//Notify players of gained lives
			
			int livingPlayerCount = 0;
			// A drop in the number of targetable players since the last fighting frame triggers a
			// low-priority taunt. It is skipped if any voice is playing or queued.
			foreach (GameObject player in playerTargets){
				if (((cactus_behaviour)player.GetComponent(typeof(cactus_behaviour))).getCharacterTargetable()) livingPlayerCount ++;
			}
			
			if (livingPlayerCount < m_livingPlayerCount) this.VoiceBark(m_voiceSuccess, voiceType.lowPriority);
			m_livingPlayerCount = livingPlayerCount;
			
			
			} //End of character state
		else if (characterState == 2){ //Dying
			// Dying: the indicator is hidden every frame while the death clip plays.
			bodyMesh.renderer.materials[0].SetColor("_Indicator",Color.clear);
		}else if (characterState == 3){ //Dead
			// Dissolves the body over 10 s by raising the material cutoff from 0 to 1, then
			// deactivates the object. OnDisable resets the cutoff.
			deathFade += Time.deltaTime;
			if (deathFade < 10) bodyMesh.renderer.materials[0].SetFloat("_Cutoff", Mathf.Lerp(0,1,deathFade/10));
			else gameObject.SetActive(false);
		}else if (characterState == 4){ //Stun
			// The lockdown loop starts when the lock clip has ended or is within 0.2 s of its end.
			if (!animation.IsPlaying("lock") || animation["lock"].time > animation["lock"].length - 0.2f){
				animation.CrossFade("lockdown", 0.2f);
			}
			//Constants
			m_timePassed = m_timePassed + Time.deltaTime;
			// Stun drains one second per second. Color.Lerp clamps its factor, so the full stun
			// tint holds until the last second and then fades back.
			stunTime -= Time.deltaTime*1;
			originalMat.color = Color.Lerp(tintNormal, tintStun, stunTime);
			//Lockdown
			lockdown.position = transform.position;
			// Mask offset tracks the stun remaining out of 5 s. For example, 5 s gives offset 0,
			// 2.5 s gives 0.5 and 0 gives 1.
			lockdown.renderer.material.SetTextureOffset("_MaskTex", new Vector2(1-stunTime/5,0));
			Vector3 lockdownAngles = lockdown.eulerAngles;
			lockdownAngles.y = lockdown.eulerAngles.y - Time.deltaTime*20;
			lockdown.eulerAngles = lockdownAngles;
			// Starts the lockdown fade-out once, in the final second.
			if (stunTime < 1 && !lockdown.animation.IsPlaying("lockdownFadeOut")) lockdown.animation.Play("lockdownFadeOut");
			if (stunTime <= 0){
				stunTime = 0;
				characterState = 0;
				// A stun during a phase break leaves stateJump set. The interrupted relocation
				// jump restarts here, with the collider back as a trigger.
				if (stateJump){
					bulletCatcher.enable(false);
					collider.isTrigger = true;
					JumpRelocate(phaseState);
				}
			}
		}else if (characterState == 5){ //Dialogue
			// Turns to the requested facing over 0.5 s using smoothstep easing, 3p^2 - 2p^3. If
			// the start angle already equals the target, it snaps.
			if (m_dialogueFacingPercent != 1){
				if (m_dialogueFacingStart != m_dialogueFacing){
					m_dialogueFacingPercent = Mathf.Min(1, m_dialogueFacingPercent + Time.deltaTime*2);
					Vector3 turnAngles = transform.eulerAngles;
					turnAngles.y = Mathf.LerpAngle(m_dialogueFacingStart, m_dialogueFacing, 3*(m_dialogueFacingPercent*m_dialogueFacingPercent) - 2*(m_dialogueFacingPercent*m_dialogueFacingPercent*m_dialogueFacingPercent));
					transform.eulerAngles = turnAngles;
				}else{
					m_dialogueFacingPercent = 1;
					Vector3 facingAngles = transform.eulerAngles;
					facingAngles.y = m_dialogueFacing;
					transform.eulerAngles = facingAngles;
				}
				// The talk or idle animation starts only once the turn is complete.
				if (m_dialogueFacingPercent == 1) dialogueAnimate (m_dialogueSpeaking);
			}
			moveVelocity = Vector3.zero;
		}
		
		
		// Kinematic means the body is being moved by iTween for a jump, so physics velocity is
		// left alone.
		if (!rigidbody.isKinematic) rigidbody.velocity = moveVelocity;
		
		
		//Damage event
		//Take buffer damage, then update itemspawner, destroy if necessary
		if (hitPoints > 0 && m_damageBuffer > 0){
			// Damage counts toward item drops even when this hit finishes the phase.
			hitPoints -= m_damageBuffer;
			DamageCount += m_damageBuffer;
			if (hitPoints <= 0){
				//Increment player count of kills
				int playerID = 0;
				// Kill points are split by each player's share of the damage in this phase. For
				// example, with ratios [30,10,0,0,0] and 150 points, player 0 gets 112 and player
				// 1 gets 37. Points are truncated, and slot 4 counts toward the total but is never
				// awarded.
				float pointsTotal = GetPoints();
				int damageTotal = sumDamageRatios();
				foreach ( int i in m_damageRatios){
					if (i > 0 && playerID < 4){
						float damageShare = i;
						damageShare /= damageTotal;
						((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).addPlayerKill(playerID, (int)(damageShare * pointsTotal), 5.0f);
					}
					playerID++;
				}
				
				// Clearing the ratios here means each phase split counts only the damage dealt
				// during that phase.
				StartCoroutine(Die());
				clearDamageRatios();
			}else{
				//Send to live flash update
				Damage();
			}
			// Any damage buffered during the frame of death or a phase break is dropped here.
			m_damageBuffer = 0;
		}
		
		//Damaged flash function
		if (damageFlash || m_damageFlashTimer > 0 || m_damageFlashQueue > 0){
			m_damageFlashTimer -= Time.deltaTime;
			if (m_damageFlashTimer <= 0){
				if (damageFlash){
					damageFlash = false;
					m_damageFlashTimer += m_damageFlashTimeOff;
					bodyMesh.renderer.material = originalMat;
				}else if (m_damageFlashQueue > 0){
					m_damageFlashQueue = Mathf.Max(0, m_damageFlashQueue - 1);
					damageFlash = true;
					m_damageFlashTimer += m_damageFlashTimeOn;
					bodyMesh.renderer.material = damageFlashMat;
				}else{
					m_damageFlashTimer = 0;
				}
			}
		}
		
		//VOice system
		if (m_voiceQueue != null && !m_voiceSource.isPlaying){
			m_voiceSource.clip = m_voiceQueue;
			m_voiceQueue = null;
			m_voiceSource.Play();
		}
	}
	
	//OTHER FUNCTIONS
	//Movement
	public virtual void JumpRelocate(int _state){
		jetParticleAnimation.Play();
		animation.Play("jump");
		// Phase 1 spins in the arena centre, so the boss always jumps back to the origin and later
		// circles with a -90 degree heading.
		if (_state == 1){ //Center jump if state 1
			iTween.MoveTo(gameObject, new Hash{
				{"x", 0f},
				{"z", 0f},
				{"delay", 0.2f},
				{"time", 1.8f},
				{"easetype", "easeInOutExpo"}
			});
			StartCoroutine(SetMoveDirection(1.8f, -90));
		}else{ //Irregular distance center jump
			// Other phases jump away from the players' average position.
			Vector3 averagePosition = Vector3.zero;
			foreach (GameObject player in playerTargets) averagePosition += player.transform.position;
			averagePosition = averagePosition/playerTargets.Length;
			float averageDistance = averagePosition.magnitude;
			// The landing spot is on the opposite side from the players' average position, at 5 -
			// d. For example, with players averaged 2 units along +x, the factor is 1 - 0.4 = 0.6
			// and the spot is 3 units along -x. The spot reaches the centre at d = 5.
			Vector3 chargeSpot = averagePosition.normalized*(averageDistance*-0.2f + 1)*-5;
			iTween.MoveTo(gameObject, new Hash{
				{"x", chargeSpot.x},
				{"z", chargeSpot.z},
				{"delay", 0.2f},
				{"time", 1.8f},
				{"easetype", "easeInOutExpo"}
			});
			StartCoroutine(SetMoveDirection(1.8f, 0));
		}
	}
	/// <summary>
	/// Waits until the jump lands, then heads toward the closest player, rotated by _angleOffset
	/// degrees about the up axis.
	/// </summary>
	public virtual IEnumerator SetMoveDirection(float _delay, float _angleOffset){
		yield return new WaitForSeconds(_delay);
		moveDirection = Quaternion.AngleAxis(_angleOffset, Vector3.up) * (closestAvatar().position-transform.position).normalized;
	}
	
	
	
	
	//Step on me
	public virtual void knockBack(Vector3 movement){
	}
	
	//Electrocution
	public virtual void stun(float stunLength){
		// A stun while fighting cancels any relocation in progress. The iTween move stops and the
		// body becomes solid and hittable.
		if (characterState == 0){
			if (collider.isTrigger){ //If we're in the middle of relocation
				originalMat.SetColor("_Indicator", Color.Lerp(new Color(1.0f,0.1f,0.1f,1),new Color(0.1f,0.5f,1.0f,1), hitPoints/maxHitPoints));
				// A jump more than 1 s along is abandoned. A stun during the damage clip sets
				// stateJump instead, so Update restarts the relocation when the stun ends.
				if (stateJump && animation.IsPlaying("jump") && animation["jump"].time > 1){ //Stop jumping
					stateJump = false;
				}
				if (stateDamage) stateJump = true;
				iTween.Stop(gameObject);
				stateDamage = false;
				stateThump = false;
				bulletCatcher.enable(true);
				collider.isTrigger = false;
				rigidbody.isKinematic = false;
			}
			animation.CrossFade("lock", 0.1f);
			characterState = 4;
		}else if (characterState < 2){
			// Reached only in the spawn state. The tint is set here because the stun branch of
			// Update, which normally drives it, does not run while spawning.
			originalMat.color = tintStun;
		}
		// The lockdown ring is created on first use. If it is already fading out, its clip
		// restarts so the ring stays visible.
		if (characterState == 4 || characterState < 2){ //Player performs stun locking
			if (lockdown == null) lockdown = (Transform)Instantiate(lockdownPrefab);
			else if (stunTime < 1) lockdown.animation.CrossFade(lockdown.animation.clip.name, 0.1f);
			lockdown.position = transform.position;
		}
		// Stun lasts half the requested length and only ever lengthens. For example, stunLength 4
		// sets 2 s unless more than 2 s remain.
		if (stunLength * 0.5f > stunTime) stunTime = stunLength * 0.5f;
		//Reset attack things
		BarrageStop();
		// Every attack timer restarts, so when the stun ends the boss resumes with a full pause,
		// then a burst, and a spin-up from zero.
		fireBurstValue = fireBurst;
		firePauseValue = firePause;
		currentSpinSpeed = 0;
		missileTimeCount = 0;
	}
	
	//Bullets
	public virtual void ParticleCollision(GameObject other){
		// Each bullet particle deals 1 damage plus any stun bonus. It is credited to the shooter's
		// ID, or to slot 4 when the ID is missing or -1.
		int playerID = 4; //Mystery player ID
		if (other.GetComponent(typeof(bullet_id_behaviour))) playerID = ((bullet_id_behaviour)other.GetComponent(typeof(bullet_id_behaviour))).getPlayerID();
		if (playerID == -1) playerID = 4;
		int totalDamage = StunDamage(1);
		m_damageBuffer += totalDamage;
		m_damageRatios[playerID] =  m_damageRatios[playerID] + totalDamage;
	}
	
	/// <summary>
	/// While stunned, each damage point adds 0.5 to the bucket and every whole point is paid out as
	/// +1. For example, three 1-damage hits deal 1, 2 and 1. Leftover fractions carry over.
	/// </summary>
	public virtual int StunDamage(int _damage){
		int damage = _damage;
		if (stunTime > 0) stunDamageBucket += _damage * 0.5f;
		while (stunDamageBucket >= 1){ //Extra stun damage for stunned enemies
			damage += 1;
			stunDamageBucket--;
		}
		return damage;
	}
	
	/// <summary>
	/// Hit points as seen by a cannonball while stunned, divided by 1.5 and rounded up to match the
	/// stun bonus. For example, 100 becomes 67.
	/// </summary>
	public virtual int GetStunHitPoints(){
		float hitPointsLeft;
		if (stunTime == 0) hitPointsLeft = hitPoints;
		else 			   hitPointsLeft = Mathf.Ceil(hitPoints/1.5f);
		return (int)hitPointsLeft;
	}
	
	/// <summary>
	/// Score bonus for breaking the phase quickly: 1.5x at 5 s or less since the last phase break,
	/// falling linearly to 1x at 10 s. For example, 7.5 s gives 1.25x.
	/// </summary>
	public virtual int GetPoints(){
		float points = enemyPoints;
		points *= Mathf.Lerp(1, 1.5f, Mathf.InverseLerp(10,5,m_timePassed));
		return (int)points;
	}
	
	//Damage
	public virtual void Damage(){
		//Emit particles
		for (int i = 0; i < m_damageBuffer; i++) damageParticles.SendMessage("DamageBoss", shadowBone.position);
		//Update health bar
		originalMat.SetColor("_Indicator", Color.Lerp(new Color(1.0f,0.1f,0.1f,1),new Color(0.1f,0.5f,1.0f,1), hitPoints/maxHitPoints));
		// The indicator runs from red at zero health to blue at full health.
		indicatorScript.setColor(Color.Lerp(new Color(1.0f,0.1f,0.1f,1),new Color(0.1f,0.5f,1.0f,1), hitPoints/maxHitPoints));
		// The boss health bar spans all six phases. For example, phaseLoop 0, phaseState 1 and
		// half health give (3 + 1 + 0.5)/6 = 0.75.
		float bossHealthCalc = (1-phaseLoop) * 3 + (2-phaseState) + (hitPoints/maxHitPoints);
		bossHealthCalc /= 6;
		hudScript.SetBossHealth(bossHealthCalc);
		//Drop items calculations
		int damageDropCount = 0;
		// Every DamageThreshold points of accumulated damage drops dropCount items. The remainder
		// carries over to later hits.
		while (DamageCount >= DamageThreshold){
			DamageCount -= DamageThreshold;
			damageDropCount += dropCount;
		}
		if (damageDropCount != 0) itemManager.spawnItem(transform.position, damageDropCount);
		//flash or queue
		if (!damageFlash && m_damageFlashQueue == 0 && m_damageFlashTimer == 0){
			damageFlash = true;
			m_damageFlashTimer = m_damageFlashTimeOn;
			bodyMesh.renderer.material = damageFlashMat;
			m_damageFlashQueue = Mathf.Min(m_damageFlashMax, m_damageFlashQueue + (m_damageBuffer - 1));
		}else{
			m_damageFlashQueue = Mathf.Min(m_damageFlashMax, m_damageFlashQueue + m_damageBuffer);
		}
	}
	/// <summary>
	/// Total damage this phase. It is the divisor for the kill-point shares.
	/// </summary>
	public virtual int sumDamageRatios(){
		int sum = 0;
		foreach (int i in m_damageRatios) sum += i;
		return sum;
	}
	
	/// <summary>
	/// The increment happens inside the assignment, so the loop has no body.
	/// </summary>
	public virtual void clearDamageRatios(){
		for (int i = 0; i < m_damageRatios.Length; m_damageRatios[i++] = 0);
	}
	
	/// <summary>
	/// Driven by the iTween value tween in Die, from 0 to 1. It fades the indicator from red up to
	/// the colour for current health.
	/// </summary>
	public virtual void IndicatorFadeUp(float value){
		originalMat.SetColor("_Indicator", Color.Lerp(new Color(1.0f,0.1f,0.1f,1), Color.Lerp(new Color(1.0f,0.1f,0.1f,1), new Color(0.1f,0.5f,1.0f,1), hitPoints/maxHitPoints), value));
	}
	
	//Death
	public virtual IEnumerator Die(){
		// Every bullet on screen is slowed into fading particles, and missiles are removed, at
		// each phase break as well as at the final death.
		fadeBullets();
		BarrageStop();
		//Damage Count
		float hitPointRatio = (1-phaseLoop) * 3 + (2-phaseState);
		hitPointRatio /= 6;
		hudScript.SetBossHealth(hitPointRatio);
		//Turn off damage flash
		m_timePassed = 0;
		m_damageFlashTimer = 0;
		m_damageFlashQueue = 0;
		//Play midways take em down sounds
		AudioController.Play(m_audioFlinch, shadowBone.position);
		// Phases run (0,0), (0,1), (0,2), (1,0), (1,1), (1,2), given as (phaseLoop, phaseState).
		// Only a break in (1,2) takes the final-death branch.
		if (phaseLoop < 1 || phaseState < 2){ //If not the last phase
			this.VoiceBark(m_voiceInjury, voiceType.interupt);
			phaseState++;
			if (phaseState > 2){
				phaseState = 0;
				phaseLoop++;
			}
			//Basic variable reset
			hitPoints = (int)maxHitPoints;
			originalMat.SetColor("_Indicator", new Color(1.0f,0.1f,0.1f,1));
			iTween.ValueTo(gameObject, new Hash {
				{"from", 0f},{"to", 1f},{"delay", 1.5f},{"time", 1.2f},{"easetype", "easeInCubic"},{"onupdate", "IndicatorFadeUp"}
			});
			firePauseValue = firePause;
			fireBurstValue = fireBurst;
			currentSpinSpeed = 0;
			missileTimeCount = 0;
			fireAngle = 0;
			bulletPatternID = 0;
			bulletPatternLoopCount = 0;
			bulletPatternTimer = 0;
			//Jump boss
			bulletCatcher.enable(false);
			// Plays the damage clip now. Update turns it into the relocation jump when the clip
			// ends.
			collider.isTrigger = true;
			animation.Stop();
			animation.Play("damage");
			stateDamage = true;
			stateJump = false;
			stateThump = false;
			moveDirectionEase = Vector3.zero;
			//remove stun
			characterState = 0;
			// A phase break ends any stun. The lockdown ring fades out.
			stunTime = 0;
			originalMat.color = tintNormal;
			if (lockdown != null) lockdown.animation.Play("lockdownFadeOut");
			//Emit break-boss effects
			damageParticles.SendMessage("DeathBossFlinch", shadowBone.position);
			//Drop items calculations
			int DamageDropCount = 0;
			// Damage overflow not yet turned into drops is paid out at the break.
			while (DamageCount >= DamageThreshold){
				DamageCount -= DamageThreshold;
				DamageDropCount += dropCount;
			}
			if (DamageDropCount != 0) itemManager.spawnItem(transform.position, DamageDropCount);
			//Drop time items
			itemManager.forceSpawnTime(transform.position,1);
			m_pickupCount += 0.5f * GameManager.GetFactor(0.5f);
			if (m_pickupCount >= 1.0f){
				m_pickupCount -= 1.0f;
				itemManager.forceSpawnPickup(transform.position);
			}
			//Advance to next track
			if (phaseState == 0 || phaseState == 2) ((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).AdvanceTrack();
		}else{
			// While invulnerable, the final blow stops here and the death sequence does not start.
			if (invulnerable) yield break;
			//Final death
			this.VoiceBark(m_voiceDefeat, voiceType.interupt);
			// State 2 keeps the fight logic from running while the death clip plays.
			characterState = 2;
			bulletCatcher.enable(false);
			collider.isTrigger = true;
			animation.Stop();
			animation.Play("death");
			AudioController.Play(m_audioDeath, shadowBone.position);
			if (lockdown != null) lockdown.animation.Play("lockdownFadeOut");
			//Emit death cutscene effects
			damageParticles.SendMessage("DeathBoss", shadowBone.position);
			bodyMesh.renderer.materials[0].SetColor("_Indicator",Color.clear);
			indicatorScript.setFadeState((int)FadeState.DEAD);
			//Drop items
			itemManager.spawnItem(transform.position, dropCount);
			itemManager.setDispenseDisabled(false);
			//Wait for fade up of summary, spawn summary machines
			if (GameObject.FindWithTag("spawnmanager")) GameObject.FindWithTag("spawnmanager").BroadcastMessage("smEnemyDeath", 1);
			// The push-away object is enabled after 2 s.
			yield return new WaitForSeconds(2);
			m_pushAway.gameObject.SetActive(true);
			// The indicator spawns out only if nothing has moved the boss out of the dying state
			// during the wait.
			if (characterState == 2) indicatorScript.setFadeState((int)FadeState.SPAWNOUT);
		}
	}
	
	/// <summary>
	/// Moves every live bullet from both bullet emitters into fadeParticles at 10% speed with 1 s
	/// of energy, so they fade out instead of hitting players. Each missile is replaced by one
	/// fading particle and destroyed.
	/// </summary>
	public virtual void fadeBullets(){
		//Collect particles
		Particle[] shotParticles = m_weaponParticles.particleEmitter.particles;
		m_weaponParticles.particleEmitter.ClearParticles();
		Particle[] accelParticles = m_weaponAccelParticles.particleEmitter.particles;
		m_weaponAccelParticles.particleEmitter.ClearParticles();
		//combine particles
		Particle[] transferParticles = new Particle[shotParticles.Length + accelParticles.Length];
		// Shot particles fill the front of the combined array and accelerated particles follow.
		int index = 0;
		foreach (Particle p in shotParticles){
			transferParticles[index] = p;
			index++;
		}
		foreach (Particle p in accelParticles){
			transferParticles[index] = p;
			index++;
		}
		//Set all to base velocity
		for (int i = 0; i < transferParticles.Length; i++){
			// Setting startEnergy and energy to 1 gives every transferred particle the same
			// one-second life.
			transferParticles[i].velocity = transferParticles[i].velocity * 0.1f;
			transferParticles[i].startEnergy = 1;
			transferParticles[i].energy = 1;
		}
		// Assigning the array replaces whatever fadeParticles held before.
		fadeParticles.particles = transferParticles;
		//Convert missiles into particles, destroy
		GameObject[] missiles = GameObject.FindGameObjectsWithTag("missile");
		foreach (GameObject missile in missiles){
			fadeParticles.Emit(missile.transform.TransformPoint(Vector3.forward*0.4f), missile.rigidbody.velocity*0.1f, 0.2f, 1.0f, Color.white);
			Destroy(missile);
		}
	}
	
	/// <summary>
	/// Cannonball damage is ignored once the buffered damage is already lethal.
	/// </summary>
	public virtual void cannonballHit(cannonballBehaviour _cannonballScript){
		if (hitPoints - m_damageBuffer > 0){
			// The cannonball evaluates its damage against the stun-adjusted hit points, and the
			// stun bonus is added on top.
			int totalDamage = StunDamage(_cannonballScript.evaulateDamage(GetStunHitPoints(), 0, Vector3.zero));
			m_damageBuffer += totalDamage;
			int playerID = _cannonballScript.getPlayerID();
			m_damageRatios[playerID] = m_damageRatios[playerID] + totalDamage;
		}
	}
	
	//Attribute mods
	public virtual void setInvulnerable(bool value) {invulnerable = value;}
	/// <summary>
	/// Nearest player by squared distance, ignoring visibility and targetability.
	/// </summary>
	public virtual Transform closestAvatar(){
		int closestIndex = -1;
		float closestSqrDistance = Mathf.Infinity;
		float sqrDistance;
		for (int i = 0; i < playerTargets.Length; i++){
			sqrDistance = (playerTargets[i].transform.position - transform.position).sqrMagnitude;
			if (sqrDistance < closestSqrDistance){
				closestIndex = i;
				closestSqrDistance = sqrDistance;
			}
		}
		return playerTargets[closestIndex].transform;
	}
	
	//Barrage audio control
	private void BarrageStop(){
		// The handle may point to a pooled object that is gone, so Get can return null. The
		// reference is cleared in both cases.
		if (m_audioBarrageRef != null){
			AudioObject barrage = m_audioBarrageRef.Get();
			if (barrage != null) barrage.Stop();
			m_audioBarrageRef = null;
		}
	}
	
	//Play voice on source
	private void VoiceBark(VoiceBank _bark){
		// Normal priority replaces whatever clip is queued but does not cut off a clip that is
		// playing.
		this.VoiceBark(_bark, voiceType.normal);
	}
	/// <summary>
	/// A random clip index is passed through the bank's validateIndex. lowPriority only queues when
	/// nothing is playing or queued, and interupt stops the playing clip and queues the new one.
	/// </summary>
	private void VoiceBark(VoiceBank _bark, voiceType _type){
		// An empty bank does nothing.
		if (_bark.m_array.Length > 0){
			int choice = _bark.validateIndex(Random.Range(0, _bark.m_array.Length));
			switch (_type){
				case voiceType.normal:
					m_voiceQueue = _bark.m_array[choice];
					break;
				case voiceType.lowPriority:
					if (!m_voiceSource.isPlaying && m_voiceQueue == null) m_voiceQueue = _bark.m_array[choice];
					break;
				case voiceType.interupt:
					m_voiceSource.Stop();
					m_voiceQueue = _bark.m_array[choice];
					break;
			}
		}
	}
	
	//-------------------------------------------------------------
	//Dialogue information
	public virtual void dialogueTalk(float _facing){
		// Sets the speaker flag before dialogueStart, which may animate immediately. dialogueStart
		// also enters state 5 unless dying, which decides the camera bone passed here.
		m_dialogueSpeaking = true;
		m_dialogueFacing = _facing;
		//Change target to dialogue camera
		dialogueStart();
		((LevelManager)GameObject.Find("LevelManager").GetComponent(typeof(LevelManager))).dialogueStart((characterState == 5)?m_cameraBone:m_cameraBoneDeath);
		// Speakers and listeners are placed on different render layers.
		dialogueVisible(true);
	}
	public virtual void dialogueListen(GameObject _target){
		m_dialogueSpeaking = false;
		// The listener turns toward the target. Without a target it keeps the previously requested
		// facing.
		if (_target) m_dialogueFacing = Mathf.Atan2(_target.transform.position.x - transform.position.x, _target.transform.position.z - transform.position.z) * Mathf.Rad2Deg;
		dialogueStart();
		dialogueVisible(false);
	}
	public virtual void dialogueVisible(bool _value){
		if (_value) bodyMesh.gameObject.layer = 26;
		else bodyMesh.gameObject.layer = 12;
	}
	/// <summary>
	/// Leaves dialogue only from state 5, so a dying boss stays dying. It advances the level track,
	/// returns to fighting, and fades the dialogue idle out over 0.6 s.
	/// </summary>
	public virtual IEnumerator dialogueOver(){
		if (characterState == 5){
			((LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).AdvanceTrack();
			characterState = 0;
			animation.Blend("dialogue_idle", 0, 0.6f);
			yield return new WaitForSeconds(0.6f);
			// Stops the idle clip only if its blend weight has actually faded, so a new dialogue
			// idle started during the wait is not cut off.
			if (animation["dialogue_idle"].weight < 0.1f) animation.Stop("dialogue_idle");
		}
	}
	/// <summary>
	/// The dying state is preserved, so dialogue during the death sequence does not revive the
	/// fight logic.
	/// </summary>
	public virtual void dialogueStart(){
		if (characterState != 5 && characterState != 2) characterState = 5;
		// With no facing requested, the boss animates at once. Otherwise Update's dialogue branch
		// turns it from the current yaw and animates afterwards.
		if (m_dialogueFacing == -1.0f){
			m_dialogueFacingPercent = 1.0f;
			dialogueAnimate(m_dialogueSpeaking);
		}else{
			m_dialogueFacingPercent = 0;
			m_dialogueFacingStart = transform.eulerAngles.y;
			wantedAngle = m_dialogueFacing;
		}
	}
	
	/// <summary>
	/// The speaker also refocuses the dialogue camera. The death clip is not overridden by dialogue
	/// clips while dying.
	/// </summary>
	public virtual void dialogueAnimate(bool _speaker){
		if (_speaker){
			((LevelManager)GameObject.Find("LevelManager").GetComponent(typeof(LevelManager))).dialogueStart((characterState == 5)?m_cameraBone:m_cameraBoneDeath);
			if (characterState != 2) animation.CrossFade("dialogue_talk", 0.4f);
		}else{
			if (characterState != 2) animation.CrossFade("dialogue_idle", 0.4f);
		}
	}
	
	//####_PRE_BATTLe_####
	public virtual void dialogueIntro(int _playerID){
		// Queues the pre-fight exchange chosen by player ID, alternating boss lines and player
		// lines.
		LevelManager myLevelManager = (LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager));
		switch (_playerID){
			case 0: //Hera
				myLevelManager.dialogueAdd("Rats! Sneaky filthy rats scurrying around my hold!\nAnd here is another one! A nasty little stowaway!\nI'll toss you out the airlock like all the other vermin!",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("Don't call me a stowaway, I'm an officer of the law\nand you're under arrest! Throw your arms on the\nground and come quietly!");
				myLevelManager.dialogueAdd("Big words for a little android running on battery!\nWe'll see how long this lasts before you get\ntired of playing cop!",m_dialogueName, gameObject, -1, 1);
				break;
			case 1: //Holly
				myLevelManager.dialogueAdd("Rats! Sneaky filthy rats scurrying around my hold!\nBut this is unexpected, it's Holly the bureaucrat!\nWhat's wrong, am I late with an inventory report?",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("Em-Em-Embryo! You've, uh, gone too far!\nAnd, umm, and I'm here to stop you! So, stop!");
				myLevelManager.dialogueAdd("AHAHAHAHAHAHAHAHAHAHAHAHAHAHAHAHA!",m_dialogueName, gameObject, -1, 1);
				break;
			case 2: //Lemon
				myLevelManager.dialogueAdd("Rats! Sneaky filthy rats scurrying around my hold!\nNow this rat looks familiar! Little Lemon,\ndown from medical! Did someone skin their knee?",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("You'll have more than a skinned knee when I'm\nthrough with you, Embryo! You're responsible\nfor what happened to my friends!");
				myLevelManager.dialogueAdd("This is why I don't like androids. Tough enough to\nbe irritating, but too human to take seriously.\nYou want to be an avenger? Give it your best shot!",m_dialogueName, gameObject, -1, 1);
				break;
			case 3: //Coral
				myLevelManager.dialogueAdd("Rats! Sneaky filthy rats scurrying around my hold!\nHuh, Coral is it? What are you doing down here,\ndon't you have, uh, a pilates class to teach?",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("Kickboxing. Nobody shows up for class when robots\ntake over the ship though, so I've got some free\ntime! And you look a bit like a punching bag.");
				myLevelManager.dialogueAdd("You have no idea who you're messing with, halfpint.\nThis won't even count as a warm up for me!",m_dialogueName, gameObject, -1, 1);
				break;
			case 4: //Starch
				myLevelManager.dialogueAdd("Rats! Sneaky filthy r- wait ... Starch?\nWhat are you doing out of your containment cell?\nI thought you got deactivated for, er, what you did.",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("Green head let me out so I can play with everyone!\nOh hey there Cinderella, it just hit midnight!\nTime to turn you into a pumpkin!");
				myLevelManager.dialogueAdd("No! You stay away from me you lunatic! You\ncaught the others off guard, but you won't get me!\nI'll stop you here and now!",m_dialogueName, gameObject, -1, 1);
				break;
			// An unknown player ID queues no dialogue and shows the HUD instead.
			default:
				StartCoroutine(hudScript.DisplayHUD(true));
				break;
		}
	}
	//####_POST_BATTLE_####
	public virtual void dialogueOutro(int _playerID){
		// Queues the post-fight exchange. The first line passes this object, and the one case with
		// only player lines has no boss reply. An unknown ID queues nothing.
		LevelManager myLevelManager = (LevelManager)GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager));
		switch (_playerID){
			case 0: //Hera
				myLevelManager.dialogueAddPlayer("You have the right to remain silent! And, ummm,\nI don't remember how the rest of it goes.\nNormally my opponents explode.", gameObject);
				myLevelManager.dialogueAdd("You judge me ... but I did everything I needed\nto do ... fullfilled every duty! Only to fall ...\nlike this...",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("The way I see it you'd fallen before I got here, pal.\nRobots are meant to follow orders!");
				break;
			case 1: //Holly
				myLevelManager.dialogueAddPlayer("I'm sorry! I'm so sorry Mr Embryo sir!\nUm, I'm really sorry!", gameObject);
				myLevelManager.dialogueAdd("So I'm to be done in ... by the bookkeeper ...\nShow some self respect, child, you're not so\nuseless after all.",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("Yes sir! Sorry sir! I will make a note of that sir!");
				break;
			case 2: //Lemon
				myLevelManager.dialogueAddPlayer("That was for the others! You shouldn't take\nus androids so lightly.", gameObject);
				myLevelManager.dialogueAdd("Do you think ... I acted alone? Do you think\nyou've ... changed anything?",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("Once we get the brain core back online it\nwill change everything!");
				break;
			case 3: //Coral
				myLevelManager.dialogueAddPlayer("And that concludes your complimentary first\nlesson! Somehow I don't think you'll be a regular.", gameObject);
				myLevelManager.dialogueAdd("How ... did you get ... so strong?",m_dialogueName, gameObject, -1, 1);
				myLevelManager.dialogueAddPlayer("Water can flow or it can crash... Look it up!");
				break;
			case 4: //Starch
				myLevelManager.dialogueAddPlayer("That was fun, but why are you lying down?\nDo you want to play operation?", gameObject);
				myLevelManager.dialogueAddPlayer("Hello?\nHellooo?\nAre you sleeping?");
				break;
		}
	}
	
	
	public virtual void Main(){}
}
