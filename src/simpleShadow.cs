/*
 * Each frame after movement, emits one half-transparent, one-second particle just above the ground
 * beneath this object from the shared "shadowParticles" emitter, sized by shadowSize.
 */
using System;
using UnityEngine;

[Serializable]
public class simpleShadow : MonoBehaviour
{
	private Transform shadowParticles;

	public float shadowSize;

	public simpleShadow()
	{
		shadowSize = 0.5f;
	}

	
	public virtual void Start()
	{
		shadowParticles = GameObject.Find("shadowParticles").transform;
	}

	
	public virtual void LateUpdate()
	{
		shadowParticles.particleEmitter.Emit(new Vector3(transform.position.x, 0.01f, transform.position.z), Vector3.zero, shadowSize, 1f, new Color(1f, 1f, 1f, 0.5f));
	}

	public virtual void Main()
	{
	}
}
