/*
 * Runs a joystick-driven character picker for one player over a row of icons, each with a
 * characterIconSelect component. populateCharacters fills the icons from the GameManager's
 * weaponList. updateAvaliable then marks an icon unavailable when a stored player avatar index
 * matches it. The vertical axis steps the selection, skipping unavailable icons. Highlighting and
 * confirming go through the icon's OnMouseEnter and OnMouseDown, the same entry points the mouse
 * uses. The icons start flattened on z and inactive; open scales them in one after another, and
 * collapse tweens them shut.
 */
using System.Collections;
using UnityEngine;

public class characterChoiceBehaviour : MonoBehaviour {
	public Transform[] iconsCharacters;
	/// <summary>
	/// A value of -1 means nothing is selected. Every method checks for it before indexing
	/// iconsCharacters.
	/// </summary>
	private int selectionID;
	private int playerID;
	/// <summary>
	/// Records the last step direction: -1 for up, 1 for down and 0 once the stick is released.
	/// This gives one step per push rather than one per frame.
	/// </summary>
	public int lastMenuSwitch;
	
	public characterChoiceBehaviour() {
		selectionID = -1;
	}
	
	public virtual void Start() {
		StartCoroutine(hide());
	}
	
	public virtual void setPlayerID(int value) {
		playerID = value;
	}
	
