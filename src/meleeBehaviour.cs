using UnityEngine;

///
////<summary>
///Defines how this enemy does melee attacks, damaging the target
///if they are close enough upon launching the attack. 
///</summary>
///
[System.Serializable]
public class meleeBehaviour : MonoBehaviour {
	GameObject playerTarget;
	
	public void OnTriggerEnter(Collider other)
	{
		if(other.CompareTag("player"))
		{
			playerTarget = other.gameObject;
		}
	}
	
	public void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("player"))
		{
			// Leaving clears the target, so an attack launched after the player steps out of range
			// deals no damage.
			playerTarget = null;
		}
	}
	
	public void DamageTarget(int damage)
	{
		if(playerTarget!=null)
			playerTarget.BroadcastMessage("InflictDamage", damage);
	}
	
	
}
