/*
 * Keeps a pool of wasps built from waspType. Each frame it lifts any inactive wasp to height 5 and
 * reactivates it. Active wasps are steered onto a circle around this object by a
 * "setControlledPosition" message, so the wasp prefab must handle that message.
 */
using UnityEngine;

[System.Serializable]
public class bossQueenBehaviour : MonoBehaviour {
	public Transform waspType;
	public int waspCount = 2;
	Transform[] waspPool;
	float m_radius = 2.0f;
	
	#region MonoBehaviour
	
	public virtual void Awake() {
		if(waspType != null) {
			waspPool = new Transform[waspCount];
			Debug.Log(waspPool.Length + " : " + waspCount);
			for(var i = 0; i < waspCount; i++) {
				waspPool[i] = (Transform)Instantiate(waspType);
				waspPool[i].gameObject.SetActive(false);
			}
		}
	}
	
	public virtual void Start () {
	}
	
	public virtual void Update () {
		// The radius swings between 1.5 and 3.5 with a period of about 6.3 seconds; at time 0 it
		// is 2.5.
		m_radius = 2.5f + Mathf.Sin(Time.time * 1.0f) * 1.0f;
		for(var i = 0; i < waspPool.Length; i++) {
			if(!waspPool[i].gameObject.activeInHierarchy) {
				waspPool[i].position = Random.onUnitSphere * 3.0f;
				var temp = waspPool[i].position;
				temp.y = 5.0f; waspPool[i].position = temp;
				waspPool[i].gameObject.SetActive(true);
				continue; 
			} else {
				var targetAngle = Mathf.Atan2(waspPool[i].position.x - transform.position.x, waspPool[i].position.z - transform.position.z);
				// A wasp already within radius + 0.5 has its angle pushed 5 radians further, so
				// its target lands elsewhere on the circle instead of at its current bearing.
				if((waspPool[i].position - transform.position).magnitude < (m_radius + 0.5f))
					targetAngle += 5.0f;
				var targetPosition = new Vector3(Mathf.Sin(targetAngle), 0, Mathf.Cos(targetAngle)) * m_radius;
				targetPosition += transform.position;
				waspPool[i].gameObject.SendMessage("setControlledPosition", targetPosition);
			}
		}
	}
	#endregion	
}
