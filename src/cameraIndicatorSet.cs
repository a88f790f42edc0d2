/*
 * Draws pulsing indicators for enemies off screen as particles in a camera-attached emitter.
 * SetIndicator emits one particle per call. SetEnemyOnScreen sets a flag that OnPreRender uses to
 * fade the pulse of older particles and then clears, so the flag must be set again every frame.
 */
using System;
using UnityEngine;

[Serializable]
public class cameraIndicatorSet : MonoBehaviour
{
	public ParticleEmitter offscreenIndicatorParticles;
	private bool m_onscreen;
	private float m_fade;

	public virtual void SetIndicator(Vector3 _screenPos, float _iconSize, int _iconType, Color _color)
	{
		// x is negated and scaled by the aspect ratio to map the screen position onto the
		// emitter's local plane.
		offscreenIndicatorParticles.particleEmitter.Emit(new Vector3(-_screenPos.x * Camera.main.camera.aspect, _screenPos.y, 0f), Vector3.zero, _iconSize, _iconType, _color);
	}

	public virtual void SetEnemyOnScreen()
	{
		m_onscreen = true;
	}

	/// <summary>
	/// m_fade moves 2 per second toward 0 while an enemy is on screen, and toward 1 otherwise. The
	/// pulse swings between -0.5 and 0.5. Particles with energy below 1.5 always pulse, and those
	/// above 4.5 pulse in proportion to m_fade.
	/// </summary>
	public virtual void OnPreRender()
	{
		if (m_onscreen)
		{
			m_fade = Mathf.MoveTowards(m_fade, 0f, Time.deltaTime * 2f);
		}
		else
		{
			m_fade = Mathf.MoveTowards(m_fade, 1f, Time.deltaTime * 2f);
		}
		float pulse = Mathf.Sin(Time.time * 20f) * 0.5f;
		Particle[] particles = offscreenIndicatorParticles.particles;
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].startEnergy = 16f;
			if (particles[i].energy < 1.5f)
			{
				particles[i].size *= 1f + pulse;
				particles[i].color *= 1.5f + pulse;
			}
			else if (particles[i].energy > 4.5f)
			{
				particles[i].size *= 1f + pulse * m_fade;
				particles[i].color *= 1f + (0.5f + pulse) * m_fade;
			}
		}
		offscreenIndicatorParticles.particles = particles;
		m_onscreen = false;
	}

}
