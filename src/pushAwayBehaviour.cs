/*
 * A trigger zone that notifies a player-tagged collider's cactus_behaviour on entry and exit. On
 * entry it passes the zone's mode, its own transform, the deadzone and the maximum, so the push is
 * computed relative to this zone.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class pushAwayBehaviour : MonoBehaviour
{
    public pushType m_mode;

    public Vector3 m_vector;

    public float m_deadzone;

    public float m_maximum;

    public pushAwayBehaviour()
    {
        this.m_mode = pushType.origin;
        this.m_deadzone = 1f;
        this.m_maximum = 2f;
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("player"))
        {
            ((cactus_behaviour)other.GetComponent(typeof(cactus_behaviour))).PushZoneEnter(
                this.m_mode, this.transform, 
                this.m_deadzone, 
                this.m_maximum);
        }
    }

    public virtual void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("player"))
        {
            ((cactus_behaviour)other.GetComponent(typeof(cactus_behaviour))).PushZoneExit();
        }
        // Logged on every exit, whatever collider leaves, player or not.
        Debug.Log("Exiting!");
    }
}
