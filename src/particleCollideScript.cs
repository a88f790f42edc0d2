/*
 * Turns particles into projectiles: each frame every particle is traced along its recent path, and
 * a hit kills the particle and spawns effects. HitReact sets out one effect (spark, puff or spike)
 * with its emitter, size and energy ranges, force, count and whether it fires on enemy hits, wall
 * hits or both. Colliders tagged "bulletcatcher" count as enemies and are sent OnParticleCollision
 * messages.
 */
using UnityEngine;

[System.Serializable]
public class HitReact {
    public ParticleEmitter m_emitter;
    public HitReactType m_type;
    public float m_sizeMin;
    public float m_sizeMax;
    public float m_energyMin;
    public float m_energyMax;
    public float m_force;
    public HitTargetType m_target;
    public int m_count;

    public HitReact() {
        m_sizeMin = 0.02f;
        m_sizeMax = 0.02f;
        m_energyMin = 0.025f;
        m_energyMax = 0.05f;
        m_force = 10f;
        m_count = 1;
    }
}

[System.Serializable]
public class particleCollideScript : MonoBehaviour {
    public LayerMask m_hitLayers;
    public int m_damage;
    public HitReact[] m_reactions;

    public particleCollideScript() {
        m_damage = 1;
    }

    public virtual void Update() {
        var particles = particleEmitter.particles;
        bool change = false;
        for (var p = 0; p < particles.Length; p++) {
            RaycastHit hit = new RaycastHit();
            // Traces back 1.5 frames of travel to the particle's position; with a velocity of (0,
            // 0, 10) and a deltaTime of 0.02, the segment starts 0.3 units behind it.
            if (Physics.Linecast(particles[p].position - particles[p].velocity * 1.5f * Time.deltaTime, particles[p].position, out hit, m_hitLayers)) {
                if (hit.collider.CompareTag("bulletcatcher")) {
                    var target = hit.collider.gameObject;
                    // Sends one message per point of damage, but stops as soon as the target is no
                    // longer active in the hierarchy.
                    for (var i = 0; i < m_damage && target.activeInHierarchy; ++ i) {
                        target.SendMessage("OnParticleCollision", (object)gameObject);
                    }
                    React(hit.point, particles[p].velocity, hit.normal, true);
                }
                else {
                    React(hit.point, particles[p].velocity, hit.normal, false);
                }
                // Zero energy removes the particle when the array is written back.
                particles[p].energy = 0;
                change = true;
            }
        }
        // The array is written back only when some particle hit something.
        if (change)
            particleEmitter.particles = particles;
    }

    public virtual void SetDamage(int _damage) {
        m_damage = _damage;
    }

    public virtual void React(Vector3 _position, Vector3 _velocity, Vector3 _normal, bool _isEnemy) {
        foreach (var reaction in m_reactions) {
            // "both" matches every hit, "enemy" matches only bulletcatcher hits, and "wall"
            // matches only other hits.
            if ((_isEnemy && reaction.m_target == HitTargetType.enemy) || reaction.m_target == HitTargetType.both || (!_isEnemy && reaction.m_target == HitTargetType.wall || reaction.m_target == HitTargetType.both)) {
                for (var i = 0; i < reaction.m_count; i++) {
                    switch (reaction.m_type) {
                    case HitReactType.spark:
                        // Sparks fly along half the surface normal plus a random unit-sphere
                        // offset, scaled by m_force, and start 0.0333 of that velocity away from
                        // the hit point.
                        var velocity = (_normal * 0.5f + Random.insideUnitSphere) * reaction.m_force;
                        reaction.m_emitter.Emit(_position + velocity * 0.0333f, velocity, Random.Range(reaction.m_sizeMin, reaction.m_sizeMax), Random.Range(reaction.m_energyMin, reaction.m_energyMax), Color.white);
                        break;
                    case HitReactType.puff:
                        // Puffs drift slowly, at one hundredth of the normal plus a random offset.
                        reaction.m_emitter.Emit(_position, (_normal + Random.insideUnitSphere) * 0.01f, Random.Range(reaction.m_sizeMin, reaction.m_sizeMax), Random.Range(reaction.m_energyMin, reaction.m_energyMax), Color.white);
                        break;
                    case HitReactType.spike:
                        // Spikes start ahead of the hit along the incoming velocity by 0.0666 of
                        // it, and carry on at a tenth of its speed.
                        reaction.m_emitter.Emit(_position + _velocity * 0.0666f, _velocity * 0.1f, Random.Range(reaction.m_sizeMin, reaction.m_sizeMax), Random.Range(reaction.m_energyMin, reaction.m_energyMax), Color.white);
                        break;
                    }
                }
            }
        }
    }
}
