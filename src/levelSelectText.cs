/*
 * Lets a joystick move a highlight across the level-select blocks. Start gathers every select3D
 * object, orders them and highlights the last one. Update turns shoulder buttons and stick flicks
 * into index steps and sends OnMouseEnter or OnMouseDown to the target block. selectedID changes
 * only through textUpdate and textClear, and input is read only while the manager's GUI state is
 * NONE.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class levelSelectText : MonoBehaviour {
	public Transform levelSelectTextPrefab;
	private GameObject levelSelectManager;
	public Transform textLocation;
	public Transform textStage;
	
	private GameObject[] levelSelectBlocks;
	private bool selected = false;
	private GameObject selectedBlock;
	private int selectedID = -1;
	
	private bool joystickHorizontal = false;
	private bool joystickVertical = false;
	
	public IEnumerator Start() {
		Object[] blocks = FindObjectsOfType(typeof(select3D));
		levelSelectBlocks = new GameObject[blocks.Length];
		for(int i = 0; i < blocks.Length; i++)
			levelSelectBlocks[i] = ((select3D)blocks[i]).gameObject;
		sortBlocks();
		yield return null;
		// Sent one frame after sorting; the last block has the smallest position key.
		levelSelectBlocks[levelSelectBlocks.Length-1].BroadcastMessage("OnMouseEnter");
	}
	
	/// <summary>
	/// Stable insertion sort in descending order of x + 0.4·y: keys 1, 3, 2 end as 3, 2, 1, and
	/// equal keys keep their order.
	/// </summary>
	public void sortBlocks() {
		GameObject key = null;
		int pointer;
		
		for(int i = 1; i < levelSelectBlocks.Length; i++) {
			key = levelSelectBlocks[i];
			pointer = i - 1;
			bool inPlace = false;
			while(!inPlace) {
				if (!((levelSelectBlocks[pointer].transform.position.x + levelSelectBlocks[pointer].transform.position.y * 0.4f) >= (key.transform.position.x + key.transform.position.y * 0.4f))) {
					levelSelectBlocks[pointer + 1] = levelSelectBlocks[pointer];
					pointer = pointer - 1;
					if (pointer<0) inPlace = true;
				} else inPlace = true;
			}
			levelSelectBlocks[pointer+1] = key;
		}
	}
	
	public void Update() {
		// Keeps searching each frame until the manager object exists.
		if(levelSelectManager == null) {
			levelSelectManager = GameObject.FindWithTag("levelselectmanager");
			return;
		}
		
		if(levelSelectManager.GetComponent<LevelSelectManager>().getGuiState() == LevelSelectManager.guiStateEnum.NONE) {
			int direction = 0;
			if(Input.GetKeyDown(KeyCode.JoystickButton4)) direction = -1;
			else if(Input.GetKeyDown(KeyCode.JoystickButton5)) direction = 1;
			
			// The flags make each push past 0.5 count once, until the stick returns to the centre.
			if( Input.GetAxisRaw("Horizontal Joy") > 0.5f ) {
				if(!joystickHorizontal) {
					direction = 1;
					joystickHorizontal = true;
				}
			}
			else if( Input.GetAxisRaw("Horizontal Joy") < -0.5f ) {
				if(!joystickHorizontal) {
					direction = -1;
					joystickHorizontal = true;
				}
			}
			else joystickHorizontal = false;
			
			if( Input.GetAxisRaw("Vertical Joy") > 0.5f ) {
				if(!joystickVertical) {
					// Vertical moves step five blocks, except that up from index 1 goes to 0, and
					// down from no selection or index 0 steps one.
					if(selectedID == 1) direction = -1;
					else direction = -5;
					joystickVertical = true;
				}
			}
			else if( Input.GetAxisRaw("Vertical Joy") < -0.5f ) {
				if(!joystickVertical) {
					if(selectedID == -1 || selectedID == 0) direction = 1;
					else direction = 5;
					joystickVertical = true;
				}
			}
			else joystickVertical = false;
			
			if(direction != 0) {
				int newBlockID = selectedID + direction;
				// Out-of-range targets wrap to the other end rather than keeping the column: with
				// 12 blocks, 9 + 5 goes to 0.
				if(newBlockID >= levelSelectBlocks.Length) {
					newBlockID = 0;
				}
				else if(newBlockID < 0) {
					newBlockID = levelSelectBlocks.Length-1;
				}
				
				levelSelectBlocks[newBlockID].BroadcastMessage("OnMouseEnter");
			}
			
			if(Input.GetKeyDown(KeyCode.JoystickButton0)) {
				if(selectedID != -1) {
					levelSelectBlocks[selectedID].BroadcastMessage("OnMouseDown");
				}
			}
		}
	}
	
	public void textUpdate(GameObject updateBlock) {
		selected = true;
		selectedBlock = updateBlock;
		// Records the chosen block's index and tells every other block to unselect.
		for (int i = 0; i < levelSelectBlocks.Length; i++) {
			if(levelSelectBlocks[i] == selectedBlock) {
				selectedID = i;
			}
			else {
				levelSelectBlocks[i].BroadcastMessage("unselect");
			}
		}
	}
	
	/// <summary>
	/// With -1, a +1 step picks block 0 and a -1 step wraps to the last.
	/// </summary>
	public void textClear() {
		selected = false;
		selectedID = -1;
	}
}
