using UnityEngine;

[System.Serializable]
public class travelScript : MonoBehaviour
{
	public GameObject[] m_firstSpawns;
	public GameObject[] m_secondSpawns;
	public GameObject[] m_thirdSpawns;

	public GameObject[] m_firstInstantSpawns;
	public GameObject[] m_secondInstantSpawns;
	public GameObject[] m_thirdInstantSpawns;

	private Transform m_cameraMover;
	private string m_stage;

	public float m_deactivateDistance = 0;

	/// <summary>
	/// Only the first stage's spawners stay active at start. The second and third sets stay off
	/// until advanceState turns them on.
	/// </summary>
	void Start()
	{
		m_cameraMover = GameObject.Find("Main Camera Mover").transform;
		m_stage = "Stage 1";

		foreach(GameObject t in m_secondSpawns)
		{
			t.SetActive(false);
		}

		foreach(GameObject t1 in m_thirdSpawns)
		{
			t1.SetActive(false);
		}
	}

	/// <summary>
	/// Each frame, only the current stage's instant spawns are checked. Any that are at least
	/// m_deactivateDistance from the camera mover are turned off. With the default of 0, every
	/// active one is turned off on the first frame, because a magnitude is never below 0.
	/// </summary>
	void Update()
	{
		bool refreshSpawnEmitters = false;
		//this function should prevent the playspace from being populated by the spawners unseen. it will disable the spawners attached
		//it will not stop this from being necessary, as a fail safe, spawner nodes are also enabled and diabled, waiting for the objects to
		//be quixkly instantiated before the mesh if properly set up, will streach it out. though this may be less efective if spawned instant pre prefabed objects are used.
		switch(m_stage)
		{
			//these objects when activated will wait for the player to move a certain distance away, after which they will be invisible, so disable.
			case "Stage 1":
				foreach(GameObject spawn in m_firstInstantSpawns)
				{
					if(spawn.activeInHierarchy)				//it will now not attempt to disable gameobjects that have already been disabled.
					{
						if((spawn.transform.position - m_cameraMover.position).magnitude >= m_deactivateDistance)
						{
							spawn.SetActive(false);
							refreshSpawnEmitters = true;
						}
						//if the magnitude is less, do nothing
					}
				}
				break;

			case "Stage 2":
				foreach(GameObject spawn1 in m_secondInstantSpawns)
				{
					if(spawn1.activeInHierarchy)				//it will now not attempt to disable gameobjects that have already been disabled.
					{
						if((spawn1.transform.position - m_cameraMover.position).magnitude >= m_deactivateDistance)
						{
							spawn1.SetActive(false);
							refreshSpawnEmitters = true;
						}
						//if the magnitude is less, do nothing
					}
				}
				break;

			case "Stage 3":
				foreach(GameObject spawn2 in m_thirdInstantSpawns)
				{
					if(spawn2.activeInHierarchy)				//it will now not attempt to disable gameobjects that have already been disabled.
					{
						if((spawn2.transform.position - m_cameraMover.position).magnitude >= m_deactivateDistance)
						{
							spawn2.SetActive(false);
							refreshSpawnEmitters = true;
						}
						//if the magnitude is less, do nothing
					}
				}
				break;
		}

		//save processing by only refreshing spawnnodes when something changes.
		if(refreshSpawnEmitters)
		{
			EnemySpawnManager SpawnManager = GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>();
			SpawnManager.refreshSpawnEmitterList();
		}
	}

	/// <summary>
	/// A value of 1 moves from stage 1 to stage 2, and 2 moves from stage 2 to stage 3. Any other
	/// value does nothing.
	/// </summary>
	public virtual void advanceState(int _state)
	{
		switch(_state)
		{
			case 1:
				for(int i = 0; i < m_firstSpawns.Length; i++)
				{
					m_firstSpawns[i].SetActive(false);
				}

				for(int j = 0; j < m_secondSpawns.Length; j++)
				{
					m_secondSpawns[j].SetActive(true);
				}

				// This string must match a case label in Update exactly, or no instant spawns are
				// checked.
				m_stage = "Stage 2";

				EnemySpawnManager SpawnManager = GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>();
				SpawnManager.refreshSpawnEmitterList();

				break;

			case 2:
				for(int k = 0; k < m_secondSpawns.Length; k++)
				{
					m_secondSpawns[k].SetActive(false);
				}

				for(int h = 0; h < m_thirdSpawns.Length; h++)
				{
					m_thirdSpawns[h].SetActive(true);
				}

				m_stage = "Stage 3";

				EnemySpawnManager SpawnManager1 = GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>();
				SpawnManager1.refreshSpawnEmitterList();

				break;
		}
	}
}
