/*
 * Explodes as soon as it is set up: the base setup runs, the explosion particles get player ID -1,
 * and radial damage is dealt at once. Damage goes to colliders in a sphere as repeated
 * "ParticleCollision" messages carrying the particle object, and the body dissolves in half a
 * second and is destroyed at 0.6 seconds. SetPlayerID can reassign the particles' owner after
 * setup.
 */
using System;

using UnityEngine;

[System.Serializable]
public class enemyCorpseBombBehaviour : enemyCorpseBehaviour
{
    /*** PRIVATE/PROTECTED VARIABLES ***/
    //- explosion particles

    public Transform m_explodeParticles;
    public Transform m_explodeShadow;
    public int m_explosionSize = 80;
    public float m_damagePlayer =   5.0f;
    public float m_damageEnemy =    20.0f;
    public float m_damageRadius =   1.0f;
    public float m_damageDeadzone = 0.5f;

    /*** PROTECTED FUNCTIONS ***/
    //- setup
    public override void Setup(Transform _parent, Color _tint, float _indicatorAlpha, string _animName) {
        // Ignores the animation name and plays no clip, unlike the base overload.
        Setup(_parent, _tint, _indicatorAlpha);
    }
    public override void Setup(Transform _parent, Color _tint, float _indicatorAlpha) {
        base.Setup(_parent, _tint, _indicatorAlpha);
        ((bullet_id_behaviour)(m_explodeParticles.GetComponent("bullet_id_behaviour"))).registerPlayerID(-1);
        InflictDamage();
    }

    //- every frame
    public override void Update()
    {
        m_deathFade += Time.deltaTime;
        if (m_deathFade >= 0.6f) {
            Destroy(gameObject);
        }
        else {
            // Cutoff reaches 1 at 0.5 s (0.5 at 0.25 s), and the object lingers until 0.6 s.
            m_material.SetFloat("_Cutoff", Mathf.Lerp(0.0f, 1.0f, Mathf.InverseLerp(0.0f, 0.5f, m_deathFade)));
        }
    }

    /*** EXTERNAL FUNCTIONS ***/
    public virtual void SetPlayerID(int _player) {
        ((bullet_id_behaviour)(m_explodeParticles.GetComponent("bullet_id_behaviour"))).registerPlayerID(_player);
    }

    public virtual void InflictDamage() {
        //- attempt to hit things
        float power = 0.5f;

        //- emit particle bursts
        int i = 0;
        // A full turn in radians split into m_explosionSize directions; with 80, each step is
        // about 0.0785 radians, and each direction emits two flat particles at speeds 9 and 7.
        float angleStep = 6.2831855f / m_explosionSize;
        Vector3 dir = new Vector3();
        for (i = 0; i < m_explosionSize; i++) {
            float angle = i * angleStep;
            dir = new Vector3(Mathf.Sin(angle), 0.0f, Mathf.Cos(angle));
            m_explodeParticles.particleEmitter.Emit(transform.position, dir * 9f,  UnityEngine.Random.Range(0.05f, 0.3f), power, Color.white);
            m_explodeParticles.particleEmitter.Emit(transform.position, dir * 7f,  UnityEngine.Random.Range(0.05f, 0.3f), power, Color.white);
        }

        //- activate the ground bit
        if (m_explodeShadow) {
            m_explodeShadow.rotation = Quaternion.Euler(-90.0f, 0.0f, 0.0f);
            m_explodeShadow.renderer.enabled = true;
            m_explodeShadow.animation.Play();
        }

        //- OVERLAP SPHERE

        LayerMask terrainLayers = (1 << 8) + (1 << 12) + (1 << 20);

        // Only colliders on layers 8, 12 and 20 within the radius are considered.
        Collider[] colliders = Physics.OverlapSphere(transform.position, m_damageRadius, terrainLayers);
        foreach (Collider c in colliders) {
            if (c.gameObject.activeInHierarchy == false || c.isTrigger) continue;
            // Anything on layer 9 between the blast and a point 0.5 above the target shields it.
            if (Physics.Linecast(transform.position, c.transform.position + new Vector3(0.0f, 0.5f, 0.0f), 1 << 9) == true) continue;

            // The target is judged by where it will be an eighth of a second ahead, raised by 0.5.
            Vector3 velocityLead = ((Rigidbody)(c.GetComponent("Rigidbody"))).velocity * 0.125f;
            float dist = Vector3.Distance(c.transform.position + new Vector3(0.0f, 0.5f, 0.0f) + velocityLead, transform.position);
            if (dist >= m_damageRadius) continue;

            float damage = 0.0f;
            // With radius 1 and deadzone 0.5, distances under 0.5 give full damage 1; at 0.8 it is
            // (1-0.8)/0.5 = 0.4, times 5 for a player is 2 messages, times 20 for an enemy is 8.
            if (dist < m_damageRadius * m_damageDeadzone) damage = 1.0f;
            else damage = (m_damageRadius - dist) / (m_damageRadius * (1f - m_damageDeadzone));

            // Other tags keep the unscaled fraction, so they get at most one message.
            if (c.CompareTag("player")) damage *= m_damagePlayer;
            else if (c.CompareTag("enemy")) damage *= m_damageEnemy;

            int dmgNumber = Mathf.RoundToInt(damage);
            for (i = 0; i < dmgNumber; i++) {
                // Sending stops once the target has been deactivated by an earlier message.
                if (c.gameObject.activeInHierarchy)
                    c.SendMessage("ParticleCollision", m_explodeParticles.gameObject);
                else break;
            }
        }
    }
};
