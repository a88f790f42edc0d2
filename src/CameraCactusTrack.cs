/*
 * Each late update, places the camera a fixed distance back along -z and a fixed height above the
 * average position of the player-tagged objects, then aims it at that point.
 */
using UnityEngine;

[System.Serializable]
public class CameraCactusTrack : MonoBehaviour {
	private Transform target;
	private GameObject[] targets;
		
	public	float distance = 10.0f;
	public	float height = 5.0f;
	
	public virtual void Start (){
		// target serves only as a presence check in LateUpdate, while the followed point comes
		// from targets, which is found once here.
		target = GameObject.FindWithTag("player").transform;
		targets = GameObject.FindGameObjectsWithTag("player");
	}

	public virtual void LateUpdate (){
		if (!target)
			return;
			
		Vector3 cameraTarget = Vector3.zero;
		if (targets.Length == 1)
			cameraTarget = targets[0].transform.position;
		else
		{
			for (int i = 0;i < targets.Length;i++)
				cameraTarget += targets[i].transform.position;
			// With two players at x=0 and x=4, the camera centres on x=2.
			cameraTarget /= targets.Length;
		}
	
		float calcHeight = cameraTarget.y + height;
		
		transform.position = cameraTarget;
		
		transform.position = transform.position - Vector3.forward * distance;
		Vector3 newPos = transform.position;
		newPos.y = calcHeight;
		transform.position = newPos;
		
		// turn to look at object
		transform.LookAt(cameraTarget);
	}
}
