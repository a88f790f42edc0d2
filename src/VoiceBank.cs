/*
 * Adjusts requested clip indices so that consecutive picks from the bank avoid repeating.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class VoiceBank
{
    public AudioClip[] m_array;

    private int m_last;
    public VoiceBank()
    {
        m_last = -1;
    }

    /// <summary>
    /// With three clips and last pick 2, a request for 2 becomes 3 and wraps to 0. A one-clip bank
    /// always yields 0.
    /// </summary>
    public virtual int validateIndex(int _index)
    {
        if (_index == m_last)
        {
            _index++;
        }
        if (_index >= Extensions.get_length(m_array))
        {
            _index = 0;
        }
        m_last = _index;
        return _index;
    }
}
