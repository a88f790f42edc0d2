using UnityEngine;
using System.Collections;

[System.Serializable]
public class levelSelectTextTemp : MonoBehaviour
{
	public Transform m_characterSelect;
		
	public Transform levelSelectTextPrefab;	//	Prefab from which a level select menu button is instantiated
	private GameObject[] levelSelectBlocks;	//	Array of all level select menu buttons
	private bool selected;					//	Boolean value determining whether a level select menu button has been selected since the level select menu was created
	private GameObject selectedBlock;		//	Value holding the currently selected level select menu button
	private int selectedID;					//	Value holding the ID of the currently selected level select menu button
	private bool joystickHorizontal;		//	Boolean value of joystick tilt on horizontal axis
	private bool joystickVertical;			//	Boolean value of joystick tilt on vertical axis
	private int m_lastHorizontal;
	private int m_lastVertical;
	public float m_repeatDelay;				//	Seconds before repeat events happen
	public float m_repeatRate;				//	Seconds between repeat events
	private float m_repeatTimer;
	
	public Transform m_loadingScreen;		//	Optional loading splash screen prefab
	public Transform m_selectText;			//	Select text
	public Transform m_joypadItems;			//	Select and back icons
	
	public AudioClip m_audioSelect;			//	Audio clip played when a level select menu button is selected
	public AudioClip m_audioAdvance;		//	Audio clip played when the select text is pressed
	public AudioClip m_audioBack;			//	Audio clip played when the back button is pressed
	private float m_audioTimer;
	private bool m_selectSound;				//	Boolean value determining whether OnMouseEnter sends sound
	private string m_tutorialLevel;
	
	private bool m_acceptInput;				//	Boolean value determining whether Update uses input to scroll between blocks
	
	public levelSelectTextTemp()
	{
		m_repeatDelay = 0.8f;
		m_repeatRate = 0.125f;
		
		m_selectSound = true;
		m_tutorialLevel = string.Empty;
		
		m_acceptInput = true;
	}
	
	public void setAcceptInput(bool _acceptInput)
	{
		m_acceptInput = _acceptInput;
	}
	
	public void OnEnable()
	{
		GameManager gameManager = (GameManager)GameObject.FindWithTag("gamemanager").GetComponent(typeof(GameManager));
		// The coroutine runs up to its first yield at once, so the code below already works on the
		// new buttons.
		StartCoroutine(RecreateLevelSelectMenu());
		
		if(levelSelectBlocks != null)
		{
			inputType playerOneInputType = gameManager.getPlayerInput(0);
			foreach(GameObject block in levelSelectBlocks)
			{
				Transform iconLevel = block.transform.Find("icon_level");
				if(iconLevel)
				{
					if(playerOneInputType != inputType.key_and_joypad && playerOneInputType != inputType.keyboard)
					{
						//	Have colliders of icon_level objects in menu temporarily enabled to evaluate whether icon in child object needs changing
						iconLevel.collider.enabled = true;
						iconLevel.collider.enabled = false;
					}
				}
				iconLevel.SendMessage("evaulateRank");
			}
			//	If no actors are selected, set first button of the level select menu to Tutorial
			//	Otherwise, deactivate the teseting ground button
			if(gameManager.getActorCount() == 0)
			{
				levelSelectBlocks[0].BroadcastMessage("setLevelColor", new Color(0.2f,1,0.2f,1));
				levelSelectBlocks[0].BroadcastMessage("setLevelScene", m_tutorialLevel);
			}
			else
			{
				levelSelectBlocks[0].BroadcastMessage("setLevelColor", new Color(0.3f,0.3f,0.3f,1));
				levelSelectBlocks[0].BroadcastMessage("setLevelScene", string.Empty);
			}
		}
		gameManager.evaluateCursor(0);
		gameManager.setBossSkipMode(0);
		InputManager.SetGameplayPads();
	}
	
	/// <summary>
	/// Needs at least two levels. Block 1 is highlighted silently, with the select sound turned
	/// off.
	/// </summary>
	public IEnumerator RecreateLevelSelectMenu()
	{
		if(levelSelectBlocks != null)
		{
			foreach(GameObject i in levelSelectBlocks)
			{
				Destroy(i);
			}
			levelSelectBlocks = null;
		}
		createLevelSelectMenu();
		yield return null;
		
		m_selectSound = false;
		levelSelectBlocks[1].BroadcastMessage("OnMouseEnter");
		m_selectSound = true;
	}
	
