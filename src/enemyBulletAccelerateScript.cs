/*
 * Each physics step multiplies every particle's velocity by 1 + m_accelerate*Time.deltaTime, so
 * positive values speed bullets up and negative ones slow them: 2 at 0.02 s gives 1.04 per step.
 */
using UnityEngine;

public class enemyBulletAccelerateScript : MonoBehaviour 
{
	public float m_accelerate = 0.0f;
	
	public void FixedUpdate () 
	{
		Particle[] particles = particleEmitter.particles;
		float value = 1.0f + (m_accelerate * Time.deltaTime);
		
		for(int i = 0; i < particles.Length; i++)
		{
			particles[i].velocity = particles[i].velocity * value;
		}
		
		particleEmitter.particles = particles;
	}
}
