/*
 * Relays mouse click, hover and exit events on this object to the object in m_menu, sending
 * m_value with each click.
 */
using UnityEngine;

[System.Serializable]
public class menuArrowScript : MonoBehaviour 
{
	public Transform m_menu;
	public int m_value;
	
	public menuArrowScript()
	{
		m_value = 1;
	}
	
	public void OnMouseDown () 
	{
		m_menu.SendMessage("ArrowPush", m_value);
	}
	
	public void OnMouseEnter()
	{
		// DontRequireReceiver lets a menu without a hover handler ignore this message without
		// raising an error.
		m_menu.SendMessage("OnMouseEnter", null, SendMessageOptions.DontRequireReceiver);
	}
	
	public void OnMouseExit()
	{
		m_menu.SendMessage("OnMouseExit", null, SendMessageOptions.DontRequireReceiver);
	}

	public void Main()
	{
	}
}
