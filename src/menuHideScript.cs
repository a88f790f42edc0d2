/*
 * Deactivates its object at Start unless m_hideCritera is xinput or linux; those two criteria
 * leave it active.
 */
using System;
using UnityEngine;

[Serializable]
public class menuHideScript : MonoBehaviour {
	public menuHideCritera m_hideCritera = menuHideCritera.xinput;
	
	public void Start () {
		bool _showOnMac = true;
		switch (m_hideCritera) {
		case menuHideCritera.xinput:
			_showOnMac = false;
			break;
		case menuHideCritera.linux:
			_showOnMac = false;
			break;
		}
		if (_showOnMac) {
			gameObject.SetActive (false);
		}
	}
}
