/*
 * Drives one missile from launch to impact. After spawning, it spins and thrusts forward for
 * riseTime seconds. It is then teleported to a dive point chosen by the shared manager, pointed
 * straight down and dropped. Once it passes below y = 0 it plays impact effects and destroys
 * itself. The static references are looked up by whichever missile starts first and are shared by
 * every later missile, and each LateUpdate also feeds a trail particle to the manager.
 */
using UnityEngine;

public class missileBehaviour : MonoBehaviour {
	
	/// <summary>
	/// Shared by all missiles: each static is looked up only while still null, so later missiles
	/// reuse the first lookup.
	/// </summary>
	static ParticleEmitter weaponParticles;
	
	static missileManagerBehaviour missileManagerScript;
	
	static damageParticlesBehaviour damageParticlesScript;
	
	/// <summary>
	/// False during the thrust phase; set once, when the missile is repositioned for its dive.
	/// </summary>
	private bool missileAttack = false;
	
	public float riseTime = 1;
	/// <summary>
	/// Countdown copied from riseTime in Start, so changing riseTime afterwards does not affect a
	/// missile that has already started.
	/// </summary>
	private float m_riseTimeValue;
	
	public string m_audioSpawn;
	public string m_audioDeath;
	
	//////////////////////////////////////////////////////////////////////////////
	// Start
	//////////////////////////////////////////////////////////////////////////////	
	public virtual void Start () {
		if(weaponParticles == null)
 			weaponParticles = (GameObject.Find("redBulletParticles")).particleEmitter;		
		
		if(missileManagerScript == null)
			missileManagerScript = 
				(missileManagerBehaviour)(GameObject.FindWithTag("missilemanager").GetComponent(typeof(missileManagerBehaviour)));
		
		if(damageParticlesScript == null)
			damageParticlesScript = 
				(damageParticlesBehaviour)(GameObject.Find("damageParticles").GetComponent(typeof(damageParticlesBehaviour)));
		rigidbody.AddRelativeTorque(Vector3.forward * 360);
		
		AudioController.Play(m_audioSpawn,transform.position);
		
		m_riseTimeValue = riseTime;
	    
	}
	
	//////////////////////////////////////////////////////////////////////////////
	// LateUpdate
	//////////////////////////////////////////////////////////////////////////////	
	public virtual void LateUpdate () {
		if( missileManagerScript != null )  {
			// Removes the local forward (z) part of the velocity so the trail drifts only
			// sideways: local (1,0,5) becomes (1,0,0) before it is turned back into world space.
			Vector3 trailVelocity = transform.InverseTransformDirection( rigidbody.velocity ); 
			trailVelocity.z = 0;
			trailVelocity = transform.TransformDirection(trailVelocity); 
			missileManagerScript.AddTrail( transform.position , trailVelocity );
		}
		
		if(missileAttack == false) {
		    rigidbody.AddRelativeForce(Vector3.forward * 20); 
			
			m_riseTimeValue -= Time.deltaTime;
			// A countdown that overshoots below zero in one frame still triggers the dive.
			if(m_riseTimeValue <= 0) {
				missileAttack = true;

				// Kinematic while teleporting and rotating so physics does not act during the
				// jump; x = 90 points local forward downward, and restoring physics with a
				// downward velocity starts the dive.
				rigidbody.isKinematic = true;
				rigidbody.freezeRotation = true;
				transform.eulerAngles = new Vector3(90, 0, 0);
				// AlignTarget returns a point at height 15, so the dive always begins from there.
				transform.position = missileManagerScript.AlignTarget();
				rigidbody.isKinematic = false;
				rigidbody.velocity = Vector3.up * -10;
			}		
		} else {
			if(transform.position.y < 0) {
				Vector3 weaponPos = transform.position;
				// Effects are placed just above the ground plane rather than where the missile
				// crossed below it.
				weaponPos.y = 0.01F;
				for( var v = 0 ; v < 100 ; v++ )  {
					weaponParticles.Emit(weaponPos, 
						new Vector3( Random.Range(-1.0F,1.0F) , Random.Range(0.1F,0.6F) ,Random.Range(-1.0F,1.0F) ),
						0.10F,
						Random.Range(0.5F,1.0F), Color.white );
				}
				
				damageParticlesScript.Shockwave(weaponPos);
				
				// The scorch emitter is optional and is looked up on every impact.
				GameObject scorchParticles = GameObject.FindWithTag("scorchparticles");
				if(scorchParticles)  {
					Vector3 scorchPosition = weaponPos;
					scorchPosition.y = 0.0F;
					scorchParticles.particleEmitter.Emit(scorchPosition, Vector3.zero,
						Random.Range(1.2F,2.0F),
						Random.Range(2.5F,4.0F),
						new Color(1.0F,1.0F,1.0F,Random.Range(0.4F, 0.7F)),Random.Range(-180.0F,180.0F) , 0.0F);
					
				}
					
				AudioController.Play(m_audioDeath,transform.position);
			
				Destroy(gameObject);
			}
		
		}
		
	}
}
