/*
 * Runs the level-select screen, which has two GUI states: level select and weapon select. Each
 * state is shown by playing a camera animation and by collapsing or opening the per-player
 * character setup objects. Start reads the GameManager to choose the first state and jumps the
 * camera straight to that state's end pose. It then enables one setup per player. Later changes
 * come from switchGuiState or setGuiState. These play the transition in full, and while it runs
 * the joypad back button is ignored.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelSelectManager : MonoBehaviour
{
	public static class guiStateEnum
	{
		public const int NONE = -1;
	}
	/// <summary>
	/// Holds -1 until Start sets a state. Level select uses the int default 0 and weapon select
	/// uses 1, so state tests compare against these two fields.
	/// </summary>
	private int LS_GUI_CURRENTSTATE = guiStateEnum.NONE;
	private int LS_GUI_STATE_LEVELSELECT;
	private int LS_GUI_STATE_WEAPONSELECT = 1;
	private bool joypadBackButton;
	public Transform loadingScreen;
	public Transform[] characterSetupList;

	/// <summary>
	/// The state must be set before setupCharacters, because that method chooses collapse or open
	/// from the current state. If no object tagged "gamemanager" exists, the screen opens in weapon
	/// select.
	/// </summary>
	public void Start()
	{
		Screen.lockCursor = false;
		GameObject gameObject = GameObject.FindWithTag("gamemanager");
		if (gameObject && ((GameManager)gameObject.GetComponent(typeof(GameManager))).getLevelSelectOnReturn())
		{
			setInitialGuiState(LS_GUI_STATE_LEVELSELECT);
		}
		else
		{
			setInitialGuiState(LS_GUI_STATE_WEAPONSELECT);
		}
		((select3DWeapons)GameObject.Find("textLevelSelect").GetComponent(typeof(select3DWeapons))).changeLabel();
		setupCharacters();
	}

	public void returnToMainMenu()
	{
		Application.LoadLevel("MainMenu");
	}

	/// <summary>
	/// Back is ignored while the main camera animation is playing, so a press during a transition
	/// does nothing. In level select it calls Ready on the label object; in weapon select it leaves
	/// for the main menu.
	/// </summary>
	public void Update()
	{
		joypadBackButton = Input.GetKeyDown(KeyCode.JoystickButton1);
		if (joypadBackButton && !Camera.main.animation.isPlaying)
		{
			if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
			{
				((select3DWeapons)GameObject.Find("textLevelSelect").GetComponent(typeof(select3DWeapons))).Ready();
			}
			else if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
			{
				returnToMainMenu();
			}
		}
	}

	/// <summary>
	/// Shows the loading screen first, if one is assigned, and then loads the named level. The name
	/// is passed through a runtime invoke, so it is received as an object.
	/// </summary>
	public void setSelectedLevel(object levelName)
	{
		if (loadingScreen != null)
		{
			UnityEngine.Object.Instantiate(loadingScreen);
		}
		UnityScript.Lang.UnityRuntimeServices.Invoke(typeof(Application), "LoadLevel", new object[]{ levelName }, typeof(MonoBehaviour));
	}

	/// <summary>
	/// Setting normalizedTime to 1 right after Play jumps the animation to its last frame, so the
	/// camera starts in place with no visible transition.
	/// </summary>
	public void setInitialGuiState(object state)
	{
		LS_GUI_CURRENTSTATE = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(state);
		if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
		{
			Camera.main.animation.Play("weaponToLevelSelect");
			Camera.main.animation["weaponToLevelSelect"].normalizedTime = 1f;
		}
		else if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
		{
			Camera.main.animation.Play("levelToWeaponSelect");
			Camera.main.animation["levelToWeaponSelect"].normalizedTime = 1f;
		}
	}

	/// <summary>
	/// Does nothing while the state is still -1, before Start has run.
	/// </summary>
	public void switchGuiState()
	{
		if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
		{
			setGuiState(LS_GUI_STATE_WEAPONSELECT);
		}
		else if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
		{
			setGuiState(LS_GUI_STATE_LEVELSELECT);
		}
	}

	/// <summary>
	/// Plays the transition from its start. Only setups active in the hierarchy get a message,
	/// which leaves the ones for absent players alone.
	/// </summary>
	public void setGuiState(object state)
	{
		LS_GUI_CURRENTSTATE = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(state);
		if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
		{
			Camera.main.animation.Play("weaponToLevelSelect");

			for (int i = 0; i < characterSetupList.Length; i++)
			{
				Transform characterSetup = characterSetupList[i];
				if (characterSetup.gameObject.activeInHierarchy)
				{
					characterSetup.gameObject.SendMessage("collapse", null);
				}
			}
		}
		else if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
		{
			Camera.main.animation.Play("levelToWeaponSelect");

			for (int j = 0; j < characterSetupList.Length; j++)
			{
				Transform characterSetup = characterSetupList[j];
				if (characterSetup.gameObject.activeInHierarchy)
				{
					// The open delay is the transition length minus 0.25 s, so a 1.25 s clip opens
					// the setups after 1 s, just before the camera arrives.
					characterSetup.gameObject.SendMessage("open", Camera.main.animation["levelToWeaponSelect"].clip.length - 0.25f);
				}
			}
		}
	}

	public int getGuiState()
	{
		return LS_GUI_CURRENTSTATE;
	}

	/// <summary>
	/// Indices up to and including playerCount are enabled and the rest disabled. For example,
	/// playerCount 1 enables entries 0 and 1. A missing key reads as 0, which leaves only entry 0
	/// on. Enabled entries open with a 0 delay, because no transition plays at startup.
	/// </summary>
	public void setupCharacters()
	{
		int playerCount = PlayerPrefs.GetInt("playerCount");
		for (int i = 0; i < characterSetupList.Length; i++)
		{
			if (i <= playerCount)
			{
				if (!characterSetupList[i].gameObject.activeInHierarchy)
				{
					characterSetupList[i].gameObject.SetActive(true);
				}
				if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
				{
					characterSetupList[i].gameObject.SendMessage("collapse", null);
				}
				else if (LS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
				{
					characterSetupList[i].gameObject.SendMessage("open", (object)0);
				}
			}
			else
			{
				characterSetupList[i].gameObject.SetActive(false);
			}
		}
	}
}
