/*
 * Each frame copies its colour into the scene ambient light and its bloom values onto the main
 * camera's Bloom effect, found once in Awake; advanceState plays a light-off or light-on clip.
 */
using UnityEngine;

#pragma warning disable 0109

[System.Serializable]
public class eight : MonoBehaviour
{
	public Color m_ambient;
	Bloom m_bloomEffect = null;
	public float m_bloomIntensity = 0.4f;
	public float m_bloomThreshhold = 0.65f;
	
	public void Awake()
	{
		m_bloomEffect = (Bloom) Camera.main.GetComponent(typeof(Bloom));
	}
	
	public void Update()
	{
		RenderSettings.ambientLight = m_ambient;
		if(m_bloomEffect)
		{
			m_bloomEffect.bloomIntensity = m_bloomIntensity;
			m_bloomEffect.bloomThreshhold = m_bloomThreshhold;
		}
	}
	
	public void advanceState(int _value)
	{
		switch(_value)
		{
			case 1:
				animation.Play("whitebox_eight_lightoff");
				break;
				
			case 2:
				animation.Play("whitebox_eight_lighton");
				break;
		}
	}
}
