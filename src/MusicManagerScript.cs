/*
 * Fans every music call out to all layers. The calls are ignored until Setup has created the layer
 * sources and set m_active.
 */
using System;
using UnityEngine;

[Serializable]
public class MusicManagerScript : MonoBehaviour
{
	public float m_globalVolume = 1f;
	public MusicLayer[] m_layers;
	private bool m_active;
	public Transform m_graphLine;

	/// <summary>
	/// Each layer's volume is _volume scaled by m_globalVolume.
	/// </summary>
	public virtual void Setup(float _volume, bool _debug)
	{
		foreach (MusicLayer musicLayer in m_layers)
		{
			musicLayer.CreateSource(_volume * m_globalVolume);
		}
		m_active = true;
	}

	public virtual void SetIntensity(float _intensity, float _volume)
	{
		if (m_active)
		{
			foreach (MusicLayer musicLayer in m_layers)
			{
				musicLayer.SetValue(_intensity, _volume * m_globalVolume);
			}
		}
	}

	public virtual void SetPitch(float _pitch)
	{
		if (m_active)
		{
			foreach (MusicLayer musicLayer in m_layers)
			{
				musicLayer.SetPitch(_pitch);
			}
		}
	}

	public virtual void AdvanceTrack()
	{
		if (m_active)
		{
			foreach (MusicLayer musicLayer in m_layers)
			{
				musicLayer.AdvanceTrack();
			}
		}
	}

	public virtual void ResetTrack()
	{
		if (m_active)
		{
			foreach (MusicLayer musicLayer in m_layers)
			{
				musicLayer.ResetTrack();
			}
		}
	}

}
