/*
 * Each LateUpdate processes the bullet particles: it kills any with energy above 10 (emitting a
 * flash there), optionally pins them to height 0.25, then copies them to shadowParticles.
 */
using UnityEngine;

public class enemyBulletShadowBehaviour : MonoBehaviour 
{
	public Transform shadowParticles;
	public Transform flashParticles;
	
	public bool m_heightClamp = true;
	
	public void LateUpdate () 
	{
		Particle[] particles = particleEmitter.particles;
		
		for(int i = 0; i < particles.Length; i++)
		{
			// Kill particles above the energy limit and flash
			if(particles[i].energy > 10.0f)
			{	
				particles[i].energy = 0.0f;
				if(flashParticles)
					flashParticles.particleEmitter.Emit(particles[i].position, -particles[i].velocity, 0.2f, 0.2f, Color.white);
			}
			
			if(m_heightClamp)
				particles[i].position = particles[i].position - new Vector3(0.0f, particles[i].position.y - 0.25f, 0.0f);
		}
		
		particleEmitter.particles = particles;
		
		for(int i = 0; i < particles.Length; i++)
		{
			// Done after writing back, so only the shadows shrink: energy 0.25 gives half size,
			// and 0.5 or more gives full size.
			particles[i].size = particles[i].size * Mathf.InverseLerp(0.0f, 0.5f, particles[i].energy);
		}
		
		shadowParticles.particleEmitter.particles = particles;
	}
}