	public void createLevelSelectMenu()
	{	
		//	Get player one input
		inputType playerOneInputType = ((GameManager)GameObject.FindWithTag("gamemanager").GetComponent(typeof(GameManager))).getPlayerInput(0);
		
		//	Get levels from game manager
		levelEntry[] levels = ((levelList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(levelList))).getMainLevels();
		
		//	Initialize level select buttons as array the size of GameManager levels
		levelSelectBlocks = new GameObject[levels.Length];
		
		//	For each level from GameManager, create and initialize a level select button
		int column = 0;
		int row = 0;
		for(int i=0; i<levels.Length; i++)
		{
			// Example: column 2 on row 1 goes to (0, 0.98, 0.55).
			Transform selectTextClone = (Transform)Instantiate(levelSelectTextPrefab, new Vector3(0.66f-(column*0.33f),1.1f-(row*0.12f),0.55f), Quaternion.Euler(0,0,0));
			selectTextClone.parent = transform;
			levelSelectBlocks[i] = selectTextClone.gameObject;
			levelSelectBlocks[i].BroadcastMessage("setLevelScene", levels[i].m_scene);
			levelSelectBlocks[i].BroadcastMessage("setLevelName", levels[i].m_name);
			//	Have collider in icon model parent enabled for mouse users
			//	Have collider in icon model parent disabled for joystick users
			levelSelectBlocks[i].transform.Find("icon_level").collider.enabled = (playerOneInputType == inputType.key_and_joypad || playerOneInputType == inputType.keyboard);
			//	Evaluate which rank icon, if any, should be displayed
			levelSelectBlocks[i].transform.Find("icon_level").SendMessage("evaulateRank");
			if(levels[i].m_type == levelType.boss) levelSelectBlocks[i].BroadcastMessage("setLevelColor", new Color(1,0.2f,0.2f,1));
			else if(levels[i].m_type == levelType.whitebox) 
			{
				if(levels[i].m_scene != string.Empty) levelSelectBlocks[i].BroadcastMessage("setLevelColor", new Color(0.75f,0.75f,0.2f,1));
				else levelSelectBlocks[i].BroadcastMessage("setLevelColor", new Color(0.3f,0.3f,0.3f,1));
			}
			if(levels[i].m_type == levelType.tutorial) 
			{	
				// The last tutorial entry's scene is kept so OnEnable can restore it to button 0.
				m_tutorialLevel = levels[i].m_scene;
				if(((GameManager)GameObject.FindWithTag("gamemanager").GetComponent(typeof(GameManager))).getActorCount() == 0) levelSelectBlocks[i].BroadcastMessage("setLevelColor", new Color(0.2f,1,0.2f,1));
				else
				{
					levelSelectBlocks[i].BroadcastMessage("setLevelColor", new Color(0.3f,0.3f,0.3f,1));
					levelSelectBlocks[i].BroadcastMessage("setLevelScene", string.Empty);
				}
				// The tutorial ends its row, and other rows hold five buttons.
				column = 0;
				row++;
			}
			else
			{
				column++;
				if(column > 4)
				{
					column = 0;
					row++;
				}
			}
		}
		
		//	Have joypad items disabled for keyboard users
		m_joypadItems.gameObject.SetActive(playerOneInputType != inputType.keyboard);
		//	Have collider on select text enabled for mouse users
		m_selectText.collider.enabled = (playerOneInputType == inputType.key_and_joypad || playerOneInputType == inputType.keyboard);
		
		//	If player is using a keyboard, move select button to the center of the screen
		if(playerOneInputType == inputType.keyboard)
		{
			Vector3 selectTextPosition = m_selectText.localPosition;
			selectTextPosition.x = 0;
			m_selectText.localPosition = selectTextPosition;
		}
	}
	
	public void sortBlocks()
	{
		//	Sort blocks based on position in the menu grid
		for (int i = 1; i < levelSelectBlocks.Length; i++) 
		{
  		GameObject key = levelSelectBlocks[i];
  		int j = i - 1;
  		bool inPlace = false;
  		while (! inPlace) if (! (levelSelectBlocks[j].transform.position.x + levelSelectBlocks[j].transform.position.y*0.4f >= key.transform.position.x + key.transform.position.y*0.4f)) 
		{
    			levelSelectBlocks[j + 1] = levelSelectBlocks[j];
    			j--;
    			if (j < 0) inPlace = true;
  		} 
		else inPlace = true;
  		levelSelectBlocks[j + 1] = key;
		}
	}
	
