/*
 * Runs one selectable menu made of selectMenu items: it tracks the highlighted index, turns held
 * axis input into timed up/down steps and left/right changes, and starts an item's OnMouseDown
 * coroutine when advance or back is pressed. Items register in Awake, setIndex records each new
 * highlight, and menuChoice carries out the chosen action, such as switching menus, loading scenes
 * or applying settings. The input mode m_input comes from GameManager on enable, or from sampling
 * started by ClearInput and finished in Update. That mode decides whether item colliders are on
 * and whether joypad hints are shown. A currentIndex of -1 means nothing is highlighted, and
 * menuItems.Length means the separate back item.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class menuBehaviour : MonoBehaviour {
	private bool m_responding = true;
	public selectMenu[] menuItems;
	public selectMenu m_backItem;
	private float m_originalBackPosition;
	private selectMenu m_respondToBack;
	public Transform m_joypadItems;
	public bool m_acceptStart = false;
	private bool m_samplingInput = false;
	private bool m_samplingInputActive = false;
	public bool m_noScroll = false;
	public Material[] m_materialSelected;
	public Material[] m_materialUnselected;
	public Color[] m_colorSelected;
	public Color[] m_colorUnselected;
	public Transform loadingScreen;
	private int currentIndex;
	private int m_lastHorizontal;
	private int m_lastVertical;
	public float m_repeatDelay = 0.8f;
	public float m_repeatRate = 0.125f;
	private float m_repeatTimer;
	private inputType m_input;
	public AudioSource m_audioSource;
	public AudioClip m_audioSelect;
	public AudioClip m_audioAdvance;
	public AudioClip m_audioBack;
	private float m_audioTimer;
	private bool m_selectSound = true;
	private double m_lastTime;
	
	public void Awake () {
		for (int i=0; i<menuItems.Length; i++) {
			// When the back item is also in menuItems, it is kept as m_respondToBack and
			// m_backItem is cleared, so it stays an ordinary list entry that Update also fires on
			// back, escape or start.
			if (m_backItem && menuItems[i] == m_backItem) {
				m_respondToBack = m_backItem;
				m_backItem = null;
				menuItems[i].register (this, i, true);
			} else {
				menuItems[i].register (this, i, false);
			}
		}
		// A back item outside the list gets index menuItems.Length, the value currentIndex holds
		// while it is highlighted; its starting local x is saved for AssignInput to restore.
		if (m_backItem) {
			m_backItem.register (this, menuItems.Length, true);
			m_originalBackPosition = m_backItem.transform.localPosition.x;
		}
	}
	
	/// <summary>
	/// Begins input-device sampling: the mode is reset and all colliders are switched off, and
	/// Update only starts polling once m_samplingInputActive turns true after the 0.25 second wait.
	/// </summary>
	public IEnumerator ClearInput() {
		m_input = inputType.none;
		foreach (selectMenu item in menuItems) {
			item.setCollision (false);
		}
		if (m_backItem) {
			m_backItem.setCollision (false);
		}
		m_samplingInput = true;
		m_samplingInputActive = false;
		yield return new WaitForSeconds (0.25f);
		m_samplingInputActive = true;
	}
	
	/// <summary>
	/// Applies m_input to the menu: colliders, and so mouse clicks, are on only for keyboard or
	/// key_and_joypad; joypad hints show for every mode except keyboard; and the back item moves to
	/// x 0 for keyboard, otherwise back to its saved x.
	/// </summary>
	public void AssignInput () {
		foreach (selectMenu item in menuItems) {
			item.setCollision (m_input == inputType.key_and_joypad || m_input == inputType.keyboard);
		}
		if (m_backItem) {
			m_backItem.setCollision (m_input == inputType.key_and_joypad || m_input == inputType.keyboard);
		}
		if (m_joypadItems) {
			m_joypadItems.gameObject.SetActive (m_input != inputType.keyboard);
		}
		if (m_input == inputType.keyboard) {
			if (m_backItem) {
				float _x = 0;
				Vector3 _position = m_backItem.transform.localPosition;
				// Only x changes; y and z keep their current values.
				_x = _position.x = _x;
				m_backItem.transform.localPosition = _position;
			}
		} else {
			if (m_backItem) {
				float _x = m_originalBackPosition;
				Vector3 _position = m_backItem.transform.localPosition;
				_x = _position.x = _x;
				m_backItem.transform.localPosition = _position;
			}
		}
	
		// Clearing this returns Update to normal navigation, which is why Update calls this method
		// once sampling detects a device.
		m_samplingInput = false;
	
	
	}
		
	public void OnEnable () {
		// Muted so highlighting the first item on enable makes no select sound; SelectSoundEnable
		// turns it back on after one yield.
		m_selectSound = false;
		// A menu that accepts start resets player 0's stored input to none, listens to both
		// keyboard and joypad, and shows the cursor; other menus reuse player 0's stored input.
		if (m_acceptStart) {
			GameObject _gameManager = GameObject.FindWithTag ("gamemanager");
			((GameManager)_gameManager.GetComponent (typeof(GameManager))).setPlayerInput (0, inputType.none);
			m_input = inputType.key_and_joypad;
			Screen.showCursor = true;
		} else {
			m_input = ((GameManager)GameObject.FindWithTag ("gamemanager").GetComponent (typeof(GameManager))).getPlayerInput (0);
		}
		AssignInput();
	
		if (m_noScroll) {
			// With no scrolling nothing is highlighted, and Update fires items only through each
			// item's own button.
			currentIndex = -1;
		}
		StartCoroutine(SelectSoundEnable());
	}
	
	
	
	/// <summary>
	/// Works like AssignInput but places the back item at the fixed x 0.095 outside keyboard mode,
	/// leaves m_samplingInput unchanged, plays the advance sound and highlights the first item
	/// without a select sound.
	/// </summary>
	public IEnumerator SetInput (inputType _input) {
		m_input = _input;
	
		foreach (selectMenu item in menuItems) {
			item.setCollision (m_input == inputType.key_and_joypad || m_input == inputType.keyboard);
		}
		if (m_backItem) {
			m_backItem.setCollision (m_input == inputType.key_and_joypad || m_input == inputType.keyboard);
		}
		if (m_joypadItems) {
			m_joypadItems.gameObject.SetActive (m_input != inputType.keyboard);
		}
		if (m_input == inputType.keyboard) {
			if (m_backItem) {
				float _x = 0;
				Vector3 _position = m_backItem.transform.localPosition;
				_x = _position.x = _x;
				m_backItem.transform.localPosition = _position;
			}
		} else {
			if (m_backItem) {
				float _x = 0.095f;
				Vector3 _position = m_backItem.transform.localPosition;
				_x = _position.x = _x;
				m_backItem.transform.localPosition = _position;
			}
		}
		m_audioSource.PlayOneShot (m_audioAdvance);
		m_selectSound = false;
		// menuItems needs at least one entry here; the check only skips an unassigned first slot.
		if (menuItems [0]) {
			menuItems [0].OnMouseEnter ();
		}
		yield return typeof(WaitForEndOfFrame);
		m_selectSound = true;
	}
		
	/// <summary>
	/// When not responding, every collider is off and Update skips navigation; turning it back on
	/// restores colliders according to the current mode.
	/// </summary>
	public void SetResponding (bool _responding) {
		m_responding = _responding;
		if (m_responding) {
			foreach (selectMenu item in menuItems) {
				item.setCollision ((m_input == inputType.key_and_joypad || m_input == inputType.keyboard));
			}
			if (m_backItem) {
				m_backItem.setCollision ((m_input == inputType.key_and_joypad || m_input == inputType.keyboard));
			}
		} else {
			foreach (selectMenu item in menuItems) {
				item.setCollision (false);
			}
			if (m_backItem) {
				m_backItem.setCollision (false);
			}
		}
	}
	public IEnumerator SelectSoundEnable () {
		yield return typeof(WaitForEndOfFrame);
		m_selectSound = true;
	}
	
	
	public void Update () {
		double _time = Time.realtimeSinceStartup;
		// Real time is used so that navigation repeat keeps working while Time.timeScale is 0.
		float _deltaTime = (float)(_time - m_lastTime);
	
		if (m_samplingInput) {
			if (m_samplingInputActive) {
				GameManager _gameManager = GameManager.Script ();
				// The first device that produces input becomes player 0's device, and every item
				// is told that sampling has ended.
				inputType _input = InputManager.PollForInput (true);
				if (_input != inputType.none) {
					m_input = _input;
					_gameManager.setPlayerInput (0, m_input);
					_gameManager.evaluateCursor (0);
					AssignInput ();
					foreach (selectMenu item in menuItems) {
						item.getInput (false);
					}
				}
			}
		} else {
			if (m_responding) {
				if (m_noScroll) {
					for (int i = 0; i < menuItems.Length; i++) {
						// Each active item fires when its own button from getNoScrollInput is
						// pressed, whatever is highlighted.
						if (menuItems [i].gameObject.activeSelf && InputManager.ButtonDown (m_input, menuItems [i].getNoScrollInput ())) {
							StartCoroutine (menuItems [i].OnMouseDown ());
						}
					}
				} else {
					// Axis values beyond ±0.4 count as pressed, and anything smaller resets that
					// direction to neutral so the next press acts at once.
					Vector2 _analog = InputManager.RawAxis (m_input);
					int _vertical = 0;
					int _horizontal = 0;
				
					//Vertical
					//Spams the input evenly
					//Axis is pressed positively
					if (_analog.y > 0.4f) {
						//Was positive before or first time
						if (m_lastVertical != -1) {
							//Does the action once and resets the counter
							_vertical = -1;
							// A new press acts once and arms the 0.8 s delay; holding then repeats
							// every 0.125 s, for example steps at 0, 0.8 and 0.925 s over one
							// second.
							m_repeatTimer = m_repeatDelay;
						//Otherwise subtract the time
						} else {
							m_repeatTimer -= _deltaTime;
							//Timer runs out
							if (m_repeatTimer <= 0) {
								_vertical = -1;
								// Adding the rate instead of assigning it keeps the cadence even:
								// a timer overshot to -0.02 becomes 0.105, not 0.125.
								m_repeatTimer += m_repeatRate;
							}
						}
						// Positive y gives -1, a step toward lower indices.
						m_lastVertical = -1;
					//Axis is pressed negatively
					} else if (_analog.y < -0.4f) {
						//Was negative before or first time
						if (m_lastVertical != 1) {
							//Does the action once and resets the counter
							_vertical = 1;
							m_repeatTimer = m_repeatDelay;
						//Otherwise subtract the time
						} else {
							m_repeatTimer -= _deltaTime;
							//Timer runs out
							if (m_repeatTimer <= 0) {
								_vertical = 1;
								m_repeatTimer += m_repeatRate;
							}
						}
						m_lastVertical = 1;
					//Axis is at neutral position
					} else {
						m_lastVertical = 0;
					}
				
					//Horizontal
					//Spams the input evenly
					//Axis is pressed positively
					if (_analog.x > 0.4f) {
						//Was positive before or first time
						if (m_lastHorizontal != -1) {
							//Does the action once and resets the counter
							_horizontal = -1;
							// Horizontal shares m_repeatTimer with vertical, so a fresh press on
							// one axis restarts the repeat delay of the other while both are held.
							m_repeatTimer = m_repeatDelay;
						//Otherwise subtract the time
						} else {
							m_repeatTimer -= _deltaTime;
							//Timer runs out
							if (m_repeatTimer <= 0) {
								_horizontal = -1;
								m_repeatTimer += m_repeatRate;
							}
						}
						m_lastHorizontal = -1;
					//Axis is pressed negatively
					} else if (_analog.x < -0.4f) {
						//Was negative before or first time
						if (m_lastHorizontal != 1) {
							//Does the action once and resets the counter
							_horizontal = 1;
							m_repeatTimer = m_repeatDelay;
						//Otherwise subtract the time
						} else {
							m_repeatTimer -= _deltaTime;
							//Timer runs out
							if (m_repeatTimer <= 0) {
								_horizontal = 1;
								m_repeatTimer += m_repeatRate;
							}
						}
						m_lastHorizontal = 1;
					//Axis is at neutral position
					} else {
						m_lastHorizontal = 0;
					}
				
					//Evaluate vertical action
					if (_vertical != 0) {
						bool _valid = false;
						int _find = currentIndex;
						while (!_valid) {
							// Stepping wraps and skips inactive items; with 4 items, +1 from 3
							// gives 0, and -1 from -1 gives 3. The loop ends only on an active
							// item, so at least one must be active.
							_find += _vertical;
							if (_find >= menuItems.Length) {
								_find = 0;
							} else if (_find < 0) {
								_find = menuItems.Length - 1;
							}
							if (menuItems [_find].gameObject.activeSelf) {
								_valid = true;
							}
						}
						// The move goes through the item's OnMouseEnter instead of setting
						// currentIndex here.
						menuItems [_find].OnMouseEnter ();
					//Evaluate horizontal action
					} else {
						// Left/right only reaches a highlighted list item, never -1 or the
						// separate back item.
						if (_horizontal != 0 && currentIndex != -1 && currentIndex < menuItems.Length) {
							menuItems [currentIndex].horizontalChange (_horizontal);
						}
					}
				
					//Evaluate channel
					if (InputManager.ButtonDown (m_input, buttonType.advance) || (m_acceptStart && InputManager.ButtonDown (m_input, buttonType.start))) {
						// Advance, or start on a menu that accepts it, fires the back item when it
						// is highlighted, else the highlighted item, else the only item when there
						// is just one.
						if (currentIndex == menuItems.Length) {
							StartCoroutine (m_backItem.OnMouseDown ());
						} else if (currentIndex != -1) {
							StartCoroutine (menuItems [currentIndex].OnMouseDown ());
						} else if (menuItems.Length == 1) {
							StartCoroutine (menuItems [0].OnMouseDown ());
						}
					}
				
					//Evaluate back
					if (m_backItem) {
						// The separate back item fires on back or escape whatever is highlighted.
						if (InputManager.ButtonDown (m_input, buttonType.back) || InputManager.ButtonDown (m_input, buttonType.escape)) {
							StartCoroutine (m_backItem.OnMouseDown ());
						}
					}
				
					if (m_respondToBack) {
						if (InputManager.ButtonDown (m_input, buttonType.back) || InputManager.ButtonDown (m_input, buttonType.escape) || InputManager.ButtonDown (m_input, buttonType.start)) {
							StartCoroutine (m_respondToBack.OnMouseDown ());
						}
					}
				}
			}
		}
		// The sound budget decays in real time down to 0; since setIndex adds 0.1 per select sound
		// and plays only below 0.5, a fast burst gives at most five sounds.
		m_audioTimer = Mathf.Max (0, m_audioTimer - _deltaTime);
		// This is updated every frame, even while sampling or not responding, so the next delta
		// covers only one frame.
		m_lastTime = _time;
	}
	
	//Highlights the appropriate item (given an index)
	public void setIndex (int _index) {
		for (int i = 0; i < menuItems.Length; i++) {
			if (i != _index) {
				menuItems [i].unselectMenu ();
			}
		}
		if (m_backItem && _index != menuItems.Length) {
			m_backItem.unselectMenu ();
		}
		//Play sound for index change
		if (m_audioSelect && m_selectSound && _index != -1 && currentIndex != _index && m_audioTimer < 0.5f) {
			m_audioSource.PlayOneShot (m_audioSelect);
			m_audioTimer += 0.1f;
		}
		currentIndex = _index;
	}
	
	//Retrieve menu offset materials
	public Material getMaterialSelected (int _index) {
		// An index past the end falls back to entry 0; the three getters below follow the same
		// rule.
		if (_index < m_materialSelected.Length) {
			return m_materialSelected [_index];
		} else {
			return m_materialSelected [0];
		}
	}
	
	public Color getColorSelected (int _index) {
		if (_index < m_colorSelected.Length) {
			return m_colorSelected [_index];
		} else {
			return m_colorSelected [0];
		}
	}
	
	public Material getMaterialUnselected (int _index) {
		if (_index < m_materialUnselected.Length) {
			return m_materialUnselected [_index];
		} else {
			return m_materialUnselected [0];
		}
	}
	
	public Color getColorUnselected (int _index) {
		if (_index < m_colorUnselected.Length) {
			return m_colorUnselected [_index];
		} else {
			return m_colorUnselected [0];
		}
	}
	
	/// <summary>
	/// Reached by SendMessage with an item index; an index beyond the list is ignored.
	/// </summary>
	public void setMenuItem (int _index) {
		if (menuItems.Length > _index) {
			menuItems [_index].OnMouseEnter ();
		}
	}
	
	/// <summary>
	/// Runs the action an item chose; _back picks the back sound over the advance sound, and only
	/// cases that set sound play either one.
	/// </summary>
	public void menuChoice (menuFunctionType _function, Transform _target, bool _back) {
		bool sound = false;
		switch (_function) {
		case menuFunctionType.menuNavigate:
			if (_target) {
				// Leaving a start-accepting menu polls for the device in use right now and falls
				// back to keyboard when nothing is pressed.
				if (m_acceptStart) {
					GameManager _gameManager = ((GameManager)GameObject.FindWithTag ("gamemanager").GetComponent (typeof(GameManager)));
					_gameManager.resetPlayerInput ();
					inputType _input = InputManager.PollForInput (false);
					if (_input == inputType.none) {
						_input = inputType.keyboard;
					}
					_gameManager.setPlayerInput (0, _input);
					_gameManager.evaluateCursor (0);
				}
				if (_back) {
					foreach (selectMenu _item in menuItems) {
						_item.discard ();
					}
				}
				// This menu is disabled before the target is enabled, and a forward move then
				// highlights the target's first item.
				gameObject.SetActive (false);
				_target.gameObject.SetActive (true);
				if (!_back) {
					_target.SendMessage("setMenuItem", (object)0);
				}
				sound = true;
			}
			break;
		case menuFunctionType.quit:
			Application.LoadLevel ("demoQuit");
			break;
		case menuFunctionType.startCampaign:
			((menuManagerScript)GameObject.FindWithTag ("menuManager").GetComponent (typeof(menuManagerScript))).setMenuOnReturn (this.transform, currentIndex);
			// An unset tutorialPlayed pref reads as 0, so the target is shown instead of loading
			// level select.
			if (PlayerPrefs.GetInt ("tutorialPlayed", 0) == 0 && _target) {
				_target.gameObject.SetActive (true);
			} else {
				if (loadingScreen) {
					Instantiate (loadingScreen);
				}
				Application.LoadLevel ("LevelSelect");
			}
			sound = true;
			break;
		case menuFunctionType.pauseResume:
			if (_target) {
				_target.SendMessage ("togglePauseMenu", m_input);
				sound = true;
			}
			break;
		case menuFunctionType.levelSelect:
			// Time scale is reset to 1 so the loaded scene does not inherit a paused or slowed
			// time scale.
			Time.timeScale = 1.0f;
			if (loadingScreen) {
				Instantiate (loadingScreen);
			}
			GameManager.Script ().setLevelSelectOnReturn ();
			Application.LoadLevel ("LevelSelect");
			sound = true;
			break;
		case menuFunctionType.characterSelect:
			Time.timeScale = 1.0f;
			if (loadingScreen) {
				Instantiate (loadingScreen);
			}
			Application.LoadLevel ("LevelSelect");
			sound = true;
			break;
		case menuFunctionType.restartLevel:
			Time.timeScale = 1.0f;
			if (loadingScreen) {
				Instantiate (loadingScreen);
			}
			Application.LoadLevel (Application.loadedLevel);
			sound = true;
			break;
		case menuFunctionType.nextLevel:
			Time.timeScale = 1.0f;
			if (loadingScreen) {
				Instantiate (loadingScreen);
			}
			levelList _levelList = (levelList)GameObject.Find ("GameManager(Clone)").GetComponent (typeof(levelList));
			string _nextLevel = _levelList.getNextLevel(Application.loadedLevelName);
			// Moving from a non-tutorial level on to LevelSelect asks GameManager to reopen level
			// select on return.
			if (_nextLevel == "LevelSelect" && _levelList.getLevelType(Application.loadedLevelName) != levelType.tutorial) {
				((GameManager)GameObject.FindWithTag ("gamemanager").GetComponent (typeof(GameManager))).setLevelSelectOnReturn();
			}
			GameManager.Script().setBossSkipMode(0);
			Application.LoadLevel (_nextLevel);
			sound = true;
			break;
		case menuFunctionType.apply:
			foreach (selectMenu _item in menuItems) {
				_item.apply ();
			}
			// Each item writes its value first, then GameManager applies the settings.
			StartCoroutine (GameManager.applySettings(true));
			sound = true;
			break;
		case menuFunctionType.reset:
			foreach (selectMenu _item in menuItems) {
				_item.resetToDefault ();
			}
			StartCoroutine (GameManager.applySettings(true));
			sound = true;
			break;
		case menuFunctionType.mainMenu:
			Time.timeScale = 1.0f;
			if (loadingScreen) {
				Instantiate (loadingScreen);
			}
			GameManager.Script().setMenuOnReturn(1, 0);
			Application.LoadLevel ("MainMenu");
			sound = true;
			break;
		case menuFunctionType.clearSettings:
			// All prefs are deleted and the GameManager object is destroyed before the main menu
			// reloads; no sound is played.
			PlayerPrefs.DeleteAll ();
			Destroy (GameObject.FindWithTag ("gamemanager"));
			Application.LoadLevel ("MainMenu");
			break;
		case menuFunctionType.getInput:
			// Starts device sampling; Update later calls getInput(false) on each item once a
			// device is found.
			GameManager.Script().resetPlayerInput();
			StartCoroutine (ClearInput());
			foreach (selectMenu _item in menuItems) {
				_item.getInput (true);
			}
			break;
		case menuFunctionType.greenlight:
			// Opens a fixed web page and then quits the application.
			Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=134153777");
			Application.Quit();
			break;
		}
		if (sound) {
			if (!_back) {
				m_audioSource.PlayOneShot (m_audioAdvance);
			} else {
				m_audioSource.PlayOneShot (m_audioBack);
			}
		}
	}
	
	public void newInput (inputType _input) {
		m_input = _input;
		AssignInput ();
	}
}
