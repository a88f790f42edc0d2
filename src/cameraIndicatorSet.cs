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
		offscreenIndicatorParticles.particleEmitter.Emit(new Vector3(-_screenPos.x * Camera.main.camera.aspect, _screenPos.y, 0f), Vector3.zero, _iconSize, _iconType, _color);
	}

	public virtual void SetEnemyOnScreen()
	{
		m_onscreen = true;
	}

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
		float num = Mathf.Sin(Time.time * 20f) * 0.5f;
		Particle[] particles = offscreenIndicatorParticles.particles;
		Particle[] array = particles;
		for (int i = 0; i < array.Length; i++)
		{
			array[i].startEnergy = 16f;
			if (array[i].energy < 1.5f)
			{
				array[i].size *= 1f + num;
				array[i].color *= 1.5f + num;
			}
			else if (array[i].energy > 4.5f)
			{
				array[i].size *= 1f + num * m_fade;
				array[i].color *= 1f + (0.5f + num) * m_fade;
			}
		}
		offscreenIndicatorParticles.particles = particles;
		m_onscreen = false;
	}

}
