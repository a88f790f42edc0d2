// Stand-in for Unity 4's AudioSource, AudioClip, AudioListener, AudioReverbZone and AudioLowPassFilter (engine not available here): playback state and time only; no sound is made.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        float m_Length = 1f;
        public AudioClip() { }
        /// <summary>Stand-in convenience for scene builders (Unity clips come from imported sound files).</summary>
        public AudioClip(string name, float length) { this.name = name; m_Length = length; }
        public float length { get { return m_Length; } }
    }

    public class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused, m_AwakeDone;
        float m_Delay;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public int priority = 128;
        public float minDistance = 1f;
        public float panLevel = 1f;
        public bool bypassEffects;
        public bool ignoreListenerPause;
        /// <summary>Playback position in seconds.</summary>
        public float time;
        /// <summary>Stand-in record (not Unity API): the clips given to PlayOneShot, oldest first.</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying { get { AwakeOnce(); return m_Playing; } }

        public void Play() { Play(0UL); }
        public void Play(ulong delay)
        {
            m_AwakeDone = true;
            if (m_Playing) time = 0f;
            m_Playing = true; m_Paused = false;
            m_Delay = delay / 44100f;
        }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale) { m_AwakeDone = true; if (clip != null) oneShots.Add(clip); }
        public void Stop() { m_AwakeDone = true; m_Playing = false; m_Paused = false; time = 0f; m_Delay = 0f; }
        public void Pause() { m_AwakeDone = true; if (m_Playing) { m_Playing = false; m_Paused = true; } }

        // Unity plays a playOnAwake source with a clip when it wakes; here that is at its first use or frame step.
        void AwakeOnce()
        {
            if (m_AwakeDone) return;
            m_AwakeDone = true;
            if (playOnAwake && clip != null && enabled && gameObject != null && gameObject.activeInHierarchy) { m_Playing = true; time = 0f; }
        }

        void Step(float dt)
        {
            AwakeOnce();
            if (!m_Playing || (AudioListener.pause && !ignoreListenerPause)) return;
            if (m_Delay > 0f) { m_Delay -= dt; if (m_Delay > 0f) return; dt = -m_Delay; m_Delay = 0f; }
            float len = clip != null ? clip.length : 0f;
            time += dt * Mathf.Abs(pitch);
            if (time >= len)
            {
                if (loop && len > 0f) time %= len;
                else { m_Playing = false; time = 0f; }
            }
        }

        internal override void OnCloned(Component source)
        {
            m_AwakeDone = false; m_Playing = false; m_Paused = false; time = 0f; m_Delay = 0f;
            oneShots.Clear();
        }

        /// <summary>Called by the frame loop after Update: advances every playing AudioSource of the scene.</summary>
        internal static void StepAll(float dt)
        {
            foreach (var s in Host.SceneComponents<AudioSource>())
                if (s && s.enabled) s.Step(dt);
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
        internal static void ResetStatics() { volume = 1f; pause = false; }
    }

    public class AudioReverbZone : Behaviour { }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        public float lowpassResonaceQ = 1f;
    }
}
