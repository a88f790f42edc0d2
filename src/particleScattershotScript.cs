/*
 * Fires a scattershot made of instant rays instead of moving particles. Each pellet is a linecast
 * of random length and spread from this object, and it leaves a visible particle either at the hit
 * point or at the end of the ray. Hits use the same HitReact effect list and target rules as
 * particleCollideScript, and bulletcatcher hits send one OnParticleCollision message.
 */
using UnityEngine;

[System.Serializable]
public class particleScattershotScript : MonoBehaviour {
    public LayerMask m_hitLayers;
    public float m_distanceMin;
    public float m_distanceMax;
    public HitReact[] m_reactions;

    public particleScattershotScript() {
        m_distanceMin = 1.9f;
        m_distanceMax = 2.1f;
    }

    public virtual void Fire(int _count, float _visibilityFactor) {
        for (var i = 0; i < _count; i++) {
            RaycastHit hit = new RaycastHit();
            // Pellet range is drawn from m_distanceMin to m_distanceMax, which by default is 1.9
            // to 2.1 units.
            var dist = Random.Range(m_distanceMin, m_distanceMax);
            // Spread comes from the emitter's rndVelocity.x against a fixed forward value of 30,
            // so rndVelocity.x = 30 allows up to 45 degrees either side.
            var localDirection = new Vector3(Random.Range(-particleEmitter.rndVelocity.x, particleEmitter.rndVelocity.x), 0, 30).normalized * dist;
            if (Physics.Linecast(transform.position, transform.TransformPoint(localDirection), out hit, m_hitLayers)) {
                // Size shrinks with hit.distance / dist, so a hit halfway along the ray draws at
                // half size; _visibilityFactor adds to both the size and the lifetime.
                particleEmitter.Emit(hit.point, transform.TransformDirection(localDirection) * 0.5f, (0.05f + (_visibilityFactor * 0.03f)) * (hit.distance / dist), Random.Range(0.2f, 1f) + _visibilityFactor, Color.white);
                if (hit.collider.CompareTag("bulletcatcher")) {
                    // A scattershot pellet sends one message per hit and has no damage multiplier.
                    hit.collider.gameObject.SendMessage("OnParticleCollision", (object)gameObject);
                    React(hit.point, transform.TransformDirection(localDirection), hit.normal, true);
                }
                else {
                    React(hit.point, transform.TransformDirection(localDirection), hit.normal, false);
                }
            }
            else {
                // A miss leaves a particle at the full ray end with a shorter lifetime of 0.1 to
                // 0.5 plus the visibility factor.
                particleEmitter.Emit(transform.TransformPoint(localDirection), transform.TransformDirection(localDirection), 0.05f + (_visibilityFactor * 0.03f), Random.Range(0.1f, 0.5f) + _visibilityFactor, Color.white);
            }
        }
    }

    public virtual void React(Vector3 _position, Vector3 _velocity, Vector3 _normal, bool _isEnemy) {
        foreach (var reaction in m_reactions) {
            // "both" matches every hit, "enemy" matches only bulletcatcher hits, and "wall"
            // matches only other hits.
            if ((_isEnemy && reaction.m_target == HitTargetType.enemy) || reaction.m_target == HitTargetType.both || (!_isEnemy && reaction.m_target == HitTargetType.wall || reaction.m_target == HitTargetType.both)) {
                for (var i = 0; i < reaction.m_count; i++) {
                    switch (reaction.m_type) {
                    case HitReactType.spark:
                        // Sparks use the normal plus random spread times m_force, and start 0.0333
                        // of that velocity away from the hit point.
                        var velocity = (_normal * 0.5f + Random.insideUnitSphere) * reaction.m_force;
                        reaction.m_emitter.Emit(_position + velocity * 0.0333f, velocity, Random.Range(reaction.m_sizeMin, reaction.m_sizeMax), Random.Range(reaction.m_energyMin, reaction.m_energyMax), Color.white);
                        break;
                    case HitReactType.puff:
                        reaction.m_emitter.Emit(_position, (_normal + Random.insideUnitSphere) * 0.01f, Random.Range(reaction.m_sizeMin, reaction.m_sizeMax), Random.Range(reaction.m_energyMin, reaction.m_energyMax), Color.white);
                        break;
                    case HitReactType.spike:
                        // Spikes are pushed ahead along the pellet direction by 0.0666 of it and
                        // move at a tenth of its speed.
                        reaction.m_emitter.Emit(_position + _velocity * 0.0666f, _velocity * 0.1f, Random.Range(reaction.m_sizeMin, reaction.m_sizeMax), Random.Range(reaction.m_energyMin, reaction.m_energyMax), Color.white);
                        break;
                    }
                }
            }
        }
    }
}
