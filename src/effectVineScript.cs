/*
 * On enable the vine plays its grow animation on the animated mesh, then swaps to the static mesh
 * for the dissolve animation. Meanwhile a coroutine damages nearby objects on layer 8 a fixed
 * number of times.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class effectVineScript : MonoBehaviour {
	public Renderer m_meshAnimated, m_meshStatic;
	
	public float m_radius = 0.5f;
	public float m_deadzone = 0.25f;
	public int m_hits = 3;
	public float m_interval = 0.125f;
	public int m_damage = 4;
	
	#region MonoBehaviour
	
	public virtual void OnEnable () {
		m_meshAnimated.enabled = true;
		m_meshStatic.enabled = false;
		animation.Play("effect_vine_grow");
		StartCoroutine(Hit());
		StartCoroutine(StartDisolve());
	}
	
	public virtual IEnumerator StartDisolve () {
		yield return new WaitForSeconds(animation["effect_vine_grow"].length);
		m_meshAnimated.enabled = false;
		m_meshStatic.enabled = true;
		animation.Play("effect_vine_disolve");
	}
	
	/// <summary>
	/// Each pulse waits m_interval first, so with the defaults hits land at 0.125, 0.25 and 0.375
	/// seconds.
	/// </summary>
	public virtual IEnumerator Hit () {
		for(var i = 0; i < m_hits; i++) {
			yield return new WaitForSeconds(m_interval);
			LayerMask playersMask = 1 << 8;
			var targets = Physics.OverlapSphere(transform.position, m_radius, playersMask);
			for(int j=0; j < targets.Length; j++)
				if(targets[j].gameObject.activeInHierarchy && !targets[j].isTrigger) {
					if(Physics.Linecast(transform.position + new Vector3(0, 0.5f, 0), targets[j].transform.position + new Vector3(0, 0.5f, 0), 512))
						continue;
					// The target is projected an eighth of a second ahead from its rigidbody
					// velocity, so each target hit needs a Rigidbody.
					var velocity = ((Rigidbody)targets[j].GetComponent(typeof(Rigidbody))).velocity * 0.125f;
					var distance = Vector3.Distance(targets[j].transform.position + velocity, transform.position);
					if(distance >= m_radius)
						continue;
				
					float hitRatio = 0;
					if(distance < m_radius * m_deadzone)
						hitRatio = 1.0f;
					else
						hitRatio = (m_radius - distance) / (m_radius * (1 - m_deadzone));
				
					// The ratio becomes a count of ParticleCollision messages. With the defaults,
					// distance 0.25 gives (0.5 - 0.25) / (0.5 * 0.75) ≈ 0.667, times 4 is 2.67, so
					// 3 messages; inside 0.125 it is 4.
					hitRatio *= m_damage;
					var hits = Mathf.RoundToInt(hitRatio);
					for(var h = 0; h < hits; h++) {
						if(targets[j].gameObject.activeInHierarchy)
							targets[j].SendMessage("ParticleCollision", gameObject);
						else
							break;
					}
				}
		}
	}
	
	public virtual void Disable () {
		gameObject.SetActive(false);
	}
	#endregion	
}
