/*
 * Advances a stack of discs one stage at a time. Each stage pauses enemy spawning, breaks the
 * current disc and raises this object by a fixed step. After the drop time it turns on the next
 * disc's spawners and refreshes the spawn emitters and paths. Start must run first so the cached
 * disc scripts exist, and the disc list must hold at least four entries for stage 3.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0109

[System.Serializable]
public class discsManager : MonoBehaviour
{
	private discScript[] m_discScripts;
	public GameObject[] m_discList;
	/// <summary>
	/// Absolute world height this object rises to; starts at 0 and grows by m_heightDifference with
	/// each stage.
	/// </summary>
	private float m_targetHeight;
	
	public float m_dropTime;
	public float m_heightDifference;
	
	public void Start()
	{
		m_discScripts = new discScript[m_discList.Length];
		for(int i = 0; i < m_discList.Length; i++)
			m_discScripts[i] = ((discScript)(m_discList[i]).GetComponent(typeof(discScript)));
	}
	
	public IEnumerator moveDiscs(int _currentDisc)
	{
		// Moves the broken disc under this object's parent, so the rise below does not carry it
		// along.
		m_discList[_currentDisc].transform.parent = this.transform.parent;
		while(this.transform.position.y < m_targetHeight)
		{
			yield return new WaitForFixedUpdate();
			// Rises at m_heightDifference/m_dropTime per second, so one full step takes about
			// m_dropTime: with a step of 10 and a drop time of 2 it climbs 5 units per second,
			// clamped to stop exactly at the target.
			this.transform.position = new Vector3(this.transform.position.x, 
				Mathf.Clamp(this.transform.position.y + Time.deltaTime * m_heightDifference/m_dropTime, 0f, m_targetHeight), 
				this.transform.position.z);
		}		
	}
		
			
	public IEnumerator advanceState(object _state)
	{
		// Only an int 1, 2 or 3 matches; stage n breaks disc n-1 and readies disc n, and any other
		// value does nothing.
		switch(_state)
		{
			case 1:
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).setSpawnEnabled(false);
				StartCoroutine(m_discScripts[0].destroyDisc(m_dropTime));
				m_targetHeight += m_heightDifference;
				StartCoroutine(moveDiscs(0));

				yield return new WaitForSeconds(m_dropTime);
				m_discScripts[1].enableSpawners();
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).setSpawnEnabled(true);
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).refreshSpawnEmitterList();				
				((pathBehaviour)(((GameObject.FindWithTag("pathmanager")).GetComponent(typeof(pathBehaviour))))).RefreshPaths();
				break;
				
			case 2:
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).setSpawnEnabled(false);
				StartCoroutine(m_discScripts[1].destroyDisc(m_dropTime));
				m_targetHeight += m_heightDifference;
				StartCoroutine(moveDiscs(1));

				yield return new WaitForSeconds(m_dropTime);
				m_discScripts[2].enableSpawners();
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).setSpawnEnabled(true);
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).refreshSpawnEmitterList();
				((pathBehaviour)(((GameObject.FindWithTag("pathmanager")).GetComponent(typeof(pathBehaviour))))).RefreshPaths();
				break;
				
			case 3:
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).setSpawnEnabled(false);
				StartCoroutine(m_discScripts[2].destroyDisc(m_dropTime));
				m_targetHeight += m_heightDifference;
				StartCoroutine(moveDiscs(2));

				yield return new WaitForSeconds(m_dropTime);
				m_discScripts[3].enableSpawners();
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).setSpawnEnabled(true);				
				((EnemySpawnManager)(((GameObject.FindWithTag("spawnmanager")).GetComponent(typeof(EnemySpawnManager))))).refreshSpawnEmitterList();
				((pathBehaviour)(((GameObject.FindWithTag("pathmanager")).GetComponent(typeof(pathBehaviour))))).RefreshPaths();
				break;				
		}
	}
}
