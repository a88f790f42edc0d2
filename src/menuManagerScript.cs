/*
 * Picks which of m_menus is active when the menu scene starts, using the menu and item indices
 * stored on GameManager, and stores those indices for a later return. Start also sets the custom
 * cursor and calls InputManager.SetAllPads.
 */
using System;
using UnityEngine;

[Serializable]
public class menuManagerScript : MonoBehaviour {
	public Transform[] m_menus;
	public Texture2D m_cursor;
	
	public void Start () {
		GameObject _gameManager = GameObject.FindWithTag ("gamemanager");
		if (_gameManager) {
			int _targetMenu = ((GameManager)_gameManager.GetComponent (typeof(GameManager))).getMenuOnReturn ();
			int _targetItem = ((GameManager)_gameManager.GetComponent (typeof(GameManager))).getMenuItemOnReturn ();
			// Only the stored menu is activated and told which item to highlight; a stored index
			// outside the array leaves every menu inactive.
			for (int i = 0; i < m_menus.Length; i++) {
				if (_targetMenu == i) {
					m_menus[i].gameObject.SetActive (true);
					m_menus[i].SendMessage ("setMenuItem", _targetItem);
				} else {
					m_menus[i].gameObject.SetActive (false);
				}
			}
		}
		
		//Web player screen
		if (Application.isWebPlayer) {
			// In a web player build, a different source name, or a page address that differs when
			// compared case-insensitively, loads the error scene.
			if (Application.srcValue != "cactus.unity3d") {
				Application.LoadLevel("error");
			}
			if (String.Compare(Application.absoluteURL,"http://www.games.example/web/cactus/cactus.unity3d",true) != 0 ) {
				Application.LoadLevel("error");
			}
		}
		
		Cursor.SetCursor (m_cursor, Vector2.zero, CursorMode.Auto);
		InputManager.SetAllPads ();
	}
	
	/// <summary>
	/// Stores the menu's position in m_menus together with the item; a menu not in the array stores
	/// 0, 0, and nothing is stored without a GameManager.
	/// </summary>
	public void setMenuOnReturn (Transform _menu, int _item) {
		GameObject _gameManager = GameObject.FindWithTag ("gamemanager");
		bool _valid = false;
		if (_gameManager) {
			int i = 0;
			for (; i < m_menus.Length; i++) {
				if (_menu == m_menus[i]) {
					_valid = true;
					break;
				}
			}
			if (_valid) {
				((GameManager)_gameManager.GetComponent (typeof(GameManager))).setMenuOnReturn (i, _item);
			} else {
				((GameManager)_gameManager.GetComponent (typeof(GameManager))).setMenuOnReturn (0, 0);
			}
		}
	}
}
