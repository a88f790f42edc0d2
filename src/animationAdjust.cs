/*
 * Applies an inspector speed (default 1) and a normalized start point, a fraction of clip length,
 * to the default animation at Start.
 */
using UnityEngine;

[System.Serializable]
public class animationAdjust : MonoBehaviour 
{
	public float m_speed;
	public float m_startPercent;
	
	public animationAdjust ()
	{
		m_speed = 1.00f;
	}

	public virtual void  Start ()
	{
		animation[animation.clip.name].speed = m_speed;
		animation[animation.clip.name].normalizedTime = m_startPercent;
	}

	public virtual  void  Main ()
	{
	}

}
