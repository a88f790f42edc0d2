/*
 * Serializable record of a node, its door physics and whether the door is open.
 */
using UnityEngine;

[System.Serializable]
public class segmentType {
	
	public Transform node;
	public Transform doorPhysics;
	public bool doorOpen;
	
}
