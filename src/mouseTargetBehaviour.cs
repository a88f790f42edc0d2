/*
 * Places this marker where the mouse ray meets the ground plane y = 0, lifted slightly, and turns
 * it around y so it faces the avatar.
 */
using UnityEngine;

[System.Serializable]
public class mouseTargetBehaviour : MonoBehaviour {
	private float timeOut = 3f;
	public Transform avatar;
	
	public void Update () {
		Plane groundPlane = new Plane(new Vector3(0, 1, 0), new Vector3(0, 0, 0));
		Ray groundRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		float distance;
		distance = default(float);
		if (groundPlane.Raycast(groundRay, out distance))
			transform.position = groundRay.GetPoint(distance) + new Vector3(0, 0.025f, 0);
		// Atan2 of the x and z offsets to the avatar, converted from radians to degrees, gives the
		// yaw that points this object at the avatar.
		float targetAngle = Mathf.Atan2(avatar.position.x - transform.position.x, avatar.position.z - transform.position.z) * 57.29578f;
		Vector3 eulerAngles = transform.eulerAngles;
		eulerAngles.y = targetAngle;
		transform.eulerAngles = eulerAngles;
		if (Input.GetAxis("Mouse X") != 0 || Input.GetAxis("Mouse Y") != 0) timeOut = 3f;
	}
}
