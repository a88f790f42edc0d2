/*
 * Pulls every particle of the emitter toward the coordinate origin each frame and keeps the
 * object's yaw at zero. Once the emitter has stopped emitting and has no particles left, the
 * component turns itself off.
 */
using UnityEngine;

[System.Serializable]
public class particleAttract : MonoBehaviour {
    public virtual void Update() {
        float y = 0;
        var angles = transform.eulerAngles;
        angles.y = y;
        transform.eulerAngles = angles;
        var particles = particleEmitter.particles;
        if (!particleEmitter.emit && particleEmitter.particles.Length == 0) {
            enabled = false;
        }
        else {
            for (var i = 0; i < particles.Length; i++) {
                // Particles within 0.1 units of the origin (squared length 0.01) are left as they
                // are.
                if (!(particles[i].position.sqrMagnitude <= 0.01f)) {
                    // New velocity is (v - p) * 0.7, so a particle at rest at (1, 0, 0) gets a
                    // velocity of (-0.7, 0, 0).
                    particles[i].velocity = (particles[i].velocity - particles[i].position) * 0.7f;
                }
            }
        }
        particleEmitter.particles = particles;
    }

}
