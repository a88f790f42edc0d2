/*
 * Pre-runs the attached particle emitter in Start so it looks already active. timeSkip seconds are
 * simulated in steps of at most one second; for example, 2.5 runs steps of 1, 1 and 0.5.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class primeParticlesBehaviour : MonoBehaviour
{
    public float timeSkip;

    public primeParticlesBehaviour()
    {
        this.timeSkip = 2f;
    }

    public virtual void Start()
    {
        for (float i = timeSkip; i > 0f; i -= 1f)
        {
            particleEmitter.Simulate(Mathf.Min(i, 1f));
        }
    }
}
