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
        orgBulletSpeed = particleEmitter.localVelocity.magnitude;
    }

    public void LateUpdate()
    {
        Particle[] p = particleEmitter.particles;
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
        Vector3 target;
        float d;
        float dist;
        float relativeSpeed;
        Vector3 relativeDirection;
        target = default(Vector3);
        d = float.PositiveInfinity;
        Vector3 pos = transform.position;
        for (int i = 0; i < p.Length; i++)
        {
            if (p[i].energy >= 0.55f) continue;
            d = float.PositiveInfinity;
            {
                int enemyIndex = 0;
                GameObject[] enemyList = enemies;
                for (int enemyCount = enemyList.Length; enemyIndex < enemyCount; enemyIndex++)
                {
                    if (!enemyList[enemyIndex].collider.enabled || enemyList[enemyIndex].collider.isTrigger) continue;
                    dist = (enemyList[enemyIndex].transform.position - p[i].position).sqrMagnitude;
                    if (dist >= d) continue;
                    target = enemyList[enemyIndex].transform.position + ((SphereCollider)enemyList[enemyIndex].GetComponent(typeof(SphereCollider))).center;
                    d = dist;
                }
            }
            if (d >= 9) continue;
            relativeSpeed = (p[i].velocity.magnitude - orgBulletSpeed) / (bulletSpeed - orgBulletSpeed) + Time.deltaTime * 3;
            relativeDirection = target - p[i].position;
            p[i].velocity = Vector3.Lerp(p[i].velocity.normalized * orgBulletSpeed, relativeDirection.normalized * bulletSpeed, relativeSpeed);
        }
        particleEmitter.particles = p;
    }
}
