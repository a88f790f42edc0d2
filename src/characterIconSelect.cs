/*
 * Shows one character icon's state through the tint of material 0: its base colour when available,
 * grey when highlighted and near-black when taken. The mouse handlers, also called by the joystick
 * picker, do nothing unless the icon is available. They report to the choice behaviour and
 * weaponSelectSetup passed to setItemInfo, which must run before them.
 */
using UnityEngine;

public class characterIconSelect : MonoBehaviour {
	public int iconIndex;
	private bool avaliable;
	
	private weaponSelectSetup weaponScript;
	private characterChoiceBehaviour characterChoiceScript;
	
	private Color baseColor;
	
	public characterIconSelect() {
	}
	
	public virtual void Awake() {
		// Records the material's own tint until setItemInfo replaces it with the avatar's colour.
		baseColor = renderer.materials[0].GetColor("_TintColor");		
	}
	
	public virtual void OnMouseEnter() {
		if (avaliable) {
			setSelect();
			characterChoiceScript.setSelectionID(iconIndex);
		}
	}
	
	public virtual void setSelect() {
		if (avaliable) {
			changeColour(new Color(0.6f, 0.6f, 0.6f, 1f));
		}
	}
	
	public virtual void OnMouseExit() {
		if (avaliable) {
			characterChoiceScript.setSelectionID(-1);
		}
	}
	
	public virtual void setDeselect() {
		if (avaliable) {
			changeColour(baseColor);
		}
	}
	
	public virtual void OnMouseDown() {
		if (avaliable) {
			weaponScript.avatarConfirm(iconIndex);
		}
	}
	
	public virtual void changeColour(Color colourSet) {
		renderer.materials[0].SetColor("_TintColor", colourSet);
	}
	
	public virtual void setItemInfo(Texture2D icon, weaponSelectSetup baseScript, characterChoiceBehaviour choiceScript, Color backgroundColor) {
		// Material 1 holds the avatar picture, and material 0 holds the tint that shows the icon's
		// state.
		renderer.materials[1].mainTexture = icon;
		weaponScript = baseScript;
		characterChoiceScript = choiceScript;
		baseColor = backgroundColor;
		
	}
	
	public virtual bool getAvaliable() {
		return avaliable;
	}
	
	public virtual void setAvaliable(bool value) {
		avaliable = value;
		if (avaliable) {
			changeColour(baseColor);
		} else {
			changeColour(new Color(0.1f, 0.1f, 0.1f, 1f));
		}
	}
	
	public virtual void Main() {
	}
}
