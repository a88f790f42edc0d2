using UnityEngine;



///
////<summary>
///Defines a helper to keep our ai from being too close
///together, instead addng a forc emaking them spread out.
///</summary>
///
[System.Serializable]
public class keepAwayBehaviour : MonoBehaviour {
	//Semi ugly but it makes it so I don't have to write too much extra code.
	public Rigidbody ownerRigidBody;
	
	public void OnTriggerStay(Collider other)
	{
		if(other.gameObject.CompareTag("bulletcatcher"))
		{	
			// Points away from the other catcher, so the push separates them; normalizing keeps
			// the force at 2.5 whatever the distance, applied every physics step.
			Vector3 bulletDirection = this.transform.position-other.gameObject.transform.position;
			bulletDirection.y = 0;//No breaking the roof with this
			ownerRigidBody.AddForce(bulletDirection.normalized * 2.5f);
			
		}
	}
	
}
