/*
 * Drives a flying enemy through a state machine in Update. State 0 moves it toward a controlled
 * position, straight at the nearest targetable player, or round to that player's flank before a
 * dash. State 4 holds it stunned with a lockdown effect, and state 3 fades it out and deactivates
 * it. Hits arrive through ParticleCollision and cannonballHit, which both use StunDamage and end
 * in Die or the Damage flash coroutine. OnDisable resets hit points, material and state so a
 * disabled wasp can be enabled again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class waspBehaviour : MonoBehaviour {
	
	public virtual void Awake (){
		damageParticles = GameObject.Find("damageParticles").transform;
		weaponFlashParticles = GameObject.Find("enemyBulletMuzzleFlash").transform;
		itemManager = GameObject.Find("itemManager").GetComponent("itemSpawnBehaviour");
		// originalMat receives the later colour and cutoff changes, and Damage swaps back to it
		// after the flash.
		originalMat = bodyMesh.material;
		tintNormal = bodyMesh.material.color;
		// Keeps the inspector hit points so OnDisable can restore them and Damage can compute the
		// health fraction.
		maxHitPoints = hitPoints;
		if (bulletCatcher != null)
			bulletCatcher.registerEnemyScript(this);
		}
	
	public virtual void OnEnable (){
		// The player list is refreshed each time the object is enabled.
		playerTargets = GameObject.FindGameObjectsWithTag("player");
		indicatorScript.enabled = true;
		indicatorScript.setFadeState((int)FadeState.SPAWNING);
		if (bulletCatcher != null)
			bulletCatcher.enable(true);
		indicatorScript.setColor(new Color(0.1f, 0.5f, 1.0f, 1.0f));
		indicatorScript.SetValue(Mathf.CeilToInt(dropCount));
		// Contact damage in OnTriggerEnter fires only after this delay has counted down to zero in
		// state 0.
		m_attackDelayValue = m_attackDelay;
		m_controlledPositionSeek = false;
		}
	
	public virtual void OnDisable (){
		if (bulletCatcher != null)
			bulletCatcher.enable(true);
		collider.isTrigger = false;
		
		// Returns to state 0 and restores hit points, tint and dissolve cutoff, so a re-enabled
		// wasp starts fresh.
		characterState = 0;
		hitPoints = (int)maxHitPoints;
		damageFlash = false;
		if (bodyMesh)
		{
			originalMat.color = tintNormal;
			originalMat.SetFloat("_Cutoff", 0.0f);
			originalMat.SetColor("_Indicator", new Color(0.1f, 0.5f, 1.0f, 1.0f));
		}
		deathFade = 0.0f;
		stunTime = 0.0f;
		if (indicatorScript)
			indicatorScript.enabled = false;
			
		if (lockdown != null)
			GameObject.Destroy(lockdown.gameObject);
			
		verticalLock = false;
		}
	
	public virtual void Update (){
		Vector3 extraGravity = Vector3.zero;
		// Spring toward a hover height of 0.4. At y=0.5 it pushes down by 0.1*250*deltaTime, and
		// below 0.4 it pushes up. It is applied at the end of Update except while dying.
		extraGravity = Vector3.up * -(transform.position.y - 0.4f) * 250.0f * Time.deltaTime;
		// Once the wasp has risen above 0.1, it is clamped to stay at or above 0.1 until OnDisable
		// clears the lock.
		if (!verticalLock)
			if (transform.position.y > 0.1f)
				verticalLock = true;

		if (verticalLock)
			if (transform.position.y < 0.1f)
			{
				Vector3 pos = transform.position;
				pos.y = 0.1f;
				transform.position = pos;
			}

		// Below y=1, downward speed loses 3*deltaTime of itself each frame, softening the descent.
		if (transform.position.y < 1f)
			if (rigidbody.velocity.y < 0.0f)
			{
				Vector3 vel = rigidbody.velocity;
				vel.y = rigidbody.velocity.y - rigidbody.velocity.y * Time.deltaTime * 3f;
				rigidbody.velocity = vel;
			}
		
		// 0 is active, 3 is dying and 4 is stunned.
		switch (characterState)
		{
			case 0:
				m_attackDelayValue = Mathf.Max(0.0f, m_attackDelayValue - Time.deltaTime);
				Transform seek = null;
				// seek script for targets
				if (seekerType == seekerTypes.controlled)
				{
					// Moves while farther than 0.5 units (squared 0.25). Velocity is bled off by
					// deltaTime each frame so the force steers rather than piles up. On arrival,
					// speed resets to 1 and the seek flag clears.
					if ((controlledPosition - transform.position).sqrMagnitude > 0.25f)
					{
						rigidbody.velocity = rigidbody.velocity * (1.0f - Time.deltaTime);
						rigidbody.AddForce(Vector3.Normalize(controlledPosition - transform.position) * moveSpeed * controlledSpeed * 100f * Time.deltaTime);
						// 57.29578 converts radians to degrees, and Atan2(dx, dz) gives a yaw
						// where 0 faces +z.
						wantedAngle = Mathf.Atan2(controlledPosition.x - transform.position.x, controlledPosition.z - transform.position.z) * 57.29578f;
					}
					else
					{
						controlledSpeed = 1.0f;
						if (m_controlledPositionSeek)
							m_controlledPositionSeek = false;
					}
				}
				else
				{
					// Picks the nearest player whose cactus_behaviour reports targetable, by
					// squared distance. If none qualifies, closestTarget stays -1 and seek stays
					// null.
					int closestTarget = -1;
					float shortestDistance = Mathf.Infinity;
					float distance = 0.0f;
					for (int i = 0; i < playerTargets.Length; i++)
					{
						// only check the distance to living targets
						if (((cactus_behaviour)playerTargets[i].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable())
						{	
							distance = (playerTargets[i].transform.position - transform.position).sqrMagnitude;

							if (distance < shortestDistance)
							{
								closestTarget = i;
								shortestDistance = distance;
							}
						}
					}
					
					if (closestTarget != -1)
						seek = playerTargets[closestTarget].transform;
					
					// After setSpawnType(2), a launch push decays from 1 to 0 over one second. The
					// seek force is scaled by (1 - m_spawnThrust), so it ramps in as the push
					// fades.
					if (m_spawnThrust > 0)
					{
						rigidbody.AddForce(m_spawnVector * Time.deltaTime * m_spawnThrust);
						m_spawnThrust = Mathf.Max(0.0f, m_spawnThrust - Time.deltaTime);
					}
						
					
					if (seek != null)
					{
						if (seekerType == seekerTypes.seek)
							rigidbody.AddForce(Vector3.Normalize(seek.position + new Vector3(0, 0.4f, 0) - transform.position) * moveSpeed * 100f * Time.deltaTime * (1.0f - m_spawnThrust));
						else if (seekerType == seekerTypes.flank)
						{
							if (chargeState == 0)
							{
								// The target's facing yaw minus the yaw from the target to the
								// wasp, in degrees; this is 0 when the wasp sits straight in front
								// of the target.
								float seekerBearing = seek.eulerAngles.y - Mathf.Atan2(transform.position.x - seek.position.x, transform.position.z - seek.position.z) * 57.29578f;
								if (seekerBearing > 180f)
									seekerBearing -= 360.0f; // needed for when the targets idle rotation is between -360 and 0
								// switch to pounce tactic when close
								if ((seek.position - transform.position).magnitude < 1.2f)
								{
									// Within 1.2 units, the wasp stops and winds up for 0.3 s,
									// with a flat direction toward the target.
									rigidbody.velocity = Vector3.zero;
									chargeState = 1;
									chargeTime = 0.3f;
									chargeVector = Vector3.Normalize(new Vector3(seek.position.x, 0, seek.position.z) - new Vector3(transform.position.x, 0,transform.position.z));
								}
								else if ((seek.position - transform.position).magnitude < 4f && Mathf.Abs(seekerBearing) < 45.0f) // wasp is seeking the target from the flank
								{
									// In front of the target, within 4 units and 45 degrees, it is
									// pushed sideways and backward in the target's frame, on the
									// side given by the bearing's sign. Otherwise it heads for a
									// point one unit behind the target.
									if (seekerBearing > 0.0f)
										rigidbody.AddForce(Vector3.Normalize(seek.transform.TransformDirection(-1, 0, -0.5f)) * moveSpeed * 300f * Time.deltaTime);
									else
										rigidbody.AddForce(Vector3.Normalize(seek.transform.TransformDirection(1, 0, -0.5f)) * moveSpeed * 300f * Time.deltaTime);
								}
								else
									rigidbody.AddForce(Vector3.Normalize(seek.transform.TransformPoint(0,0.4f,-1) - transform.position) * moveSpeed * 100f * Time.deltaTime);
							}
							else if (chargeState == 1)
							{
								// After the 0.3 s wind-up, the dash impulse fires along
								// chargeVector and state 2 runs for another 0.3 s. If the target
								// is beyond 3 units, the charge resets to 0.
								chargeTime -= Time.deltaTime;
								weaponFlashParticles.particleEmitter.Emit(transform.position, transform.TransformDirection(Vector3.forward * 0.01f), 0.3f, 0.25f, Color.white);
								if (chargeTime <= 0.0f)
								{
									chargeTime = 0.3f;
									chargeState = 2;
									rigidbody.AddForce(chargeVector * dashImpulse);
								}
								if ((seek.position - transform.position).magnitude > 3f)
								{
									chargeTime = 0.0f;
									chargeState = 0;
								}
							}
							else if (chargeState == 2)
							{
								// Once the dash time runs out, ordinary flank seeking resumes.
								chargeTime -= Time.deltaTime;
								weaponFlashParticles.particleEmitter.Emit(transform.position, transform.TransformDirection(Vector3.forward * 0.01f), 0.3f, 0.25f, Color.white);
								
								if (chargeTime <= 0.0f)
								{
									chargeTime = 0.0f;
									chargeState = 0;
								}
							}
						}
						wantedAngle = Mathf.Atan2(seek.position.x - transform.position.x, seek.position.z - transform.position.z) * 57.29578f;
					}
					else
						rigidbody.AddForce(transform.TransformDirection(Vector3.right) * Mathf.Sin(Time.time * 2.0f) * moveSpeed * 50f * Time.deltaTime);
				}
				if (Time.timeScale != 0f && vibrate)
				{
					m_vibrateValue += Time.deltaTime;
					// The body's yaw oscillates by ±10 degrees, driven by accumulated time at 75
					// radians per second.
					m_body.localRotation = Quaternion.Euler(-90.0f, Mathf.Sin(m_vibrateValue * 75) * 10, 0.0f);
				}
				break;
				
			case 3:
				// Dissolves over 0.5 s, with cutoff going from 0 to 1 as deathFade goes from 0 to
				// 0.5 (0.25 gives 0.5). After that, or at once if the body is off-screen, the
				// object is disabled, which runs OnDisable's reset.
				deathFade += Time.deltaTime;
				if (deathFade < 0.5f && bodyMesh.isVisible)
					originalMat.SetFloat("_Cutoff", Mathf.Lerp(0.0f, 1.0f, deathFade * 2.0f));
				else
					gameObject.SetActive(false);
				break;
			case 4:
				// The tint blends from stun blue back to normal only once stunTime drops below 1,
				// because Lerp clamps above 1. The mask offset is 1 - stunTime/5, so a 5 s stun
				// starts at 0 and ends at 1. The lockdown fades out in the last second.
				stunTime -= Time.deltaTime;
				originalMat.color = Color.Lerp(tintNormal, tintStun, stunTime);
				if (lockdown)
				{
					lockdown.position = new Vector3(transform.position.x, 0, transform.position.z);
					lockdown.renderer.material.SetTextureOffset("_MaskTex", new Vector2(1f - stunTime / 5f, 0));
					Vector3 lockdownAngles = lockdown.eulerAngles;
					lockdownAngles.y -= Time.deltaTime * 20;
					lockdown.eulerAngles = lockdownAngles;
					if (stunTime < 1 && !lockdown.animation.IsPlaying("lockdownFadeOut"))
						lockdown.animation.Play("lockdownFadeOut");
				}
				
				if (stunTime <= 0.0f)
				{
					stunTime = 0.0f;
					characterState = 0;
				}
				break;
		}

		// Except while dying, the wasp yaws toward wantedAngle, pitches by -90 degrees per unit of
		// height above 0.4, and banks by the turn still left. During a charge, the yaw is held.
		if (characterState != 3)
		{
			Quaternion wantedRotation;
			
			if (chargeState == 0)
				wantedRotation = Quaternion.Euler((transform.position.y - 0.4f) * -90f, wantedAngle, -Mathf.DeltaAngle(transform.eulerAngles.y, wantedAngle));
			else
				wantedRotation = Quaternion.Euler((transform.position.y - 0.4f) * -90f, transform.eulerAngles.y, -Mathf.DeltaAngle(transform.eulerAngles.y, wantedAngle));

			transform.rotation = Quaternion.Slerp(transform.rotation, wantedRotation, Time.deltaTime * 6);
			rigidbody.AddForce(extraGravity);
			
			// The bullet catcher follows altitude: 0.35 between heights 0 and 0.7, otherwise 0.
			if (transform.position.y > 0.0f && transform.position.y < 0.7f)
				bulletCatcher.setVerticalPosition(0.35f);
			else
				bulletCatcher.setVerticalPosition(0.0f);
		}
	}
	
	public virtual void LateUpdate (){
		// The burst's up vector tilts more the farther the wasp is from screen centre
		// horizontally. Viewport x 0.2 gives 0.3²*2 = 0.18.
		float horizontalCenter = 0.5f - Camera.main.camera.WorldToViewportPoint(transform.position).x;
		m_burst.transform.LookAt(Camera.main.transform, new Vector3(horizontalCenter * horizontalCenter * 2.0f, 1, 0));
	}
	
	public virtual void OnTriggerEnter (Collider other){
		// A contact hit lands only while active, with the attack delay expired, against a player
		// bullet catcher, and it reuses that catcher's particle-collision handler.
		if (m_attackDelayValue == 0 && other.CompareTag("bulletcatcherplayer") && characterState == 0)
		{
			(other.gameObject.GetComponent(typeof(bulletCatcherBehaviour)) as bulletCatcherBehaviour).OnParticleCollision(gameObject);
			m_burst.animation.Rewind();
			m_burst.animation.Play();
			damageParticles.SendMessage("muzzleFlash", transform.position);
		}
		}
	
	public virtual void setSpawnType (int value){
		// Only type 2 sets up the launch push, which the non-controlled branch of Update consumes.
		if (value == 2)
		{
			m_spawnThrust = 1.0f;
			m_spawnVector = transform.TransformDirection(new Vector3(0, 600f, 0));
		}
		}
	
	
	// use for constant force pushes, straight impulse
	public virtual void knockBack (Vector3 movement) {
		// Applies only in state 0, so stunned or dying wasps are not pushed.
		if (characterState == 0)
			rigidbody.AddForce(movement * 100f * Time.deltaTime);	
	}
	
	public virtual void stun (float stunLength){
		// An active wasp is stopped and enters state 4, and a dying one is left alone. The
		// lockdown is created once, and its fade-in is cross-faded back when a re-stun arrives in
		// the final second, while the fade-out plays.
		if (characterState == 0)
		{
			rigidbody.velocity = Vector3.zero;
			characterState = 4;
		}
		if (characterState == 4)
		{
			if (lockdown == null)
				lockdown = (Transform)GameObject.Instantiate(lockdownPrefab);
			else if (stunTime < 1)
				lockdown.animation.CrossFade("lockdownFadeIn", 0.1f);
		}
		// Stun time only extends: a 2 s stun with 3 s remaining leaves 3 s.
		if (characterState == 0 || characterState == 4)
		if (stunLength > stunTime)
			stunTime = stunLength;
		}
	public virtual void ParticleCollision(GameObject other){
		// only get hit if active
		if (characterState == 0 || characterState == 4)
		if (hitPoints > 0)
		{
			// Each particle hit deals 1, or 2 while stunned, and the shooter is told of the kill
			// only in enemy mode.
			hitPoints -= StunDamage(1);
			if (hitPoints <= 0)
			{
				if (enemyMode)
					other.SendMessage("notifyKill", this, SendMessageOptions.DontRequireReceiver);
				Die();
			}
			else
				StartCoroutine(Damage());
		}
		}
	
	// applies a stun-dependent damage for the particle bullet type	
	public virtual int StunDamage (int _damage){
			// With damage 1, this returns 2 while any stun time remains.
			if (stunTime <= 0)
				return _damage;
			else
				return _damage * 2;
		}
	
	// gets the hitpoints for the cannons calculation
	public virtual int GetStunHitPoints (){
			// While stunned, reports half the hit points rounded up, matching the doubled damage:
			// 5 reports as 3.
			if (stunTime == 0)
				return hitPoints;
			else
				return Mathf.CeilToInt((float)hitPoints * 0.5f);
		}
	
	// gives the points value for killing the enemy
	public virtual int GetPoints (){
			return enemyPoints;
		}
	
	// Visual successful hit effect and colour fading
	public virtual IEnumerator Damage () {
		damageParticles.SendMessage("Damage", transform.position);
		// maxHitPoints is a float, so the division is fractional: at 3 of 5 hit points, the colour
		// is 60% of the way from red to blue.
		originalMat.SetColor("_Indicator", Color.Lerp(new Color(1.0f, 0.1f, 0.1f, 1.0f),new Color(0.1f, 0.5f, 1, 1.0f),hitPoints / maxHitPoints));
		indicatorScript.setColor(Color.Lerp(new Color(1.0f, 0.1f, 0.1f, 1.0f),new Color(0.1f, 0.5f, 1, 1.0f),hitPoints / maxHitPoints));
		if (!damageFlash)
		{
			bodyMesh.material = damageFlashMat;
			damageFlash = true;
			// The flash material shows for one physics step before the original returns, and
			// damageFlash keeps overlapping hits from restarting it.
			yield return new WaitForFixedUpdate();
			bodyMesh.material = originalMat;
			damageFlash = false;
		}
	}
	
	// Dies -- Kills the enemy
	public virtual void Die () {
		// dying too fast is not fun.
		if (invulnerable)
			return;
		// Zeroes hit points, clears the indicator tint and turns the collider into a trigger.
		hitPoints = 0;
		originalMat.SetColor("_Indicator", Color.clear);
		indicatorScript.setColor(new Color(1.0f, 0.1f, 0.1f, 1.0f));
		if (bulletCatcher != null)
			bulletCatcher.enable(false);

		rigidbody.velocity = Vector3.zero;
		collider.isTrigger = true;
		// Enemy-mode wasps notify the spawn manager, while other wasps report to their controller.
		if (enemyMode && GameObject.FindWithTag("spawnmanager"))
			GameObject.FindWithTag("spawnmanager").BroadcastMessage("smEnemyDeath", 1);		
		if (!enemyMode && m_controller)
			m_controller.SendMessage("UnitDestroyed", 4);
		if (lockdown != null)
			lockdown.animation.Play("lockdownFadeOut");

		// Checks layers 9 and 11. A hit within 5 units below picks grounded drops and effects,
		// otherwise the airborne ones.
		int layerMask = 1 << 11 | 1 << 9;
	    RaycastHit hit;

	    // notifies the platform its under a drop
		if (Physics.Raycast (transform.position + new Vector3(0, 0.1f, 0), -Vector3.up, out hit, 5, layerMask))
		{
			// spawnPartial is invoked by reflection on the item manager component, with the
			// position, drop count and grounded flag.
			itemManager.GetType().InvokeMember("spawnPartial",System.Reflection.BindingFlags.InvokeMethod, null, itemManager, new object[]{transform.position, dropCount, true});
			damageParticles.SendMessage("DeathSmall", transform.position);
		}
		else
		{
			itemManager.GetType().InvokeMember("spawnPartial",System.Reflection.BindingFlags.InvokeMethod, null, itemManager, new object[]{transform.position, dropCount, false});
			damageParticles.SendMessage("DeathSmallAir", transform.position);
		}
		AudioController.Play(m_audioDeath, transform.position, null);		
		indicatorScript.setFadeState((int)FadeState.SPAWNOUT);
		// State 3 starts the dissolve in Update.
		characterState = 3;
	}
	
	public virtual void Suicide (){
		// dying too fast is not fun.
		if (invulnerable)
			return;
		// Same shutdown as Die, but with no spawn manager or controller report, no drops and no
		// death particles.
		hitPoints = 0;
		originalMat.SetColor("_Indicator", Color.clear);
		indicatorScript.setColor(new Color(1.0f, 0.1f, 0.1f, 1.0f));
		if (bulletCatcher != null)
			bulletCatcher.enable(false);

		rigidbody.velocity = Vector3.zero;
		collider.isTrigger = true;
		if (lockdown != null)
			lockdown.animation.Play("lockdownFadeOut");

		AudioController.Play(m_audioDeath, transform.position, null);		
		indicatorScript.setFadeState((int)FadeState.SPAWNOUT);
		characterState = 3;
	}
	public virtual void cannonballHit (cannonballBehaviour _cannonballScript){
		// only get hit if active
		if (characterState == 0 || characterState == 4)
		if (hitPoints > 0)
		{
			// The cannonball is given the stun-halved hit points, and its damage is then doubled
			// if stunned: a stunned wasp with 5 hit points is reported as having 3.
			hitPoints -= StunDamage(_cannonballScript.evaulateDamage(GetStunHitPoints(), enemyPoints, transform.position));
			if (hitPoints <= 0)
			{
				_cannonballScript.SendMessage("notifyKill", this, SendMessageOptions.DontRequireReceiver);
				Die();
			}
			else
				StartCoroutine(Damage());
		}
		}
	
	public virtual void setInvulnerable (bool value){
		invulnerable = value;
		}

	public virtual void setControlledPosition (Vector3 value){
		controlledPosition = value;
		// Height is pinned to the 0.4 hover height, so Update's 0.5-unit arrival check is not
		// thrown off by altitude.
		controlledPosition.y = 0.4f;
		}
		
	public virtual void SetControlledSeek (){
		// Update clears this on arrival and OnEnable clears it on enable, so GetControlledSeek can
		// be polled for arrival.
		m_controlledPositionSeek = true;
		}
	
	public virtual bool GetControlledSeek (){
		return m_controlledPositionSeek;
		}
		
	public virtual void setControlledSpeed (float value){
		controlledSpeed = value;
		}
		
	public virtual void SetController (GameObject _controller){
		m_controller = _controller;
		}
	
	
	/// <summary>
	/// 0 is active, 3 is dying and 4 is stunned.
	/// </summary>
	private int characterState;
	
	private GameObject[] playerTargets;
	private bool invulnerable;
	
	private Transform weaponFlashParticles;
	public	Renderer bodyMesh;
	
	public	seekerTypes seekerType = seekerTypes.seek;
	private GameObject m_controller;
	
	public 	bool vibrate = true;
	public	Transform m_body;
	private float m_vibrateValue;
	
	public	Transform m_burst;
	
	// locks it bound to 0.1 in the y
	private bool verticalLock;
	
	/// <summary>
	/// 0 is seeking, 1 is wind-up and 2 is dash; only the flank seeker uses it.
	/// </summary>
	private int chargeState;
	private float chargeTime;
	private Vector3 chargeVector;
	
		
	public	bool enemyMode;
	public 	int enemyPoints = 100;
	
	public	int hitPoints = 5;
	private float maxHitPoints;
	private Transform damageParticles;
	
	public	bulletCatcherBehaviour bulletCatcher;
	public	indicatorBehaviour indicatorScript;
	public	Transform lockdownPrefab;
	private Transform lockdown;

	public 	float m_attackDelay = 0.5f;
	private float m_attackDelayValue;

	public	Material damageFlashMat;
	private	Material originalMat;
	private bool damageFlash;
	
	private float fadeUpValue;
	
	public	float moveSpeed = 1.0f;
	public	float dashImpulse = 400.0f;
	/// <summary>
	/// Weight of the launch push: 1 after setSpawnType(2), falling by deltaTime each frame.
	/// </summary>
	private float m_spawnThrust;
	private Vector3 m_spawnVector = Vector3.zero;
	
	public	float dropCount = 1.0f;
	private object itemManager;
	private float deathFade;
	/// <summary>
	/// Seconds of stun left; while it is above zero, StunDamage doubles incoming damage.
	/// </summary>
	private float stunTime;
	private Color tintNormal;
	private Color tintStun = new Color(0,0,0.5f,1);

	/// <summary>
	/// Yaw in degrees that Update turns the wasp toward.
	/// </summary>
	private float wantedAngle;
	
	private Vector3 controlledPosition;
	private bool m_controlledPositionSeek;
	private float controlledSpeed = 1.0f;
	
	public	string m_audioDeath;
}
