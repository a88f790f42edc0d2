/*
 * Drives one laser beam through a state machine held in laserState: charging (1), firing (0),
 * powering down (3) and ended (2). Each frame Update casts five parallel rays to find the nearest
 * hit and stretches the two mirrored beam sprites and the sparks to that distance. In the firing
 * state it ticks damage into any bullet catcher it hits, at a fixed interval or, for the player,
 * one based on distance. downpowerLaser shrinks the beam and lets it recharge; endLaser bursts it
 * into particles and deactivates the object, and OnEnable restarts the audio. The player variant
 * skips the charge-up and scales width and damage rate with distance.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class laserBehaviour : MonoBehaviour {
	/// <summary>
	/// 1 charging, 0 firing, 2 ended by endLaser, 3 powering down; starting at 1 makes a fresh
	/// laser charge before it fires.
	/// </summary>
	private int laserState = 1;
	public bool player;
	public Transform laserBeam;
	public Transform laserBeamTip;
	public Renderer laserBeamTexture;
	
	public Transform laserBeam2;
	public Transform laserBeamTip2;
	public Renderer laserBeamTexture2;
	
	public Transform laserSparks;
	public Transform m_laserLight;
	public Transform laserShadow;
	public Transform laserShadowTip;
	public Transform laserSound;
	
	private ParticleEmitter laserParticles;
	private Transform cameraMover;
	
	public float laserWidth = 1.0f;
	private float currentLaserWidth;
	public float maximumRange = 15.0f;
	private float chargeParticle;
	private float charge;
	
	public float laserWidthStart = 1.5f;
	public float laserWidthEnd = 4.0f;
	private float laserWidthBlend;
	
	public float m_laserMinDistance = 1.5f;
	public float m_laserMaxDistance = 7.0f;
	
	private bool laserDamageInflict;
	/// <summary>
	/// Shifts the ray origins forward and is added back to each hit distance, so beam length is
	/// still measured from the emitter.
	/// </summary>
	public float m_hitBias;
	public float damageInterval = 0.0333f;
	public float damageIntervalStart = 0.02f;
	public float damageIntervalEnd = 0.01f;
	private float damageTime;
	
	private float m_sfxVolume = 1;
	private bool m_hitting;
	
	public void Start() {
		// The scene-wide search runs only when setEmitter has not already supplied an emitter
		// before Start.
		if(laserParticles == null) laserParticles = GameObject.Find("laserParticles").particleEmitter;
		if(GameObject.Find("Main Camera Mover") != null) cameraMover = GameObject.Find("Main Camera Mover").transform;
		
		// Begins as a hairline beam of 0.05 with no jitter.
		updateLaserWidth(0.05f,0.0f);
		laserDamageInflict = false;
		
		m_sfxVolume = GameManager.getVolumeSFX();
		if(player) laserSound.audio.volume = m_sfxVolume;
		
		
	}
	
	public void setLaserWidth(Vector2 _width) {
		laserWidthStart = _width.x;
		laserWidthEnd = _width.y;
	}
	public void setLaserDamage(Vector2 _damage) {
		damageIntervalStart = _damage.x;
		damageIntervalEnd = _damage.y;
	}
	public void setEmitter(ParticleEmitter other) {
		laserParticles = other;
	}

	
	/// <summary>
	/// Random start points keep several lasers from playing their loops in step; enemy lasers fade
	/// their hum in after a 1.5 s delay.
	/// </summary>
	public void OnEnable() {
		laserSound.audio.time = Random.Range( 0f, laserSound.audio.clip.length);
		laserSparks.audio.time = Random.Range( 0f, laserSparks.audio.clip.length);
		
		if(!player) {
			iTween.AudioTo(laserSound.gameObject, new Hashtable {
				{"volume", 1.0f * GameManager.getVolumeSFX()},
				{"delay", 1.5f},
				{"time", 0.25f},
				{"easetype", "easeOutExpo"}
			});
		}
	}

	
	/// <summary>
	/// variance jitters the thickness each frame, the second beam gets a negated x scale so it
	/// draws mirrored, and the shadow is half as wide. currentLaserWidth keeps the mean of width
	/// and laserWidth, which endLaser uses to size its particles.
	/// </summary>
	public void updateLaserWidth(float width, float variance) {
		currentLaserWidth = (width + laserWidth) * 0.5f;
		Vector3 beamScale = laserBeam.localScale;
		beamScale.x = width + variance;
		laserBeam.localScale = beamScale;
		Vector3 beam2Scale = laserBeam2.localScale;
		beam2Scale.x = -width + variance;
		laserBeam2.localScale = beam2Scale;
		if(laserShadow) {
			Vector3 shadowScale = laserShadow.localScale;
			shadowScale.x = width*0.5f + variance;
			laserShadow.localScale = shadowScale;
		}
	}
	
	/// <summary>
	/// Fades both beam materials: value 1 gives alpha 0.5, value 0 makes them invisible.
	/// </summary>
	public void setLaserStrength(float value) {
		laserBeamTexture.material.SetColor("_TintColor",new Color(0.5f,0.5f,0.5f,0.5f*value));
		laserBeamTexture2.material.SetColor("_TintColor",new Color(0.5f,0.5f,0.5f,0.5f*value));
	}
	
	public void Update () {

		// While ended or paused the beam is frozen, though the pitch lines after this block still
		// run.
		if(laserState != 2 && Time.timeScale != 0) {
			
			RaycastHit hitA;
			Vector3 hitPosition;
			// Upper bound when nothing is hit; a hit replaces it only if its distance plus the
			// bias is shorter, so the nearest of the five rays wins.
			float raycastDistance = maximumRange-m_hitBias;
			Collider raycastTarget = null;
			
			int mask;
			// Enemy lasers also hit layer 18, which player lasers pass through.
			if(!player) {mask = 1 << 9 | 1 << 11 | 1 << 16 | 1 << 18;}
			else {mask = 1 << 9 | 1 << 11 | 1 << 16;}
			
			//middle (number 1)
			if (Physics.Raycast (transform.TransformPoint(new Vector3(0,0,-0.1f+m_hitBias)), transform.forward, out hitA, maximumRange, mask)) {
				if(raycastDistance > hitA.distance+m_hitBias) {
					raycastDistance = hitA.distance+m_hitBias;
					raycastTarget = hitA.collider;
				}
			}
			//RIGHT  (number 2)
			if (Physics.Raycast (transform.TransformPoint(new Vector3(laserWidth*0.45f,0,0+m_hitBias)), transform.forward, out hitA, maximumRange, mask)) {
				if(raycastDistance > hitA.distance+m_hitBias) {
					raycastDistance = hitA.distance+m_hitBias;
					raycastTarget = hitA.collider;
				}
			}
			//LEFT (number 3)
			if (Physics.Raycast (transform.TransformPoint(new Vector3(laserWidth*-0.45f,0,0+m_hitBias)), transform.forward, out hitA, maximumRange, mask)) {
				if(raycastDistance > hitA.distance+m_hitBias) {
					raycastDistance = hitA.distance+m_hitBias;
					raycastTarget = hitA.collider;
				}
			}
			//UP (number 4)
			if (Physics.Raycast (transform.TransformPoint(new Vector3(0,laserWidth*0.5f,0+m_hitBias)), transform.forward, out hitA, maximumRange, mask)) {
				if(raycastDistance > hitA.distance+m_hitBias) {
					raycastDistance = hitA.distance+m_hitBias;
					raycastTarget = hitA.collider;
				}
			}
			//DOWN (number 5)
			if (Physics.Raycast (transform.TransformPoint(new Vector3(0,laserWidth*-0.25f,0+m_hitBias)), transform.forward, out hitA, maximumRange, mask)) {
				if(raycastDistance > hitA.distance+m_hitBias) {
					raycastDistance = hitA.distance+m_hitBias;
					raycastTarget = hitA.collider;
				}
			}
			
			// Sparks, their sound and the light switch only when hitting starts or stops, and only
			// while firing.
			if(laserState == 0) {
				if(!m_hitting && raycastTarget) {
					m_hitting = true;
					laserSparks.particleEmitter.emit = true;
					laserSparks.audio.Play();
					if(m_laserLight) m_laserLight.light.enabled = true;
				}
				else if(m_hitting && !raycastTarget) {
					m_hitting = false;
					laserSparks.particleEmitter.emit = false;
					laserSparks.audio.Stop();
					if(m_laserLight) m_laserLight.light.enabled = false;
				}
			}
			hitPosition = new Vector3(0,0,raycastDistance+0);
			// Each tip is placed along negative local x at the hit distance, offset by the beam's
			// own z; endLaser reads the beam length back from this x.
			laserBeamTip.localPosition = new Vector3(-hitPosition.z + laserBeam.localPosition.z,0,0);
			laserBeamTip2.localPosition = new Vector3(-hitPosition.z + laserBeam.localPosition.z,0,0);
			if(laserShadow) laserShadowTip.localPosition = new Vector3(-hitPosition.z ,0,0);
			laserSparks.localPosition = hitPosition + new Vector3(0,0,laserWidth*0.25f);
			if(m_laserLight) {
				m_laserLight.rotation = Random.rotation;
				// Intensity runs from 2 to 4 as the damage interval shrinks from 0.05 toward
				// 0.0055, using last frame's blend.
				m_laserLight.light.intensity = 2.0f + Mathf.InverseLerp(0.05f,0.0055f,Mathf.Lerp(damageIntervalStart,damageIntervalEnd,laserWidthBlend))*2.0f;
			}
			// Rolls the beam about its forward direction so its up axis leans toward the camera;
			// the second beam copies the rotation.
			laserBeam.LookAt(transform.TransformPoint(Vector3.forward),Camera.main.transform.position-transform.position);
			laserBeam2.rotation = laserBeam.rotation;
			if(!player) positionLaserSound();
			
			
			
			if(laserState == 0) {
				// Width from the previous frame's blend; this local hides the field of the same
				// name.
				float currentLaserWidth = Mathf.Lerp(laserWidthStart, laserWidthEnd, laserWidthBlend);
				
				// Player charge-up takes 0.2 s at 5 per second, widening from 0.05 to the blended
				// width with jitter of ±1.5 widths.
				if(player && !(charge >= 1.0f)) {
					charge += Time.deltaTime*5.0f;
					updateLaserWidth(Mathf.Lerp(0.05f,currentLaserWidth,charge),Random.Range(currentLaserWidth*-1.5f,currentLaserWidth*1.5f)); 
				}
				else {
					// Enemy beams stay at laserWidth with ±25% jitter.
					if(player) updateLaserWidth(currentLaserWidth,Random.Range(currentLaserWidth*-1.5f,currentLaserWidth*1.5f));
					else updateLaserWidth(laserWidth,Random.Range(laserWidth*-0.25f,laserWidth*0.25f));
				}
				
				// Accumulated time is spent in whole intervals, so a 0.05 s frame at a 0.015 s
				// interval delivers three ticks and keeps 0.005.
				damageTime += Time.deltaTime;
				
				float dmgInterval = damageInterval;
				if(player) {
					// With the defaults, distance 7 gives blend 0 and 1.5 gives 1; at 4.25 the
					// blend is 0.5 and the interval is Lerp(0.02, 0.01, 0.5) = 0.015.
					laserWidthBlend = Mathf.InverseLerp(m_laserMaxDistance,m_laserMinDistance,raycastDistance);
					dmgInterval = Mathf.Lerp(damageIntervalStart,damageIntervalEnd,laserWidthBlend);
				}
				while(damageTime > dmgInterval) {
					damageTime = damageTime - dmgInterval;
					
					// Only bullet-catcher tags take damage; any other hit clears
					// laserDamageInflict, which drops the sparks to half pitch.
					if(raycastTarget != null && (raycastTarget.CompareTag("bulletcatcher") || raycastTarget.CompareTag("bulletcatcherplayer"))) {
						if(raycastTarget.gameObject.activeInHierarchy) ((bulletCatcherBehaviour)raycastTarget.GetComponent(typeof(bulletCatcherBehaviour))).OnParticleCollision(this.gameObject);
						laserSparks.audio.pitch = 1.0f * Time.timeScale;
						laserDamageInflict = true;
					}
					else {
						laserSparks.audio.pitch = 0.5f * Time.timeScale;
						laserDamageInflict = false;
					}
				}
			}
			else if(laserState == 1) {
				// Players skip the charge-up and start firing from a hairline on the next frame.
				if(player) {
					updateLaserWidth(0.05f,0.0f);
					laserSparks.audio.pitch = 0.5f * Time.timeScale;
					laserState =  0;
				}
				else {
					// Enemy charge timeline in seconds: 0–1 widens from 0.02 to 0.05, 1–1.5 holds
					// at 0.05, 1.5–1.75 grows to laserWidth with ±25% jitter, and firing begins at
					// 1.75.
					charge += Time.deltaTime;
					float currentZoomIntensity = 0.0f;
	
					if(!(charge >= 1.0f)) {
						currentZoomIntensity = charge*laserWidth*2.0f;
						updateLaserWidth(Mathf.Lerp(0.02f,0.05f,charge),0.0f);
					}
					else if(!(charge >= 1.5f)) {
						currentZoomIntensity = charge*laserWidth*2.0f;
						updateLaserWidth(0.05f,0.0f);
					}
					else {
						// (charge-1.5)*4 reaches 1 at charge 1.75, so the gathered particles
						// shrink from two widths to one as the beam opens.
						currentZoomIntensity = Mathf.Lerp(laserWidth*2.0f,laserWidth,(charge-1.5f)*4.0f);
						float chargerWidth = Mathf.Lerp(0.05f,laserWidth,(charge-1.5f)*4.0f);
						updateLaserWidth(chargerWidth,Random.Range(chargerWidth*-0.25f,chargerWidth*0.25f));
					}
					
					chargeParticle -= Time.deltaTime;
					// Emits one particle per 0.0333 s whatever the frame rate, catching up in a
					// long frame; each appears ahead of the emitter at 0.3 times its size.
					while(chargeParticle < 0) {
						laserParticles.Emit(transform.TransformPoint(new Vector3(0,0,currentZoomIntensity*0.3f)),Vector3.zero,currentZoomIntensity + Random.value*currentZoomIntensity*0.25f,0.05f,Color.white);
						chargeParticle = chargeParticle + 0.0333f;
					}
					
					if(charge >= 1.75f) laserState = 0;
				}
			}
			else if(laserState == 3) {
				// charge starts at 1 from downpowerLaser and falls by one per second. Width is
				// laserWidth times the square of (charge-0.5)*2, so charge 0.75 gives a quarter
				// width, and from 0.5 down it holds at 0.02.
				charge = Mathf.Max(charge-Time.deltaTime,0);
				float laserPowerdown = Mathf.Max( (charge-0.5f)*2.0f, 0.0f );
				updateLaserWidth( Mathf.Max(laserWidth*laserPowerdown*laserPowerdown, 0.02f), 0);
				// After a full second the audio is re-seeded and the laser goes back to charging.
				if(charge == 0) {
					laserSound.audio.time = Random.Range( 0f, laserSound.audio.clip.length);
					laserSparks.audio.time = Random.Range( 0f, laserSparks.audio.clip.length);
	
					if(!player) {
						iTween.AudioTo(laserSound.gameObject, new Hashtable {
							{"volume", 1.0f * m_sfxVolume},
							{"delay", 1.5f},
							{"time", 0.25f},
							{"easetype", "easeOutExpo"}
						});
					}
					laserState = 1;
				}
			}
		}
		
		// Pitch follows the time scale every frame, even when the laser has ended or the game is
		// paused.
		laserSound.audio.pitch = Time.timeScale;
		laserSparks.audio.pitch = (laserDamageInflict ? 1.0f : 0.5f) * Time.timeScale;
	}
	
	
	/// <summary>
	/// Projects the listener onto the emitter-to-sparks segment in the XZ plane and moves the sound
	/// to the nearest point. Sparks 10 ahead and a listener at x 3, z 4 give b 40, a 100, v 0.4,
	/// placing the sound 4 out. It relies on cameraMover, which Start sets only when that object
	/// exists.
	/// </summary>
	public void positionLaserSound() {
		Vector3 listenerPosition = (cameraMover.position - transform.position);
		Vector3 topOfLaserPosition = (laserSparks.position - transform.position);
		
		
		float a = topOfLaserPosition.x*topOfLaserPosition.x + topOfLaserPosition.z*topOfLaserPosition.z;
		float b = listenerPosition.x*topOfLaserPosition.x + listenerPosition.z*topOfLaserPosition.z;
		float v = Mathf.Clamp(b/a,0,1.0f);
		
		laserSound.position = transform.position + topOfLaserPosition*v;
	}
	
	/// <summary>
	/// Coroutine that hides the beam, fades enemy sound and scatters particles along the last beam
	/// length. After 0.25 s it resets to charging, deactivates the whole object and re-enables the
	/// beam children so they show on the next enable. Calls after the laser has ended do nothing.
	/// </summary>
	public IEnumerator endLaser() {
		if(laserState != 2) {
			laserState = 2;
			laserBeam.gameObject.SetActive(false);
			laserBeam2.gameObject.SetActive(false);
			if(laserShadow) laserShadow.gameObject.SetActive(false);
			
			m_hitting = false;
			laserSparks.particleEmitter.emit = false;
			laserSparks.audio.Stop();
			if(m_laserLight) m_laserLight.light.enabled = false;
			
			if(!player) {
				iTween.Stop(laserSound.gameObject);
				iTween.AudioTo(laserSound.gameObject, new Hashtable {
					{"volume", 0f},
					{"time", 0.25f},
					{"easetype", "linear"}
				});
			}

			float laserLength = -laserBeamTip.localPosition.x;
			if(laserLength > 0) {
				
				float sizeFactor = 1.0f;
				if(player) sizeFactor = 10.0f;
			
				// An enemy beam 5 long and 1 wide gives 50 dots 0.1 apart, starting 0.5 ahead;
				// players get ten times as many, with a wider spread of sizes.
				int laserDotCount = (int)Mathf.Round(laserLength*laserWidth*10.0f*sizeFactor);
			
				float laserStep = laserLength/laserDotCount;
			
				for(int i = 0; i < laserDotCount; i++) {
					laserParticles.Emit(transform.TransformPoint(new Vector3(0,0,0.5f+laserStep*i)),Random.insideUnitSphere*0.3f + Vector3.up*0.3f,currentLaserWidth + Random.Range(currentLaserWidth*-0.25f,currentLaserWidth*0.25f)*sizeFactor,Random.Range(1.0f,2.0f),Color.white);
				}
			}
			
			
			yield return new WaitForSeconds(0.25f);
			laserState = 1;
			charge = 0;
			chargeParticle = 0;
			laserWidthBlend = 0;
			updateLaserWidth(0.02f,0);
			
			// Update no longer runs once the object is inactive; OnEnable re-seeds the audio when
			// it is next enabled.
			gameObject.SetActive(false);
			
			laserBeam.gameObject.SetActive(true);
			laserBeam2.gameObject.SetActive(true);
			
			if(laserShadow) laserShadow.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Starts the power-down from full charge; state 3 in Update shrinks the beam and then
	/// recharges it. Repeat calls while powering down are ignored.
	/// </summary>
	public void downpowerLaser() {
		if(laserState != 3) {
			
			if(!player) {
				iTween.Stop(laserSound.gameObject);
				iTween.AudioTo(laserSound.gameObject, new Hashtable {
					{"volume", 0f},
					{"time", 0.25f},
					{"easetype", "linear"}
				});
			}
			m_hitting = false;
			laserSparks.particleEmitter.emit = false;
			laserSparks.audio.Stop();
			
			charge = 1.0f;
			laserState = 3;
		}
	}
	
}
