/*
 * Makes particles leave trails: every physics step, each particle of this emitter whose energy
 * lies inside a set window emits one particle from the spawnParticles emitter at its position.
 */
using UnityEngine;

[System.Serializable]
public class particleSpawn : MonoBehaviour {
    public Transform spawnParticles;
    public float lifeThreshold;
    public float lifeThresholdLower;

    public particleSpawn() {
        lifeThreshold = 0.5f;
        lifeThresholdLower = 0.1f;
    }

    public virtual void FixedUpdate() {
        var particles = particleEmitter.particles;
        for (var i = 0; i < particles.Length; i++) {
            // The window is open at both ends, so with the defaults only energy strictly between
            // 0.1 and 0.5 spawns.
            if (!(particles[i].energy >= lifeThreshold) && !(particles[i].energy <= lifeThresholdLower)) {
                // The integer Random.Range gives a sideways speed from -8 to 7 on x and z; the
                // spawned particle has size 0.5, a lifetime of 1 to 3, and a transparent black
                // colour.
                spawnParticles.particleEmitter.Emit(particles[i].position, new Vector3(Random.Range(-8, 8), 0, Random.Range(-8, 8)), 0.5f, Random.Range(1f, 3f), new Color(0, 0, 0, 0));
            }
        }
        particleEmitter.particles = particles;
    }
}
