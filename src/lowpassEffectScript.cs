/*
 * Drives one AudioLowPassFilter per instance from a cutoff and an on/off flag that are static, so
 * all instances share them. Any code can call SetLowpassFilter or DisableLowpassFilter, and each
 * instance copies the shared state into its own filter every frame.
 */
using UnityEngine;

[System.Serializable]
public class lowpassEffectScript : MonoBehaviour {
    private AudioLowPassFilter m_lowpassFilter;
    [System.NonSerialized]
    private static bool s_lowpassEnabled;
    [System.NonSerialized]
    private static float s_lowpassFrequency = 22000;

    /// <summary>
    /// Turns the shared filter on and stores the cutoff, and every instance picks this up in its
    /// next Update.
    /// </summary>
    public static void SetLowpassFilter(float _freqency) {
        s_lowpassEnabled = true;
        s_lowpassFrequency = _freqency;
    }

    public static void DisableLowpassFilter() {
        s_lowpassEnabled = false;
    }

    public virtual void Start() {
        m_lowpassFilter = GetComponent<AudioLowPassFilter>();
    }

    public virtual void OnEnable() {
        // The guard is needed because on the first enable OnEnable runs before Start has looked up
        // the filter.
        if (m_lowpassFilter)
            Evaulate();
    }

    public virtual void Update() {
        Evaulate();
    }

    /// <summary>
    /// Copies the static flag and cutoff onto this object's filter; when the flag is off, the
    /// stored frequency is kept and ignored.
    /// </summary>
    public virtual void Evaulate() {
        if (s_lowpassEnabled) {
            m_lowpassFilter.enabled = true;
            m_lowpassFilter.cutoffFrequency = s_lowpassFrequency;
        }
        else {
            m_lowpassFilter.enabled = false;
        }
    }
}
