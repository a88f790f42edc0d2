/*
 * Forwards hits on this collider to the enemy script registered on it, calling that script's
 * ParticleCollision or cannonballHit by reflection, and switches its layer when enabled or
 * disabled.
 */
using UnityEngine;

[System.Serializable]
public class bulletCatcherBehaviour : MonoBehaviour {
	public bool player = false;
	
	object enemyScript;
	
	#region MonoBehaviour:
	/// <summary>
	/// Called from enemyBaseBehaviour.Awake; non-player catchers start on layer 14, the same layer
	/// enable(false) sets.
	/// </summary>
	public virtual void registerEnemyScript (object _other) {
		enemyScript = _other;
		if(!player)
			gameObject.layer = 14;
	}
	
	public virtual void enable (bool _value) {
		if(_value)
			if(player)
				gameObject.layer = 18;
			else
				gameObject.layer = 16;
			else
				gameObject.layer = 14;
	}
	
	public virtual void OnParticleCollision (GameObject other) {
		enemyScript.GetType().GetMethod("ParticleCollision").Invoke(enemyScript, new object[] { other });
	}
	
	public virtual void cannonballHit (cannonballBehaviour _cannonballScript) {
		enemyScript.GetType().GetMethod("cannonballHit").Invoke(enemyScript, new object[] { _cannonballScript });
	}
	
	public virtual void setVerticalPosition (float _value) {
		transform.localPosition = Vector3.zero;
		// A zero value leaves the catcher at its parent's origin; any other value sets its world
		// height.
		if(_value != 0) {
			var temp = transform.position;
			temp.y = _value; transform.position = temp;
		}
	}
	
	public virtual GameObject GetEnemy() {
		return ((Component)enemyScript).gameObject;
	}
	#endregion
}
