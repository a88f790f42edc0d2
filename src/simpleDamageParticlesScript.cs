/*
 * Lighter effect set: Damage emits one small fast spark, and Death emits 200 larger ones.
 */
using UnityEngine;

public class simpleDamageParticlesScript : MonoBehaviour 
{
	public void Update ()
	{
	}
	
	public void Damage (Vector3 pos)
	{
		particleEmitter.Emit(pos, (Random.onUnitSphere * 16) + Vector3.up * 8, Random.Range(0.01f, 0.02f), 0.2f, Color.white);
	}
	
	public void Death (Vector3 pos)
	{
		for (int i = 0; i < 200; i++)
			particleEmitter.Emit(pos, Random.insideUnitSphere * 12 + Vector3.up * 6, Random.Range(0.05f, 0.2f), Random.Range(0.5f, 2f), Color.white);
	}
}
