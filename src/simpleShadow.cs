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
		((Component)shadowParticles).particleEmitter.Emit(new Vector3(((Component)this).transform.position.x, 0.01f, ((Component)this).transform.position.z), Vector3.zero, shadowSize, (float)1, new Color((float)1, (float)1, (float)1, 0.5f));
	}

	public virtual void Main()
	{
	}
}
