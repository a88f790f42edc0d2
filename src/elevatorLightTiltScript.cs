/*
 * Tilts and fades this light by its vertical screen position, taking its Start intensity as full
 * strength.
 */
using UnityEngine;

#pragma warning disable 0109

[System.Serializable]
public class elevatorLightTiltScript : MonoBehaviour
{
	public float m_tiltStart = 10;
	public float m_tiltEnd = 75;
	public float m_rangeStart = 1;
	public float m_rangeEnd;
	private float m_intensity;
	
	public void Start()
	{
		m_intensity = light.intensity;
	}
	
	public void Update()
	{
		float posInScreenSpace = Camera.main.camera.WorldToViewportPoint(this.transform.position).y;
		// Defaults map viewport y 0.5 to t 0.5 and a tilt of 42.5.
		float tilt = Mathf.Lerp(m_tiltStart, m_tiltEnd, Mathf.InverseLerp(m_rangeStart, m_rangeEnd, posInScreenSpace));
		this.transform.localEulerAngles = new Vector3(tilt, 180, 180);
		
		float fade;
		
		// Fades over half a screen outside the view: y -0.25 halves intensity, and -0.5 or 1.5 and
		// beyond disable the light.
		if(posInScreenSpace < 0)
			fade = Mathf.InverseLerp(-0.5f, 0, posInScreenSpace);
		else if(posInScreenSpace > 1)
			fade = Mathf.InverseLerp(1.5f, 1, posInScreenSpace);
		else
			fade = 1;
		
		if(fade != 0)
		{
			light.enabled = true;
			light.intensity = m_intensity * fade;
		}
		else
			light.enabled = false;
	}
}
