/*
 * Runs one corridor piece's door and spawn points through closed, open and locked states, driven
 * by Open and Lock messages. Open hides the door physics objects, plays "open" and enables the
 * spawn children. Lock acts only on an open piece and reverses those steps.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class loopPieceScript : MonoBehaviour
{
	private loopDoorType m_doorState = loopDoorType.closed;

	private Transform m_cameraMover;

	public Animation m_door;

	public GameObject[] m_doorPhysics;

	public Transform m_spawnRoot;

	public Transform m_spawnAditional;

	public virtual void Start()
	{
		this.m_cameraMover = GameObject.Find("Main Camera Mover").transform;
		// Open is sent right after Instantiate, before Start runs, so a piece opened that way
		// skips this hiding.
		if (this.m_doorState == loopDoorType.closed)
		{
			foreach (Transform child in this.m_spawnRoot)
			{
				child.gameObject.SetActive(false);
			}
			if (m_spawnAditional != null)
			{
				foreach (Transform child in m_spawnAditional)
				{
					child.gameObject.SetActive(false);
				}
			}
		}
	}
	
	public virtual void Update()
	{
		bool changed = false;
		foreach (Transform child in this.m_spawnRoot)
		{
			if (child.gameObject.activeInHierarchy)
			{
				// A spawn point whose z is below the camera's z + 1 is turned off. The emitter
				// list is rebuilt at most once per frame.
				if (child.position.z < (this.m_cameraMover.position.z + 1))
				{
					child.gameObject.SetActive(false);
					changed = true;
				}
			}
		}
		if (changed)
		{
			((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>()).refreshSpawnEmitterList();
		}
	}

	public virtual void Open()
	{
		if (this.m_doorState == loopDoorType.closed)
		{
			this.m_doorState = loopDoorType.open;
			foreach (GameObject go in m_doorPhysics)
			{
				go.SetActive(false); 
			}
			this.m_door.Play("open");
			foreach (Transform child in this.m_spawnRoot)
			{
				child.gameObject.SetActive(true);
			}
			if (m_spawnAditional != null)
			{
				foreach (Transform child in m_spawnAditional)
				{
					child.gameObject.SetActive(true);
				}
			}
		}
	}
	
	public virtual void Lock()
	{
		if (this.m_doorState == loopDoorType.open)
		{
			this.m_doorState = loopDoorType.locked;
			foreach (GameObject go in m_doorPhysics)
			{
				go.SetActive(true); 
			}
			// Only the spawn-root children are disabled; the additional set keeps its state.
			foreach (Transform child in this.m_spawnRoot)
			{
				child.gameObject.SetActive(false);
			}
			this.m_door.Play("close");
		}
	}
}
