/*
 * Runs one plate's burn: a delayed enable animation with its spawners hidden, a damaging phase
 * that getDamageState reports, and then a disable animation and a restore.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[System.Serializable]
public class plateScript : MonoBehaviour
{
	private bool m_burning = false;
	public GameObject m_spawners = null;
	bool m_damaging = false;

	public float m_timeToDamage = 0.0f;

	public float m_enableLength= 0.0f;
	public float m_disableLength = 0.0f;
	public Animation m_anim;

	public virtual IEnumerator burn( float _delay, float _duration )
	{
		yield return new WaitForSeconds( _delay );
		// Requests that arrive while a burn runs do nothing; m_damaging stays true from
		// m_timeToDamage until after the disable animation.
		if(m_burning == false)
		{
			m_burning = true;
			
			m_anim.Play( "plate_enable" );
			m_spawners.SetActive( false );

			yield return new WaitForSeconds( m_timeToDamage );
			
			m_damaging = true;
			
			yield return new WaitForSeconds( _duration + m_enableLength - m_timeToDamage );

			m_anim.Play( "plate_disable" );

			yield return new WaitForSeconds( m_disableLength );

			m_spawners.SetActive( true );
			
			m_burning = false;
			m_damaging = false;
		}
	}
	
	public virtual bool getDamageState()
	{
		return m_damaging;
	}
}
