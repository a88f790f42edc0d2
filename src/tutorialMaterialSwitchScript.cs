/*
 * When player 0's input is anything but the keyboard, Start swaps in the joystick material and
 * moves an optional target by m_offset.
 */
using System;
using UnityEngine;

[Serializable]
public class tutorialMaterialSwitchScript : MonoBehaviour
{
	public Material m_joystickMaterial;
	public Transform m_offsetTarget;
	public Vector3 m_offset;
	public tutorialMaterialSwitchScript()
	{
		m_offset = Vector3.zero;
	}

	public virtual void Start()
	{
		inputType playerInput = GameManager.Script().getPlayerInput(0);
		if (playerInput != inputType.keyboard)
		{
			renderer.material = m_joystickMaterial;
			// An unassigned Transform tests false, so the offset step is skipped without error.
			if (m_offsetTarget)
			{
				m_offsetTarget.position += m_offset;
			}
		}
	}
}
