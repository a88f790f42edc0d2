/*
 * Plays the wing open and flap animations. After disableWings, it fades the body tint to black
 * over about one second and then destroys the object.
 */
using UnityEngine;

[System.Serializable]
public class wingBehaviour : MonoBehaviour {
	private int characterState;
	private float fade = 0;
	public Transform bodyMesh;
	private Color tintNormal;
	
	public void Start () {
		animation.Play("open");
		animation.PlayQueued("flap");
		// The starting tint is stored so the fade can blend from it.
		tintNormal = bodyMesh.renderer.material.GetColor("_TintColor");
	}
	
	public void Update () {
		if (characterState == 1) {
			fade += Time.deltaTime;
			bodyMesh.renderer.material.SetColor("_TintColor", Color.Lerp(tintNormal, Color.black, fade));
			// The fade grows by deltaTime, so destruction comes once just over one second has
			// passed.
			if (!(fade <= 1)) Destroy(this.gameObject);
		}
	}
	
	public void disableWings () {
		characterState = 1;
	}
	
	public void dialogueVisible (bool _value) {
		// The body mesh moves to layer 26 while dialogue is visible and back to layer 8 otherwise.
		if (_value) bodyMesh.gameObject.layer = 26; else bodyMesh.gameObject.layer = 8;
	}
}
