/*
 * Moves a projectile forward while it turns, and slows it to a halt once it is 6 units from the
 * world origin. When its timer expires, it emits a ring of bullets and destroys itself. The
 * bullets follow a repeating pattern: a group of m_burstShoot.Length bullets is fired, then
 * m_burstSkip slots are left empty. The quad child faces the camera every frame. Touching a player
 * bullet catcher forwards up to six hit messages to it.
 */
using UnityEngine;

public class projectileBurstScript : MonoBehaviour {
	
	//////////////////////////////////////////
	public Transform m_quad;
	private ParticleEmitter m_weaponAccelParticles;

	public float m_movementSpeed = 5.0F;
	private float m_movementSpeedCurrent;
	public float m_turnRate = 5;
	private bool m_flight = true;
	
	public float m_burstTimer = 1.0F;
	
	public int  m_burstCount = 20;
	public float[] m_burstShoot;
	public int m_burstSkip = 6;
	
	//////////////////////////////////////////////////////////////////////////////
	// Start
	//////////////////////////////////////////////////////////////////////////////	
	public virtual void Start () {
		m_weaponAccelParticles = (GameObject.Find("enemyBulletAccelParticles")).particleEmitter;
		
		m_movementSpeedCurrent = m_movementSpeed;
	}
	
	//////////////////////////////////////////////////////////////////////////////
	// Update
	//////////////////////////////////////////////////////////////////////////////	
	public virtual void Update () {
		
		//////////////////////
		m_quad.LookAt(Camera.main.transform);

		//////////////////////
		if(m_flight)
		{
			transform.Translate(Vector3.forward * m_movementSpeedCurrent * Time.deltaTime);
			transform.Rotate(new Vector3(0.0F,m_turnRate,0.0F)*Time.deltaTime);
			
			// Deceleration is twice the base speed per second, so a projectile at full speed stops
			// in half a second.
			if(transform.position.magnitude >= 6.0F)
			{
				m_movementSpeedCurrent = 
					Mathf.MoveTowards(m_movementSpeedCurrent , 0.0F , (m_movementSpeed * Time.deltaTime) * 2.0F);
				
				// MoveTowards lands exactly on 0, so this exact comparison ends the flight.
				if(m_movementSpeedCurrent == 0) m_flight = false;
			}
		}
		
		//////////////////////
		m_burstTimer -= Time.deltaTime;
		if(m_burstTimer <= 0)
		{
			// With 20 bullets the step is 18 degrees, measured from the projectile's current yaw.
			var stepRad = (2*Mathf.PI)/(float)m_burstCount;
			float baseRad = transform.eulerAngles.y * Mathf.Deg2Rad;
			
			bool burstInner =false;
			int burstCounter =0;
			
			for(int z=0;z<m_burstCount;z++)
			{
				var rad = baseRad+(stepRad*z);
				// Angle 0 gives +z, matching Unity's yaw convention.
				Vector3 dir = new Vector3(Mathf.Sin(rad),0.0F,Mathf.Cos(rad));
				if(!burstInner)
					m_weaponAccelParticles.Emit(
						transform.position + new Vector3(0.0F,0.5F,0.0F) + dir * 0.1F ,
						dir * (1.0F + m_burstShoot[burstCounter]),
						0.20F,
						6.0F, Color.white );
				
				burstCounter++;   
				// With 4 shoot entries, a skip of 6 and 20 bullets, slots 0-3 fire, 4-9 are empty,
				// 10-13 fire and 14-19 are empty.
				if((burstInner && burstCounter == m_burstSkip) 
				|| (!burstInner && burstCounter == m_burstShoot.Length))
				{
					burstInner = !burstInner;
					burstCounter = 0;	
				}
			}
		
			Destroy(gameObject);
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////
	// OnTriggerEnter
	//////////////////////////////////////////////////////////////////////////////	
	public virtual void OnTriggerEnter (Collider _other) {	
		if(_other.CompareTag( "bulletcatcherplayer" ) ){
			// The loop stops early if the receiver deactivates itself while handling a hit.
			for(var v=0 ; v < 6 && _other.gameObject.activeInHierarchy ; v++)
				_other.SendMessage("OnParticleCollision",gameObject);
		}
	}
	
	//////////////////////////////////////////////////////////////////////////////
	// SetBurstTimer
	//////////////////////////////////////////////////////////////////////////////	
	public virtual void SetBurstTimer (float _time) {	
		// Lets a spawner override the delay before the burst.
		m_burstTimer = _time;
	}
}