	/// <summary>
	/// Starting from -1, direction -1 begins past the end and direction 1 begins before index 0, so
	/// either direction first checks an end icon. Example: with 4 icons, lastID 2 and direction 1,
	/// if icon 3 is unavailable the method returns 2. Any other direction also returns lastID.
	/// </summary>
	public virtual int selectNextFree(int lastID, int direction) {
		int newID = lastID;
		
		if (newID == -1) {
			if (direction == -1) {
				newID = iconsCharacters.Length;
			} else if (direction == 1) {
				newID = -1;
			}
		}
		if (direction == -1) {
			while (newID > 0) {
				newID--;
				if (Boo.Lang.Runtime.RuntimeServices.ToBool(UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[newID].GetComponent("characterIconSelect"), "getAvaliable", new object[] {}, typeof(MonoBehaviour)))) {
					return newID;
				}
			}
		} else if (direction == 1) {
			while (newID < iconsCharacters.Length - 1) {
				newID++;
				if (Boo.Lang.Runtime.RuntimeServices.ToBool(UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[newID].GetComponent("characterIconSelect"), "getAvaliable", new object[] {}, typeof(MonoBehaviour)))) {
					return newID;
				}
			}
		}
		return lastID;
	}
	
	public virtual void Update() {
		float checkInput;
		string joyId;
		checkInput = 0;
		joyId = string.Empty;
		// Player 0 reads the axis without a suffix. Player n reads it with the suffix n+1, so
		// player 1 reads "Vertical Joy2".
		if (playerID != 0) {
			joyId = "" + (playerID + 1);
		}
		checkInput += Input.GetAxisRaw("Vertical Joy" + joyId);
		if (Mathf.Abs(checkInput) > 0.4f) {
			// A positive axis value moves to a lower index.
			if (checkInput > 0.4f && lastMenuSwitch != -1) {
				selectionID = selectNextFree(selectionID, -1);
				if (selectionID != -1)
					UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[selectionID].GetComponent("characterIconSelect"), "OnMouseEnter", new object[] {}, typeof(MonoBehaviour));
				lastMenuSwitch = -1;
			}
			if (checkInput < -0.4f && lastMenuSwitch != 1) {
				selectionID = selectNextFree(selectionID, 1);
				if (selectionID != -1)
					UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[selectionID].GetComponent("characterIconSelect"), "OnMouseEnter", new object[] {}, typeof(MonoBehaviour));
				lastMenuSwitch = 1;
			}
		} else {
			lastMenuSwitch = 0;
		}
		// Confirming does nothing while no icon is selected.
		if (selectionID != -1) {
			if (playerID == 0) {
				if (Input.GetKeyDown("joystick button 0")) {
					UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[selectionID].GetComponent("characterIconSelect"), "OnMouseDown", new object[] {}, typeof(MonoBehaviour));
				}
			} else {
				if (Input.GetKeyDown("joystick " + joyId + " button 0")) {
					UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[selectionID].GetComponent("characterIconSelect"), "OnMouseDown", new object[] {}, typeof(MonoBehaviour));
				}
			}
		}
	}
	
	/// <summary>
	/// Waits one physics step, flattens the icons over 0.25 s, and then deactivates them.
	/// </summary>
	public virtual IEnumerator collapse() {
		yield return new WaitForFixedUpdate();
		for (int i = 0; i < iconsCharacters.Length; i++) {
			GameObject icon = iconsCharacters[i].gameObject;
			iTween.ScaleTo(icon, iTween.Hash("z", 0.0001f, "time", 0.25f, "transition", "easeOutExpo"));
		}
		yield return new WaitForSeconds(0.25f);
		for (int i = 0; i < iconsCharacters.Length; i++) {
			iconsCharacters[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Flattens the icons at once instead of tweening them, so open can scale them up from zero.
	/// </summary>
	public virtual IEnumerator hide() {
		for (int i = 0; i < iconsCharacters.Length; i++) {
			Vector3 scale = iconsCharacters[i].transform.localScale;
			scale.z = 0.0001f;
			iconsCharacters[i].transform.localScale = scale;
		}
		yield return new WaitForFixedUpdate();
		for (int i = 0; i < iconsCharacters.Length; i++) {
			iconsCharacters[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Each icon's delay goes up by 0.1 s, so the icons open in turn. previousID must box an int;
	/// -1 restores no selection.
	/// </summary>
	public virtual void open(float delayTime, object previousID) {
		for (int i = 0; i < iconsCharacters.Length; i++) {
			iconsCharacters[i].gameObject.SetActive(true);
			iTween.ScaleTo(iconsCharacters[i].gameObject, iTween.Hash("z", 1f, "time", 0.5f, "delay", (delayTime + i * 0.1f)));
		}
		selectionID = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(previousID);
		if (selectionID != -1) {
			UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[selectionID].GetComponent("characterIconSelect"), "OnMouseEnter", new object[] {}, typeof(MonoBehaviour));
		}
	}
	
	/// <summary>
	/// Turns a 0-based index into a prefs prefix: 0 becomes "p1".
	/// </summary>
	public virtual string idString(int value) {
		return "p" + (value + 1);
	}
	
	public virtual void updateAvaliable() {
		int i;
		i = 0;
		bool avaliable = true;
		for (int avatarID = 0; avatarID < iconsCharacters.Length; avatarID++) {
			avaliable = true;
			// The bound is inclusive, so the keys p1Avatar through p(playerCount+1)Avatar are
			// compared with each icon index.
			for (i = 0; i <= PlayerPrefs.GetInt("playerCount"); i++) {
				if (avatarID == PlayerPrefs.GetInt(idString(i) + "Avatar")) {
					avaliable = false;
				}
			}
			UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[avatarID].GetComponent("characterIconSelect"), "setAvaliable", new object[] {  avaliable }, typeof(MonoBehaviour));
			// If the current selection has become unavailable it is cleared; otherwise it is
			// highlighted again.
			if (avatarID == selectionID) {
				if (avaliable) {
					UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[avatarID].GetComponent("characterIconSelect"), "setSelect", new object[] {}, typeof(MonoBehaviour));
				} else {
					selectionID = -1;
				}
			}
		}
	}
	
	/// <summary>
	/// Stops any running tweens before the icons are refilled. updateAvaliable must run after
	/// setItemInfo so that the availability colours override the base colours.
	/// </summary>
	public virtual void populateCharacters(weaponSelectSetup baseScript) {
		int avatarID;
		avatarID = 0;
		weaponList weaponScript = (weaponList) (GameObject.Find("GameManager(Clone)").GetComponent(typeof(weaponList)));
		for (avatarID = 0; avatarID < iconsCharacters.Length; avatarID++) {
			iconsCharacters[avatarID].gameObject.SetActive(true);
			iTween.Stop(iconsCharacters[avatarID].gameObject);
			UnityScript.Lang.UnityRuntimeServices.Invoke(iconsCharacters[avatarID].GetComponent("characterIconSelect"), "setItemInfo", new object[] {  weaponScript.getAvatarTexture(avatarID), baseScript, this, weaponScript.getAvatarColor(avatarID) }, typeof(MonoBehaviour));
		}
		updateAvaliable();
	}
	
	/// <summary>
	/// Only removes the highlight from the other icons. Highlighting the new icon is left to the
	/// caller.
	/// </summary>
	public virtual void setSelectionID(int newID) {
		selectionID = newID;
		for (int i = 0; i < iconsCharacters.Length; i++) {
			if (i != selectionID) {
				((characterIconSelect) (iconsCharacters[i].GetComponent(typeof(characterIconSelect)))).setDeselect();
			}
		}
	}
	
	public virtual void Main() {
	}
}
