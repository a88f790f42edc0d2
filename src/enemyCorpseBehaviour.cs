/*
 * Runs a corpse that Setup tints, reparents and gives a red offscreen indicator in its fade-out
 * state, then dissolves by raising its material's "_Cutoff" value until it destroys itself at 2.5
 * seconds. Update relies on m_material, which only Setup assigns.
 */
using System;

using UnityEngine;

[System.Serializable]
public class enemyCorpseBehaviour : MonoBehaviour
{
    /*** PROTECTED VARIABLES ***/
    //- offscreenman
    protected indicatorBehaviour m_indicatorScript;

    //- body mesh
    public Renderer m_bodyMesh;
    protected Material m_material;
    /// <summary>
    /// Seconds since the corpse appeared, advanced each frame by Update.
    /// </summary>
    protected float m_deathFade;

    /*** FUNCTIONS ***/
    //- default constructor
    public enemyCorpseBehaviour() {
    }

    //- setup
    public virtual void Setup(Transform _parent, Color _tint, float _indicatorAlpha, string _animName) {
        animation.Play(_animName);
        Setup(_parent, _tint, _indicatorAlpha);
    }
    public virtual void Setup(Transform _parent, Color _tint, float _indicatorAlpha) {
        m_indicatorScript = (indicatorBehaviour)(GetComponent("indicatorBehaviour"));
        m_indicatorScript.setFadeState((int)FadeState.SPAWNOUT);
        m_indicatorScript.setColor(new Color(1.0f, 0.1f, 0.1f, 1.0f));
        m_indicatorScript.setOffscreenAlpha(_indicatorAlpha);
        // Reading renderer.material gives this renderer its own material instance, so the tint and
        // cutoff change only this corpse.
        m_material = m_bodyMesh.renderer.material;
        m_material.color = _tint;
        transform.parent = _parent;
    }

    //- every frame
    public virtual void  Update () {
        m_deathFade += Time.deltaTime;
        if (m_deathFade >= 2.5f) {
            Destroy(gameObject);
        }
        else {
            // The cutoff stays 0 for the first second, then rises to 1 at 2.5 seconds; at 1.75 s
            // it is 0.5.
            m_material.SetFloat("_Cutoff", Mathf.Lerp(0.0f, 1.0f, Mathf.InverseLerp(1.0f, 2.5f, m_deathFade)));
        }
    }

    //- main function
    public virtual void Main () {
    }

    /*** EXTERNAL FUNCTIONS ***/
};
