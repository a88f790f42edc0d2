/*
 * Start picks one of two object sets from player 0's input, shows it and hides the other. For
 * non-keyboard input it also moves every offset target by m_offset.
 */
using System;
using UnityEngine;

[Serializable]
public class tutorialSwitchScript : MonoBehaviour
{
	public GameObject[] m_keyboard;
	public GameObject[] m_joypad;
	public Transform[] m_offsetTarget;
	public Vector3 m_offset;
	public tutorialSwitchScript()
	{
		m_offset = Vector3.zero;
	}

	public virtual void Start()
	{
		// Every input type other than keyboard is treated as a joypad.
		bool useKeyboard = GameManager.Script().getPlayerInput(0) == inputType.keyboard;
		foreach (GameObject keyboardObject in m_keyboard)
		{
			keyboardObject.SetActive(useKeyboard);
		}
		foreach (GameObject joypadObject in m_joypad)
		{
			joypadObject.SetActive(!useKeyboard);
		}
		if (!useKeyboard && m_offsetTarget.Length > 0)
		{
			foreach (Transform target in m_offsetTarget)
			{
				target.position += m_offset;
			}
		}
	}
}
