/*
 * Plays clips through one AudioSource created in Awake and throttles bursts. The first request
 * plays at once, later ones are delayed in steps of m_delay, and at most m_queue can be pending.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class soundBankScript : MonoBehaviour
{
	public float m_volume;

	public float m_minDistance;

	public float m_delay;

	public int m_queue;

	private float m_delayTime;

	private AudioSource m_source;

	private int m_toPlay;

	public soundBankScript()
	{
		m_volume = 1f;
		m_minDistance = 4f;
		m_delay = 0.0666f;
		m_queue = 4;
	}

	
	public virtual void Awake()
	{
		GameObject soundObject = new GameObject("SoundEffect");
		m_source = (AudioSource)soundObject.AddComponent(typeof(AudioSource));
		m_source.loop = false;
		m_source.playOnAwake = false;
		m_source.priority = 64;
		m_source.minDistance = m_minDistance;
		// The volume is computed once here from the SFX setting.
		m_source.volume = m_volume * GameManager.getVolumeSFX();
	}

	
	public virtual void playSound(AudioClip _clip, Vector3 _pos)
	{
		// m_delayTime becomes m_delay after the first clip plays and is never cleared, so after
		// that every request goes through the delayed branch.
		if (m_toPlay == 0 && m_delayTime == 0f)
		{
			m_toPlay++;
			StartCoroutine_Auto(playSound(_clip, _pos, 0f));
		}
		else if (m_toPlay < m_queue)
		{
			m_toPlay++;
			// With the defaults, the third pending request waits 0.0666 + 2 * 0.0666, about 0.2
			// seconds. Requests beyond m_queue are dropped.
			StartCoroutine_Auto(playSound(_clip, _pos, m_delayTime + (float)(m_toPlay - 1) * m_delay));
		}
	}

	private IEnumerator playSound(AudioClip _clip, Vector3 _pos, float _delayTime)
	{
		if (!(_delayTime <= 0f))
		{
			yield return new WaitForSeconds(_delayTime);
		}
		m_source.transform.position = _pos;
		m_source.PlayOneShot(_clip);
		m_delayTime = m_delay;
		m_toPlay--;
	}

	public virtual void Main()
	{
	}
}