	public void Update()
	{
		// A first tilt steps once. Holding repeats after m_repeatDelay, then every m_repeatRate.
		// Both axes share one timer.
		if(m_acceptInput)	//	Execute only if buttons have been enabled
		{
			inputType playerOneInput = ((GameManager)GameObject.FindWithTag("gamemanager").GetComponent(typeof(GameManager))).getPlayerInput(0);
			Vector2 rawAxis = InputManager.RawAxis(playerOneInput);
			
			//	Evaluate left and right
			int hOffset = 0;
			if(rawAxis.x > 0.4f)
			{
				if(m_lastHorizontal != 1)
				{
					hOffset = 1;
					m_repeatTimer = m_repeatDelay;
				}
				else
				{
					m_repeatTimer -= Time.deltaTime;
					if(m_repeatTimer <= 0)
					{
						hOffset = 1;
						// Adding rather than resetting keeps the repeat rate steady when a frame
						// overshoots.
						m_repeatTimer += m_repeatRate;
					}
				}
				m_lastHorizontal = 1;
			}
			else if(rawAxis.x < -0.4f)
			{
				if(m_lastHorizontal != -1)
				{
					hOffset = -1;
					m_repeatTimer = m_repeatDelay;
				}
				else
				{
					m_repeatTimer -= Time.deltaTime;
					if(m_repeatTimer <= 0)
					{
						hOffset = -1;
						m_repeatTimer += m_repeatRate;
					}
				}
				m_lastHorizontal = -1;
			}
			else
			{
				m_lastHorizontal = 0;
			}
			
			//	Evaluate up and down
			int vOffset = 0;
			if(rawAxis.y > 0.4f)
			{
				if(m_lastVertical != 1)
				{
					// Up moves back one row of five. From block 1 it moves to 0, the tutorial
					// slot.
					if(selectedID == 1) vOffset = -1;
					else vOffset = -5;
					m_repeatTimer = m_repeatDelay;
				}
				else
				{
					m_repeatTimer -= Time.deltaTime;
					if(m_repeatTimer <= 0)
					{
						if(selectedID == 1) vOffset = -1;
						else vOffset = -5;
						m_repeatTimer += m_repeatRate;
					}
				}
				m_lastVertical = 1;
			}
			else if(rawAxis.y < -0.4f)
			{
				if(m_lastVertical != -1)
				{
					if(selectedID == -1 || selectedID == 0) vOffset = 1;
					else vOffset = 5;
					m_repeatTimer = m_repeatDelay;
				}
				else
				{
					m_repeatTimer -= Time.deltaTime;
					if(m_repeatTimer <= 0)
					{
						if(selectedID == -1 || selectedID == 0) vOffset = 1;
						else vOffset = 5;
						m_repeatTimer += m_repeatRate;
					}
				}
				m_lastVertical = -1;
			}
			else
			{
				m_lastVertical = 0;
			}
			
			//	Set ID of block to select
			if(hOffset != 0 || vOffset != 0)
			{
				// When both axes move, vertical wins.
				int newBlockID = selectedID + (vOffset != 0 ? vOffset : hOffset);
				if(newBlockID >= levelSelectBlocks.Length) newBlockID = 0;
				else if(newBlockID < 0) newBlockID = levelSelectBlocks.Length - 1;
				levelSelectBlocks[newBlockID].BroadcastMessage("OnMouseEnter");
			}
			
			//	Select the currently selected block
			if(InputManager.ButtonDown(playerOneInput,buttonType.advance) && selectedID != -1)
			{
				levelSelectBlocks[selectedID].BroadcastMessage("OnMouseDown");
			}
			else if(InputManager.ButtonDown(playerOneInput,buttonType.back) || InputManager.ButtonDown(playerOneInput,buttonType.escape)) 
			{
				CharacterSelect();
			}
			
			m_audioTimer = Mathf.Max(0,m_audioTimer - Time.deltaTime);
		}
	}
	
	public void CharacterSelect()
	{
		//	Enable character select screen and play menu sound
		m_characterSelect.gameObject.SetActive(true);
		m_characterSelect.SendMessage("Unready");
		// Hiding this object stops its Update, so back input cannot fire twice.
		gameObject.SetActive(false);
		m_characterSelect.SendMessage("PlaySound", m_audioBack);
	}
	
	public void textUpdate(GameObject updateBlock)
	{
		// Sound plays only on a change of selection. Each play adds 0.1 s and Update drains it, so
		// up to five rapid plays happen before throttling.
		if(m_selectSound) if(!selected || updateBlock != selectedBlock) if(m_audioTimer < 0.5f) { audio.PlayOneShot(m_audioSelect); m_audioTimer += 0.1f; }
		selected = true;
		selectedBlock = updateBlock;
		
		//	Record the ID of the selected block and unselect all other blocks
		for(int i=0; i<levelSelectBlocks.Length; i++) if(levelSelectBlocks[i] == selectedBlock) selectedID = i; 
		else levelSelectBlocks[i].BroadcastMessage("unselect");
	}
	public void loadLevel(string _level) 
	{
		//	Play menu sound
		audio.PlayOneShot(m_audioAdvance);
		//	Load a loading screen if one has been referenced
		if(m_loadingScreen) Instantiate(m_loadingScreen);
		//	Load candidate level
		Application.LoadLevel(_level);
	}
	public void textClear()
	{
		selected = false;
		selectedID = -1;
	}
	public void ButtonPush(int _value)
	{
		CharacterSelect();
	}
	
	public void Main()
	{
	}

}
