/*
 * Swaps between two object groups: Awake hides the second group, and each advanceState(1) toggles
 * which group is active, so the first call flips them and the second call restores the starting
 * state.
 */
using UnityEngine;

[System.Serializable]
public class spawnGroupToggleScript : MonoBehaviour
{
	public GameObject[] m_startActive;

	public GameObject[] m_startDeactivate;

	private bool toggle = false;

	void Awake()
	{
		for(int i = 0; i < m_startDeactivate.Length; i++)
		{
			m_startDeactivate[i].SetActive(false);
		}
	}

	public virtual void advanceState(int _id)
	{
		if(_id == 1)
		{
			toggle = !toggle;

			for(int i = 0; i < m_startActive.Length; i++)
			{
				m_startActive[i].SetActive(!toggle);
			}

			for(int j = 0; j < m_startDeactivate.Length; j++)
			{
				m_startDeactivate[j].SetActive(toggle);
			}
		}
	}
}
