/*
 * Is one layer of adaptive music, with a looping AudioSource created on its own object. The layer
 * fades in when the intensity value reaches its on threshold and fades out below its off
 * threshold. A list of clips can be stepped through and reset.
 */
using System;
using UnityEngine;

[Serializable]
public class MusicLayer
{
	public AudioClip[] m_audio;
	private float m_volume;
	public float m_thresholdOn;
	public float m_thresholdOff;
	public float m_fadeTimeOn;
	public float m_fadeTimeOff;
	private AudioSource m_source;
	private int m_track;
	private float m_pitch;

	/// <summary>
	/// Makes a source only when the first clip is set. The source starts playing at volume 0 so it
	/// stays in sync, and it becomes audible only through SetValue.
	/// </summary>
	public virtual void CreateSource(float _volume)
	{
		if (m_audio.Length > 0 && m_audio[0])
		{
			GameObject gameObject = new GameObject("musicLayer");
			m_source = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
			gameObject.AddComponent(typeof(AudioLowPassFilter));
			gameObject.AddComponent(typeof(lowpassEffectScript));
			m_source.loop = true;
			m_source.priority = 0;
			m_source.volume = 0f;
			m_source.clip = m_audio[0];
			((AudioLowPassFilter)m_source.GetComponent(typeof(AudioLowPassFilter))).enabled = false;
			((AudioLowPassFilter)m_source.GetComponent(typeof(AudioLowPassFilter))).lowpassResonaceQ = 2f;
			m_source.Play();
			m_track = 0;
			m_pitch = 1f;
			m_volume = 0;
		}
	}

	/// <summary>
	/// The gap between the two thresholds acts as hysteresis: values in between keep the current
	/// volume. For example, with on 0.7, off 0.3 and fadeTimeOn 2, a value of 0.8 raises the volume
	/// by deltaTime/2 each frame and reaches full after 2 s. A fade time of 0 switches at once. The
	/// final volume is the fade level times _volume.
	/// </summary>
	public virtual void SetValue(float _value, float _volume)
	{
		if (m_source)
		{
			if (_value >= m_thresholdOn && m_volume < 1f)
			{
				if (m_fadeTimeOn == 0f)
				{
					m_volume = 1f;
				}
				else
				{
					m_volume = Mathf.Min(1f, m_volume + Time.deltaTime / m_fadeTimeOn);
				}
			}
			else if (_value < m_thresholdOff && m_volume > 0)
			{
				if (m_fadeTimeOff == 0f)
				{
					m_volume = 0;
				}
				else
				{
					m_volume = Mathf.Max(0, m_volume - Time.deltaTime / m_fadeTimeOff);
				}
			}
			m_source.volume = m_volume * _volume;
		}
	}

	public virtual void SetPitch(float _value)
	{
		m_pitch = _value;
		if (m_source)
		{
			m_source.pitch = m_pitch;
		}
	}

	/// <summary>
	/// Stops at the last clip; each step restarts playback from the beginning of the new clip.
	/// </summary>
	public virtual void AdvanceTrack()
	{
		if (m_track < m_audio.Length - 1)
		{
			m_track++;
			m_source.clip = m_audio[m_track];
			m_source.Play();
		}
	}

	public virtual void ResetTrack()
	{
		if (m_track != 0)
		{
			m_track = 0;
			m_source.clip = m_audio[m_track];
			m_source.Play();
		}
	}

}
