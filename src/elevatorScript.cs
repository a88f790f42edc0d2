/*
 * Scrolls three track segments up a diagonal, easing speed toward a target set by Start and
 * advanceState. Passing segments are recycled 30 units behind, with the track prefab picked by the
 * current wave, so m_tracks needs five entries. After the last segment clears the top, the ride
 * stops and the remaining segments snap into place and play their animation. Colliders, triggers,
 * effects and sounds then switch for the landing.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0109

[System.Serializable]
public class elevatorScript : MonoBehaviour
{
	Transform[] m_nodes;
	float m_moveSpeed = 0;
	float m_moveSpeedTarget = 0;
	float m_moveSpeedAccel = 0;
	
	public Transform[] m_tracks;
	public AudioSource m_audio;
	public AudioSource m_audio_cable_snap;
	public AudioSource m_audio_elevator_crash;
	
	public Collider[] m_physicsToDisable;
	
	public GameObject[] m_disableList;
	public GameObject[] m_enableList;
	public Transform[] m_triggerList;
	
	public Animation m_lightAnim;
	public ParticleSystem m_brakeSparks;
	public ParticleSystem m_landingDust;

	public AudioReverbZone m_reverb_zone;

	enum elevatorWave
	{
		START,
		TOMIDDLE,
		MIDDLE,
		TOEND,
		END
	};
	
	elevatorWave m_wave = elevatorWave.START;
	
	public IEnumerator Start ()
	{
		m_nodes = new Transform[3];
		// Segments sit one (0,10,10) step apart, starting at the origin and going down.
		m_nodes[0] = (Transform) Instantiate(m_tracks[0], new Vector3(), Quaternion.Euler(0, 180, 0));
		m_nodes[1] = (Transform) Instantiate(m_tracks[1], new Vector3(0, -10, -10), Quaternion.Euler(0, 180, 0));
		m_nodes[2] = (Transform) Instantiate(m_tracks[1], new Vector3(0, -20, -20), Quaternion.Euler(0, 180, 0));
		
		foreach(GameObject trigger in m_enableList)
			trigger.SetActive(false);
		 
		((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).refreshSpawnEmitterList();

		// Starts moving only after 2.5 s, easing toward 3 units per second.
		yield return new WaitForSeconds(2.5f);
		m_moveSpeedTarget = 3;
		m_moveSpeedAccel = 0.125f;
	}
	
	public void Update ()
	{
		if(m_moveSpeedTarget != 0)
		{
			// Closes accel*deltaTime of the gap each frame, an exponential ease rather than a
			// fixed acceleration.
			m_moveSpeed = Mathf.Lerp(m_moveSpeed, m_moveSpeedTarget, m_moveSpeedAccel * Time.deltaTime);
			
			Vector3 posDelta = new Vector3(0, m_moveSpeed * Time.deltaTime, m_moveSpeed * Time.deltaTime);
			
			bool deleted = false;
			
			for(int i = 0; i < m_nodes.Length; i++)
			{
				Transform node = m_nodes[i];
				node.position += posDelta;

				if(m_wave != elevatorWave.END)
				{
					if(node.transform.position.y > 20)
					{
						// Sends a segment that passed y 20 back three steps: y 20.5 becomes -9.5,
						// behind the other two.
						Vector3 newPos = (node.position - new Vector3(0, 10, 10) * 3);
						Destroy(node.gameObject);
						
						int trackIndex=0;
					
						// TOMIDDLE and TOEND each place one special segment, then move on to
						// MIDDLE or END.
						switch(m_wave)
						{
							case elevatorWave.START:	trackIndex = 1;	break;
							case elevatorWave.TOMIDDLE:	trackIndex = 2; m_wave = elevatorWave.MIDDLE; break;
							case elevatorWave.MIDDLE:	trackIndex = 3;	break;
							case elevatorWave.TOEND:	trackIndex = 4; m_wave = elevatorWave.END;	break;
						}
					
						m_nodes[i] = (Transform) Instantiate(m_tracks[trackIndex], newPos, Quaternion.Euler(0, 180, 0));
					}
				}
				else
					if(node.transform.position.y > 30)
						deleted = true;

			}
			
			// Once in END, a segment passing y 30 stops the ride; Update then idles since the
			// target is 0.
			if(deleted)
			{
				m_moveSpeed = 0;
				m_moveSpeedTarget = 0;
				
				foreach(Transform node in m_nodes)
				{
					if(node.position.y > 20)
						Destroy(node.gameObject);
					else
					{
						node.position = new Vector3(0, 10, 10);
						node.animation.Play();
					}
				}
				
				foreach(Collider physics in m_physicsToDisable)
					physics.enabled = false;
					
				foreach(GameObject trigger in m_enableList)
					trigger.SetActive(true);
					
				m_brakeSparks.Stop();
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).refreshSpawnEmitterList();			
				iTween.PunchPosition(GameObject.Find("Main Camera Shake"), new Vector3(0, 2.0f, 0), 0.75f);
				m_landingDust.Play();

				m_audio_elevator_crash.Play();
			}
			
			if(m_audio)
			{	
				// Volume caps at 0.4 times the SFX volume, and pitch follows speed: at 20 units
				// per second it is 2 at normal time scale.
				m_audio.volume = Mathf.Min(m_moveSpeed, 0.4f) * GameManager.getVolumeSFX();
				m_audio.pitch = 0.1f * m_moveSpeed * Time.timeScale;
			
			}

		}
	}
	
	public void advanceState(int _state)
	{
		// 1 snaps the cable and speeds toward 20, 2 heads for the final segment at 40, and 3 sends
		// Trigger to each listed transform.
		switch(_state)
		{
			case 1:
				m_wave = elevatorWave.TOMIDDLE;
				m_moveSpeedAccel = 0.5f;
				m_moveSpeedTarget = 20;
				m_lightAnim.Play("whitebox_elevator_dim");
				iTween.PunchPosition(GameObject.Find("Main Camera Shake"), new Vector3(0, -1, 0), 1);
				iTween.PunchRotation(GameObject.Find("Main Camera Mover"), new Hashtable() { {"x", 15f}, {"time", 1.0f}});
				
				m_brakeSparks.Play();
				m_audio_cable_snap.Play();
				break;
				
			case 2:
				m_wave = elevatorWave.TOEND;
				m_moveSpeedAccel = 1;
				m_moveSpeedTarget = 40;
				
				foreach(GameObject trigger in m_disableList)
					trigger.SetActive(false);
				m_lightAnim.Play("whitebox_elevator_bright");
				break;
				
			case 3:
				foreach(Transform trigger in m_triggerList)
					trigger.SendMessage("Trigger", null);
				break;
		}
	}
	
}
