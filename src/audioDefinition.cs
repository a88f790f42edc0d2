/*
 * Holds one clip with its volume and minimum distance, and applies them to a given AudioSource
 * when played, scaling the volume by the game's SFX setting.
 */
using System;
using UnityEngine;

[Serializable]
public class audioDefinition
{
    public AudioClip m_clip;

    public float m_volume;

    public float m_minDistance;
    public audioDefinition()
    {
        m_volume = 1f;
        m_minDistance = 1f;
    }

    public virtual void Play(AudioSource _audio)
    {
        Play(_audio, false);
    }

    public virtual void Play(AudioSource _audio, bool _loop)
    {
        if (_audio)
        {
            if (m_clip)
            {
                _audio.clip = m_clip;
                _audio.loop = _loop;
                _audio.minDistance = m_minDistance;
                _audio.volume = m_volume * GameManager.getVolumeSFX();
                _audio.Play();
            }
            else
            {
                // With no clip set, the source is stopped rather than left playing whatever it
                // held.
                _audio.Stop();
            }
        }
    }

    public virtual void Stop(AudioSource _audio)
    {
        if (_audio)
        {
            // This only stops the source if its clip is this definition's clip, so a sound started
            // by another definition is left playing.
            if (_audio.clip == m_clip)
            {
                _audio.Stop();
            }
        }
    }
}
