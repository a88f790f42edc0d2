/*
 * Makes this object's emitter particles home like bullets. Each frame, particles whose energy is
 * below 0.55 find the nearest enemy with an enabled, non-trigger collider. If it is within three
 * units, they bend their velocity toward it, blending from the emitter's original speed toward
 * bulletSpeed.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class bullet_seek : MonoBehaviour
{
    public float bulletSpeed;

    private float orgBulletSpeed;
    public bullet_seek()
    {
        bulletSpeed = 15.0f;
    }

    public void OnEnable()
    {
        // The emitter's configured speed is captured on enable as the baseline the blend starts
        // from.
        orgBulletSpeed = particleEmitter.localVelocity.magnitude;
    }

    public void LateUpdate()
    {
        Particle[] particles = particleEmitter.particles;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
        Vector3 target;
        float closestSqrDistance;
        float sqrDistance;
        float relativeSpeed;
        Vector3 relativeDirection;
        target = default(Vector3);
        closestSqrDistance = float.PositiveInfinity;
        Vector3 pos = transform.position;
        for (int i = 0; i < particles.Length; i++)
        {
            if (particles[i].energy >= 0.55f) continue;
            closestSqrDistance = float.PositiveInfinity;
            {
                int enemyIndex = 0;
                GameObject[] enemyList = enemies;
                for (int enemyCount = enemyList.Length; enemyIndex < enemyCount; enemyIndex++)
                {
                    if (!enemyList[enemyIndex].collider.enabled || enemyList[enemyIndex].collider.isTrigger) continue;
                    sqrDistance = (enemyList[enemyIndex].transform.position - particles[i].position).sqrMagnitude;
                    if (sqrDistance >= closestSqrDistance) continue;
                    // The aim point offsets the enemy position by its SphereCollider center.
                    target = enemyList[enemyIndex].transform.position + ((SphereCollider)enemyList[enemyIndex].GetComponent(typeof(SphereCollider))).center;
                    closestSqrDistance = sqrDistance;
                }
            }
            // A squared distance of 9 means only enemies within 3 units attract a particle.
            if (closestSqrDistance >= 9) continue;
            // The blend is the particle's progress from the original speed toward bulletSpeed,
            // plus 3 per second. For example, with an original speed of 5, a bulletSpeed of 15 and
            // a current speed of 10, it gives 0.5 plus deltaTime times 3.
            relativeSpeed = (particles[i].velocity.magnitude - orgBulletSpeed) / (bulletSpeed - orgBulletSpeed) + Time.deltaTime * 3;
            relativeDirection = target - particles[i].position;
            particles[i].velocity = Vector3.Lerp(particles[i].velocity.normalized * orgBulletSpeed, relativeDirection.normalized * bulletSpeed, relativeSpeed);
        }
        // Changes take effect only once the array is assigned back to the emitter.
        particleEmitter.particles = particles;
    }
}
