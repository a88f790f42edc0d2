/*
 * Drives one disc's break-up: destroyDisc hides its collision and spawn objects and shows its
 * moving pieces for a given time, and enableSpawners later switches spawning back on.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 0109

[System.Serializable]
public class discScript : MonoBehaviour
{
	public Transform m_collisionObjects;
	public Transform m_moveObjects;
	public Transform m_spawnObjects;
	
	public IEnumerator destroyDisc(float _dropTime)
	{
		m_collisionObjects.gameObject.SetActive(false);
		m_moveObjects.gameObject.SetActive(true);
		m_spawnObjects.gameObject.SetActive(false);
				
		yield return new WaitForSeconds(_dropTime);
		m_moveObjects.gameObject.SetActive(false);	
	}
	
	public void enableSpawners()
	{
		m_spawnObjects.gameObject.SetActive(true);
	}
}
