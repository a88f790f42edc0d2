/*
 * Reparents this object under the assigned transform once, in Start.
 */
using System;
using UnityEngine;

[Serializable]
public class ParentScript : MonoBehaviour
{
	public Transform parent;

	public void Start()
	{
		transform.parent = parent;
	}
}
