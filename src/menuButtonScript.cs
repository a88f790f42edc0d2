/*
 * Forwards a click on this object to m_menu as ButtonPush carrying m_value.
 */
using System;
using UnityEngine;

[Serializable]
public class menuButtonScript : MonoBehaviour {
	public Transform m_menu;
	public int m_value;
	
	public void OnMouseDown () {
		m_menu.SendMessage ("ButtonPush", m_value);
	}
}
