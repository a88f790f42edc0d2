/*
 * Two small entry points for other code: one hides this object's renderer, the other plays the
 * hudStatusPulseOutHoldLoop animation.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class ringGUIScript : MonoBehaviour
{
    public virtual void rendererDisable()
    {
        renderer.enabled = false;
    }

    public virtual void pulseLoop()
    {
        animation.Play("hudStatusPulseOutHoldLoop");
    }
}
