/*
 * Each frame it sets this object's yaw to point along the horizontal direction from the main
 * camera to the object, and keeps its x and z rotation.
 */
using UnityEngine;

[System.Serializable]
public class no_rotate_behaviour : MonoBehaviour {
	
	private Transform cameraMover;
	
	public no_rotate_behaviour () {
	}
	
	public void Start () {
		cameraMover = GameObject.Find("Main Camera Mover").transform;
	}
	
	/// <summary>
	/// This runs in LateUpdate so the facing uses the camera's position after this frame's
	/// movement.
	/// </summary>
	public void LateUpdate () {
		float targetAngle = Mathf.Atan2(transform.position.x - Camera.main.transform.position.x, (transform.position.z - Camera.main.transform.position.z)) * 57.29578f;
		Vector3 eulerAngles = this.transform.eulerAngles;
		eulerAngles.y = targetAngle;
		this.transform.eulerAngles = eulerAngles;
	}
}
