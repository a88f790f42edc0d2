/*
 * Makes a weapon icon react to the mouse. Awake records the material's starting tint, hovering
 * greys it, and leaving restores it. A click sends iconIndex, weaponType and weaponID to
 * weaponScript's swap method. setItemInfo sets the texture and weaponID.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class weaponIconSelect : MonoBehaviour
{
	public int iconIndex;
	public int weaponType;
	public int weaponID;
	public weaponSelectSetup weaponScript;
	private Color baseColor;
	public weaponIconSelect()
	{
	}

	public virtual void Awake()
	{
		// This has to run before any hover so that OnMouseExit can restore the original tint.
		baseColor = renderer.material.GetColor("_TintColor");
	}

	public virtual void OnMouseEnter()
	{
		changeColour(new Color(0.6f, 0.6f, 0.6f, 1f));
	}

	public virtual void OnMouseExit()
	{
		changeColour(baseColor);
	}

	public virtual void OnMouseDown()
	{
		// Calls swap by name at run time, so weaponScript must have a swap method that accepts
		// these three ints.
		UnityRuntimeServices.Invoke(weaponScript, "swap", new object[3] { iconIndex, weaponType, weaponID }, typeof(MonoBehaviour));
	}

	public virtual void changeColour(Color colourSet)
	{
		renderer.material.SetColor("_TintColor", colourSet);
	}

	public virtual void setItemInfo(Texture2D icon, int wepID)
	{
		renderer.material.mainTexture = icon;
		weaponID = wepID;
	}
}
