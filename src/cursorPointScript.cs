/*
 * Each frame casts a ray from targetCamera through the mouse, up to 50 units against layer 11
 * only, and moves this object to the hit point; on a miss the object stays put.
 */
using UnityEngine;

public class cursorPointScript : MonoBehaviour 
{
	public Camera targetCamera;
	
	public void Update ()
	{
		Ray theRay = targetCamera.ScreenPointToRay(new Vector3(Input.mousePosition.x,Input.mousePosition.y,0));
		RaycastHit hit = new RaycastHit();
		int mask = 1 << 11;
		if(Physics.Raycast(theRay, out hit, 50, mask))
			this.transform.position = hit.point;
	}
}
