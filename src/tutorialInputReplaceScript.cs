using UnityEngine;

[System.Serializable]
public class tutorialInputReplaceScript : MonoBehaviour
{
	public void Start () {
		//find out what our inputType is, and chop up our text to suit our needs
		inputType playerOneInput = GameManager.Script().getPlayerInput(0);
		string tmpText = null;
		bool isTextMesh = true;

		// A TextMesh is used if present. Otherwise a UILabel must exist.
		if (this.GetComponent<TextMesh>()) {
			tmpText = this.GetComponent<TextMesh>().text;
		} else {
			tmpText = this.GetComponent<UILabel>().text;
			isTextMesh = false;
		}
		
		// Any input type other than keyboard gets the controller wording.
		if (playerOneInput == inputType.keyboard) {
		//this input is pretty easy
			tmpText = tmpText.Replace("[shoot]", "Left Mouse Button");
			tmpText = tmpText.Replace("[swap]", "Spacebar");
			tmpText = tmpText.Replace("[move]", "WASD Keys");
			tmpText = tmpText.Replace("[aim]", "Mouse");
		} else {
		//this input is a bit of a blur
			tmpText = tmpText.Replace("[shoot]", "Right Trigger");
			tmpText = tmpText.Replace("[swap]", "Left Trigger");
			tmpText = tmpText.Replace("[move]", "Left Stick");
			tmpText = tmpText.Replace("[aim]", "Right Stick");
		}
		
		// The result goes back to the same component it was read from.
		if (isTextMesh)
			this.GetComponent<TextMesh>().text = tmpText;
		else
			this.GetComponent<UILabel>().text = tmpText;
	}
}
