public class characterIconSelect : UnityEngine.MonoBehaviour {
	public int iconIndex;
	private bool avaliable;
	
	private weaponSelectSetup weaponScript;
	private characterChoiceBehaviour characterChoiceScript;
	
	private UnityEngine.Color baseColor;
	
	public characterIconSelect() {
	}
	
	public virtual void Awake() {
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
			changeColour(new UnityEngine.Color(0.6f, 0.6f, 0.6f, 1f));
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
	
	public virtual void changeColour(UnityEngine.Color colourSet) {
		renderer.materials[0].SetColor("_TintColor", colourSet);
	}
	
	public virtual void setItemInfo(UnityEngine.Texture2D icon, weaponSelectSetup baseScript, characterChoiceBehaviour choiceScript, UnityEngine.Color backgroundColor) {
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
			changeColour(new UnityEngine.Color(0.1f, 0.1f, 0.1f, 1f));
		}
	}
	
	public virtual void Main() {
	}
}
