/*
 * Streams a corridor of pieces along z, five live at a time, spaced 7 units apart and drawn from
 * the current LoopPhase. When the camera is more than 3 units past the third piece and no player,
 * enemy or time object is behind it, the oldest piece is destroyed. The rest then shift down a
 * slot and a new piece is added at the far end. After each change, the second piece gets Lock and
 * the spawn and path managers are refreshed.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class loopManagerScript : MonoBehaviour
{
	// world looping stuff
	private Transform m_cameraMover;

	public LoopPhase[] m_loopPhases;

	private int m_currentPhase;

	/// <summary>
	/// Slot 0 holds the lowest-z piece. A slot holds null once the phase has no piece to give.
	/// </summary>
	private Transform[] m_currentPieces = new Transform[5];

	/// <summary>
	/// z for the next spawned piece. Starting at -11 and adding 7 each time puts the first five at
	/// -11, -4, 3, 10 and 17.
	/// </summary>
	private float m_nextPosition = (-11);

	private Transform[] m_players;

	// Use this for initialization
	public virtual void Start()
	{
		int i = default(int);
		GameObject[] go = GameObject.FindGameObjectsWithTag("player");
		m_players = new Transform[go.Length];
		for (i = 0; i < go.Length; i++)
		{
			m_players[i] = go[i].transform;
		}
		this.m_cameraMover = GameObject.Find("Main Camera Mover").transform;
		for (i = 0; i < m_currentPieces.Length; i++)
		{
			Transform piece = this.m_loopPhases[this.m_currentPhase].NextPiece();
			if (piece != null)
			{
				this.m_currentPieces[i] = (Transform)Instantiate(piece, new Vector3(0, 0, this.m_nextPosition), Quaternion.identity);
				this.m_nextPosition += 7;
				// Every piece but the last is opened at startup. The last is opened only just
				// before it leaves the end slot in Update.
				if (i < m_currentPieces.Length - 1)
				{
					this.m_currentPieces[i].SendMessage("Open");
				}
			}
		}
		this.m_currentPieces[1].SendMessage("Lock");
		((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>()).refreshSpawnEmitterList();
		((pathBehaviour)GameObject.FindWithTag("pathmanager").GetComponent<pathBehaviour>()).RefreshPaths();
	}
	
	// Update is called once per frame
	public virtual void Update()
	{
		bool changePieces = false;
		if (this.m_currentPieces[2] != null)
		{
			if (this.m_cameraMover.position.z > this.m_currentPieces[2].position.z + 3)
			{
				bool clear = false;
				foreach (Transform tr in m_players)
				{
					// A player whose z is below the third piece's z + 1 blocks the shift. Enemies,
					// and then time objects, are searched only if nothing has blocked it yet.
					if (tr.position.z < this.m_currentPieces[2].position.z + 1)
					{
						clear = true;
						break;
					}
				}
				if (clear != true)
				{
					foreach (GameObject go in GameObject.FindGameObjectsWithTag("enemy"))
					{
						if (go.transform.position.z < this.m_currentPieces[2].position.z + 1)
						{
							clear = true;
							break;
						}
					}
				}
				if (clear != true)
				{
					foreach (GameObject go in GameObject.FindGameObjectsWithTag("time"))
					{
						if (go.transform.position.z < this.m_currentPieces[2].position.z + 1)
						{
							clear = true;
							break;
						}
					}
				}
				if (clear != true)
				{
					changePieces = true;
				}
			}
		}
		if (changePieces)
		{
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("volt"))
			{
				// Volts and powerups behind that line are cleared before their area is recycled.
				if (go.transform.position.z < this.m_currentPieces[2].position.z + 1)
				{
					go.SendMessage("delayDestroy", false);
				}
			}
			foreach (GameObject go in GameObject.FindGameObjectsWithTag("powerup"))
			{
				if (go.transform.position.z < this.m_currentPieces[2].position.z + 1)
				{
					go.SendMessage("Remove");
				}
			}
			// After the shift, the old slot 2 becomes slot 1, which is the piece locked below.
			Destroy(this.m_currentPieces[0].gameObject);
			if (this.m_currentPieces[m_currentPieces.Length - 1] != null)
			{
				this.m_currentPieces[m_currentPieces.Length - 1].SendMessage("Open");
			}
			for (int i = 1; i < m_currentPieces.Length; i++)
			{
				this.m_currentPieces[i - 1] = this.m_currentPieces[i];
			}
			Transform piece = this.m_loopPhases[this.m_currentPhase].NextPiece();
			if (piece != null)
			{
				this.m_currentPieces[m_currentPieces.Length - 1] = (Transform)Instantiate(piece, new Vector3(0, 0, this.m_nextPosition), Quaternion.identity);
				this.m_nextPosition += 7;
			}
			else
			{
				this.m_currentPieces[m_currentPieces.Length - 1] = null;
			}
			this.m_currentPieces[1].SendMessage("Lock");
			((EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent<EnemySpawnManager>()).refreshSpawnEmitterList();
			((pathBehaviour)GameObject.FindWithTag("pathmanager").GetComponent<pathBehaviour>()).RefreshPaths();
		}
	}

	public virtual void advanceState(int _waveID)
	{
		if (_waveID != 0)
		{
			// Wave 0 keeps the phase. Each later wave moves one phase ahead, capped at the last;
			// with 3 phases the index stops at 2.
			this.m_currentPhase = Mathf.Min(this.m_currentPhase + 1, m_loopPhases.Length - 1);
		}
	}
}
