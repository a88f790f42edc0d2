/*
 * While active, emits particles each frame over every object with the tag chosen by m_highlight,
 * tinted from m_colorFade toward m_colorMain. TurnOn resets the fade and starts it. TurnOff only
 * sets m_fadeOut, and LateUpdate then fades down and clears m_active. Particle size pulses and
 * rotation turns continuously.
 */
using System;
using UnityEngine;


/* ---
 * This class simply fakes a particle effects that are in screen-space. 
 * It continuously emits particles according to on-screen enemy positions
----- */
[Serializable]
public class tutorialHighlightScript : MonoBehaviour
{

	private bool m_active;
	
	private bool m_fadeOut;
	/// <summary>
	/// Blend from fade colour (0) to main colour (1). It rises over 1 s and falls over 0.5 s.
	/// </summary>
	private float m_fadeValue;
	
	private float m_pulse;
	private float m_angle;
	
	public Transform m_cameraMover;
	public Color m_colorMain;
	public Color m_colorFade;
	
	public tutorialHighlightType m_highlight;
	
	public tutorialHighlightScript ()
	{
		m_pulse = 1f;
		m_colorMain = new Color(1f, 0.9f, 0.25f, 1f);
		m_colorFade = new Color(1f, 0.1f, 0f, 0f);
		m_highlight = tutorialHighlightType.enemy;
	}
	
	public virtual void TurnOn(tutorialHighlightType _highlight)
	{
		m_highlight = _highlight;
		m_active = true;
		m_fadeOut = false;
		m_fadeValue = 0f;
	}
	
	public virtual void TurnOff()
	{
		m_fadeOut = true;
	}
	
	public virtual void LateUpdate()
	{
		
		//the fading part
		if ((m_fadeOut) && (Time.timeScale == 0f))
		{
			m_active = false;
		}
		
		//standard stuff
		if ((m_active) && (Time.timeScale != 0f))
		{
			
			if (m_fadeOut)
			{
				m_fadeValue = Mathf.Max(m_fadeValue - (Time.deltaTime * 2f), 0f);
				if (m_fadeValue == 0f)
				{
					m_active = false;
				}
			}
			else
			{
				m_fadeValue = Mathf.Min(m_fadeValue + Time.deltaTime, 1f);
			}
			
			//animated the particle particle during the effect
			m_pulse = Mathf.Repeat((m_pulse - (Time.deltaTime * 3f)), 1f);
			// Rotation decreases by 60 per second of game time.
			m_angle = m_angle - (Time.deltaTime * 60f);
			
			float _size = 0;
			Vector3 _offset = Vector3.zero;
			GameObject[] _objects = null;
			
			switch (m_highlight)
			{
				case tutorialHighlightType.enemy:
					_objects = GameObject.FindGameObjectsWithTag("enemy");
					_offset = new Vector3(0f,0.25f,0f);
					_size = 1f;
					break;
					
				case tutorialHighlightType.enemyBig:
					_objects = GameObject.FindGameObjectsWithTag("enemy");
					_offset = new Vector3(0f,0.25f,0f);
					_size = 2f;
					break;
					
				case tutorialHighlightType.energy:
					_objects = GameObject.FindGameObjectsWithTag("volt");
					_size = 0.3f;
					break;
					
				case tutorialHighlightType.pickup:
					_objects = GameObject.FindGameObjectsWithTag("powerup");
					_size = 1f;
					break;
				
				case tutorialHighlightType.battery:
					_objects = GameObject.FindGameObjectsWithTag("time");
					_size = 1f;
					break;
					
			}
			foreach (GameObject _object in _objects)
			{
				
				//don't bother if picked up
				switch (m_highlight)
				{
					// Objects whose component reports active are skipped. Both energy and battery
					// objects are read as VoltBehaviour.
					case tutorialHighlightType.energy:
					case tutorialHighlightType.battery:
						if (((VoltBehaviour)((_object).GetComponent(typeof(VoltBehaviour)))).getActive())
						{
							continue;
						}
						break;
					
					case tutorialHighlightType.pickup:
						if (((powerupBehaviour)((_object).GetComponent(typeof(powerupBehaviour)))).getActive())
						{
							continue;
						}
						break;
				}
				
				//get real position, shift up
				Vector3 pos = _object.transform.position + _offset;
			
				//keep the camera objects close so that the particles can reach them
				Vector3 cameraSpaceFix = m_cameraMover.InverseTransformPoint(pos);
				
				// Points more than 3.5 units behind the camera mover's local origin are moved onto
				// its z = -3.5 plane before projection.
				if (cameraSpaceFix.z < -3.5f)
				{
					cameraSpaceFix.z = -3.5f;
					pos = m_cameraMover.TransformPoint(cameraSpaceFix);
				}
			
				//particle dir
				Vector3 vp = Camera.main.camera.WorldToViewportPoint(pos);
				// Centres viewport coordinates and scales them, so the range 0..1 becomes
				// -1.45..1.45. In the emit call x is mirrored and scaled by aspect, so a point at
				// the right edge lands at x = -1.45 × aspect.
				vp -= new Vector3(0.5f, 0.5f);
				vp *= 2.9f;
				particleEmitter.Emit(new Vector3((-vp.x) * Camera.main.camera.aspect, vp.y, 0f), Vector3.zero, _size + (m_pulse * 0.25f), 1f, Color.Lerp(m_colorFade, m_colorMain, m_fadeValue), m_angle, 0f);
			
			}
		}
	}
}
