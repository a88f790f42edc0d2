using System;
using UnityEngine;

[Serializable]
public class LevelSelectManager : MonoBehaviour
{
	public static class guiStateEnum
	{
		public const int NONE = -1;
	}
	private int LS_GUI_CURRENTSTATE = -1;
	private int LS_GUI_STATE_LEVELSELECT;
	private int LS_GUI_STATE_WEAPONSELECT = 1;
	private bool joypadBackButton;
	public Transform loadingScreen;
	public Transform[] characterSetupList;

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

	public void Update()
	{
		joypadBackButton = Input.GetKeyDown(KeyCode.JoystickButton1);
		if (joypadBackButton && !Camera.main.animation.isPlaying)
		{
			int lS_GUI_CURRENTSTATE = this.LS_GUI_CURRENTSTATE;
			if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
			{
				((select3DWeapons)GameObject.Find("textLevelSelect").GetComponent(typeof(select3DWeapons))).Ready();
			}
			else if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
			{
				returnToMainMenu();
			}
		}
	}

	public void setSelectedLevel(object levelName)
	{
		if (loadingScreen != null)
		{
			UnityEngine.Object.Instantiate(loadingScreen);
		}
		UnityScript.Lang.UnityRuntimeServices.Invoke(typeof(Application), "LoadLevel", new object[]{ levelName }, typeof(MonoBehaviour));
	}

	public void setInitialGuiState(object state)
	{
		LS_GUI_CURRENTSTATE = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(state);
		int lS_GUI_CURRENTSTATE = this.LS_GUI_CURRENTSTATE;
		if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
		{
			Camera.main.animation.Play("weaponToLevelSelect");
			Camera.main.animation["weaponToLevelSelect"].normalizedTime = 1f;
		}
		else if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
		{
			Camera.main.animation.Play("levelToWeaponSelect");
			Camera.main.animation["levelToWeaponSelect"].normalizedTime = 1f;
		}
	}

	public void switchGuiState()
	{
		int lS_GUI_CURRENTSTATE = this.LS_GUI_CURRENTSTATE;
		if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
		{
			setGuiState(LS_GUI_STATE_WEAPONSELECT);
		}
		else if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
		{
			setGuiState(LS_GUI_STATE_LEVELSELECT);
		}
	}

	public void setGuiState(object state)
	{
		LS_GUI_CURRENTSTATE = Boo.Lang.Runtime.RuntimeServices.UnboxInt32(state);
		int lS_GUI_CURRENTSTATE = this.LS_GUI_CURRENTSTATE;
		if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
		{
			Camera.main.animation.Play("weaponToLevelSelect");
			Transform[] array = characterSetupList;

			for (int i = 0; i < array.Length; i++)
			{
				Transform transform = array[i];
				if (transform.gameObject.activeInHierarchy)
				{
					transform.gameObject.SendMessage("collapse", null);
				}
			}
		}
		else if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
		{
			Camera.main.animation.Play("levelToWeaponSelect");
			Transform[] array2 = characterSetupList;

			for (int j = 0; j < array2.Length; j++)
			{
				Transform transform2 = array2[j];
				if (transform2.gameObject.activeInHierarchy)
				{
					transform2.gameObject.SendMessage("open", Camera.main.animation["levelToWeaponSelect"].clip.length - 0.25f);
				}
			}
		}
	}

	public int getGuiState()
	{
		return LS_GUI_CURRENTSTATE;
	}

	public void setupCharacters()
	{
		int num = PlayerPrefs.GetInt("playerCount");
		for (int i = 0; i < characterSetupList.Length; i++)
		{
			if (i <= num)
			{
				if (!characterSetupList[i].gameObject.activeInHierarchy)
				{
					characterSetupList[i].gameObject.SetActive(true);
				}
				int lS_GUI_CURRENTSTATE = this.LS_GUI_CURRENTSTATE;
				if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_LEVELSELECT)
				{
					characterSetupList[i].gameObject.SendMessage("collapse", null);
				}
				else if (lS_GUI_CURRENTSTATE == LS_GUI_STATE_WEAPONSELECT)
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
