/*
 * Wraps a square tile of zones around the "Main Camera Mover". A zone more than 11.25 units from
 * the mover on x or z jumps 22.5 units toward the opposite side, so the zones keep surrounding the
 * camera as it travels. On any frame where a zone moved, enemies, powerups and time objects found
 * by tag are wrapped by the same test. This keeps them in the same 22.5-unit window as the zones.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class infinity : MonoBehaviour
{
	public Transform[] zones;

	private Transform cameraMover;

	public virtual void Start()
	{
		// Needs an object named exactly "Main Camera Mover"; without one, reading .transform here
		// throws.
		this.cameraMover = GameObject.Find("Main Camera Mover").transform;
	}

	public virtual void Update()
	{
		bool changed = false;
		for (int i = 0; i < zones.Length; i++)
		{
			// Example: with the camera at x 0, a zone at x -12 has offset -12, below -11.25, so it
			// moves to x 10.5, inside the window.
			if (!(this.zones[i].position.x - this.cameraMover.position.x >= (-11.25f)))
			{
				// There is one shift per direction per frame. A zone at offset -40 reaches -17.5
				// this frame and needs another frame to get back inside.
				this.zones[i].position = new UnityEngine.Vector3(this.zones[i].position.x + 22.5f, this.zones[i].position.y, this.zones[i].position.z);
				changed = true;
			}
			if (!(this.zones[i].position.x - this.cameraMover.position.x <= 11.25f))
			{
				this.zones[i].position = new UnityEngine.Vector3(this.zones[i].position.x - 22.5f, this.zones[i].position.y, this.zones[i].position.z);
				changed = true;
			}
			// The z axis is tested separately from x, so a zone past a corner is wrapped on both
			// axes in the same frame.
			if (!(this.zones[i].position.z - this.cameraMover.position.z >= (-11.25f)))
			{
				this.zones[i].position = new UnityEngine.Vector3(this.zones[i].position.x, this.zones[i].position.y, this.zones[i].position.z + 22.5f);
				changed = true;
			}
			if (!(this.zones[i].position.z - this.cameraMover.position.z <= 11.25f))
			{
				this.zones[i].position = new UnityEngine.Vector3(this.zones[i].position.x, this.zones[i].position.y, this.zones[i].position.z - 22.5f);
				changed = true;
			}
		}
		// Other objects are checked only on frames where a zone wrapped. An object outside the
		// window stays there until the next zone wrap.
		if (changed)
		{
			// These tag lookups run on every wrapping frame and return only active objects.
			UnityEngine.GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
			foreach (UnityEngine.GameObject go in enemies)
			{
				if (go.activeInHierarchy)
				{
					if (!(go.transform.position.x - this.cameraMover.position.x >= (-11.25f)))
					{
						go.transform.position = new UnityEngine.Vector3(go.transform.position.x + 22.5f, go.transform.position.y, go.transform.position.z);
					}
					if (!(go.transform.position.x - this.cameraMover.position.x <= 11.25f))
					{
						go.transform.position = new UnityEngine.Vector3(go.transform.position.x - 22.5f, go.transform.position.y, go.transform.position.z);
					}
					if (!(go.transform.position.z - this.cameraMover.position.z >= (-11.25f)))
					{
						go.transform.position = new UnityEngine.Vector3(go.transform.position.x, go.transform.position.y, go.transform.position.z + 22.5f);
					}
					if (!(go.transform.position.z - this.cameraMover.position.z <= 11.25f))
					{
						go.transform.position = new UnityEngine.Vector3(go.transform.position.x, go.transform.position.y, go.transform.position.z - 22.5f);
					}
				}
			}
			// Powerups and time objects get the same four checks as enemies, without the
			// activeInHierarchy test.
			UnityEngine.GameObject[] powers = GameObject.FindGameObjectsWithTag("powerup");
			foreach (UnityEngine.GameObject go in powers)
			{
				if (!(go.transform.position.x - this.cameraMover.position.x >= (-11.25f)))
				{
					go.transform.position = new UnityEngine.Vector3(go.transform.position.x + 22.5f, go.transform.position.y, go.transform.position.z);
				}
				if (!(go.transform.position.x - this.cameraMover.position.x <= 11.25f))
				{
					go.transform.position = new UnityEngine.Vector3(go.transform.position.x - 22.5f, go.transform.position.y, go.transform.position.z);
				}
				if (!(go.transform.position.z - this.cameraMover.position.z >= (-11.25f)))
				{
					go.transform.position = new UnityEngine.Vector3(go.transform.position.x, go.transform.position.y, go.transform.position.z + 22.5f);
				}
				if (!(go.transform.position.z - this.cameraMover.position.z <= 11.25f))
				{
					go.transform.position = new UnityEngine.Vector3(go.transform.position.x, go.transform.position.y, go.transform.position.z - 22.5f);
				}
			}
			UnityEngine.GameObject[] times = GameObject.FindGameObjectsWithTag("time");
			foreach (UnityEngine.GameObject go in times)
			{
				if (!(go.transform.position.x - this.cameraMover.position.x >= (-11.25f)))
				{
					go.transform.position = new UnityEngine.Vector3(go.transform.position.x + 22.5f, go.transform.position.y, go.transform.position.z);
				}
				if (!(go.transform.position.x - this.cameraMover.position.x <= 11.25f))
				{
					go.transform.position = new UnityEngine.Vector3(go.transform.position.x - 22.5f, go.transform.position.y, go.transform.position.z);
				}
				if (!(go.transform.position.z - this.cameraMover.position.z >= (-11.25f)))
				{
					go.transform.position = new UnityEngine.Vector3(go.transform.position.x, go.transform.position.y, go.transform.position.z + 22.5f);
				}
				if (!(go.transform.position.z - this.cameraMover.position.z <= 11.25f))
				{
					go.transform.position = new UnityEngine.Vector3(go.transform.position.x, go.transform.position.y, go.transform.position.z - 22.5f);
				}
			}
		}
	}
}
