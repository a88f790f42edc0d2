/*
 * Draws an immediate-mode panel for each player's avatar, laser sight and aim assist, plus the
 * stage reached and the enemy and time factors, and stores them in PlayerPrefs. Start loads stored
 * values into the fields. OnGUI redraws on each GUI event and writes each slider and toggle result
 * back into the same fields. Its buttons call the load, save, reset and clear methods. Booleans
 * pass through the private int helpers, so save and load must use the same key names.
 */
using System;
using UnityEngine;

[Serializable]
public class unlockBehaviour : MonoBehaviour
{
	/// <summary>
	/// Avatar indices are edited by sliders that run from 0 to 5.
	/// </summary>
	public int p1Avatar;
	public int p1PrimaryWeapon;
	public int p1SecondaryWeapon;
	public bool p1LaserSight;
	public bool p1AimAssist;
	public int p2Avatar;
	public int p2PrimaryWeapon;
	public int p2SecondaryWeapon;
	public bool p2LaserSight;
	public bool p2AimAssist;
	public int p3Avatar;
	public int p3PrimaryWeapon;
	public int p3SecondaryWeapon;
	public bool p3LaserSight;
	public bool p3AimAssist;
	public int p4Avatar;
	public int p4PrimaryWeapon;
	public int p4SecondaryWeapon;
	public bool p4LaserSight;
	public bool p4AimAssist;
	/// <summary>
	/// Edited by a slider that runs from 0 to 25.
	/// </summary>
	public int stageReached;
	public int unlockedPrimary;
	public int unlockedSecondary;
	/// <summary>
	/// Both factors are edited on sliders from 0 to 2 and stored rounded to steps of 0.05.
	/// </summary>
	public float enemyFactor;
	public float timeFactor;
	/// <summary>
	/// These defaults match resetSettings and the fallbacks in loadSettings, so change all three
	/// together.
	/// </summary>
	public unlockBehaviour()
	{
		p1LaserSight = true;
		p2LaserSight = true;
		p3LaserSight = true;
		p4LaserSight = true;
		unlockedPrimary = 4;
		unlockedSecondary = 4;
		enemyFactor = 0.75f;
		timeFactor = 0.5f;
	}

	public virtual void Start()
	{
		// Overwrites constructor and inspector values with stored prefs; a missing key falls back
		// to its default.
		loadSettings();
	}

	public virtual void OnGUI()
	{
		// The area is a fixed pixel rectangle and does not scale with screen size.
		GUILayout.BeginArea(new Rect(100f, 60f, 600f, 800f));
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		// The label shows the value rounded to 0.05, for example 0.77 * 20 = 15.4, rounded to 15,
		// shown as 0.75; the field keeps the unrounded slider value.
		GUILayout.Box("enemy factor: " + Mathf.Round(enemyFactor * 20f) * 0.05f, new GUILayoutOption[1]
		{
			GUILayout.Width(120f)
		});
		enemyFactor = GUILayout.HorizontalSlider(enemyFactor, 0f, 2f, new GUILayoutOption[0]);
		GUILayout.Box("time factor: " + Mathf.Round(timeFactor * 20f) * 0.05f, new GUILayoutOption[1]
		{
			GUILayout.Width(120f)
		});
		timeFactor = GUILayout.HorizontalSlider(timeFactor, 0f, 2f, new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.Label(string.Empty, new GUILayoutOption[0]);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Label("player 1", new GUILayoutOption[0]);
		GUILayout.Label("player 2", new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Box("avatar: " + p1Avatar, new GUILayoutOption[1]
		{
			GUILayout.Width(120f)
		});
		// The cast truncates, so a slider position of 4.9 gives 4 and 5 is reached only at the far
		// right end.
		p1Avatar = (int)GUILayout.HorizontalSlider(p1Avatar, 0f, 5f, new GUILayoutOption[0]);
		GUILayout.Box("avatar: " + p2Avatar, new GUILayoutOption[1]
		{
			GUILayout.Width(120f)
		});
		p2Avatar = (int)GUILayout.HorizontalSlider(p2Avatar, 0f, 5f, new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		p1LaserSight = GUILayout.Toggle(p1LaserSight, "use laser sight", new GUILayoutOption[0]);
		p1AimAssist = GUILayout.Toggle(p1AimAssist, "use aim assist", new GUILayoutOption[0]);
		p2LaserSight = GUILayout.Toggle(p2LaserSight, "use laser sight", new GUILayoutOption[0]);
		p2AimAssist = GUILayout.Toggle(p2AimAssist, "use aim assist", new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.Label(string.Empty, new GUILayoutOption[0]);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Label("player 3", new GUILayoutOption[0]);
		GUILayout.Label("player 4", new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Box("avatar: " + p3Avatar, new GUILayoutOption[1]
		{
			GUILayout.Width(120f)
		});
		p3Avatar = (int)GUILayout.HorizontalSlider(p3Avatar, 0f, 5f, new GUILayoutOption[0]);
		GUILayout.Box("avatar: " + p4Avatar, new GUILayoutOption[1]
		{
			GUILayout.Width(120f)
		});
		p4Avatar = (int)GUILayout.HorizontalSlider(p4Avatar, 0f, 5f, new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		p3LaserSight = GUILayout.Toggle(p3LaserSight, "use laser sight", new GUILayoutOption[0]);
		p3AimAssist = GUILayout.Toggle(p3AimAssist, "use aim assist", new GUILayoutOption[0]);
		p4LaserSight = GUILayout.Toggle(p4LaserSight, "use laser sight", new GUILayoutOption[0]);
		p4AimAssist = GUILayout.Toggle(p4AimAssist, "use aim assist", new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.Label(string.Empty, new GUILayoutOption[0]);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Box("stage reached: " + stageReached, new GUILayoutOption[1]
		{
			GUILayout.Width(140f)
		});
		stageReached = (int)GUILayout.HorizontalSlider(stageReached, 0f, 25f, new GUILayoutOption[0]);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		GUILayout.EndVertical();
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.Label(string.Empty, new GUILayoutOption[0]);
		GUILayout.Label("system", new GUILayoutOption[0]);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		// RepeatButton returns true on each frame while it is held, so one press can run the
		// action many times.
		if (GUILayout.RepeatButton("load settings", new GUILayoutOption[0]))
		{
			loadSettings();
		}
		if (GUILayout.RepeatButton("save settings", new GUILayoutOption[0]))
		{
			saveSettings();
		}
		if (GUILayout.RepeatButton("default settings", new GUILayoutOption[0]))
		{
			resetSettings();
		}
		if (GUILayout.RepeatButton("clear settings", new GUILayoutOption[0]))
		{
			// Deletes every PlayerPrefs key, not only the ones this panel writes, before the main
			// menu loads.
			clearSettings();
			Application.LoadLevel("MainMenu");
		}
		if (GUILayout.RepeatButton("level select", new GUILayoutOption[0]))
		{
			// Saving first lets the next scene read the values currently on the panel.
			saveSettings();
			Application.LoadLevel("LevelSelect");
		}
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}

	public virtual void clearSettings()
	{
		PlayerPrefs.DeleteAll();
	}

	public virtual void saveSettings()
	{
		PlayerPrefs.SetInt("p1Avatar", p1Avatar);
		setBooleanPref("p1LaserSight", p1LaserSight);
		setBooleanPref("p1AimAssist", p1AimAssist);
		PlayerPrefs.SetInt("p2Avatar", p2Avatar);
		setBooleanPref("p2LaserSight", p2LaserSight);
		setBooleanPref("p2AimAssist", p2AimAssist);
		PlayerPrefs.SetInt("p3Avatar", p3Avatar);
		setBooleanPref("p3LaserSight", p3LaserSight);
		setBooleanPref("p3AimAssist", p3AimAssist);
		PlayerPrefs.SetInt("p4Avatar", p4Avatar);
		setBooleanPref("p4LaserSight", p4LaserSight);
		setBooleanPref("p4AimAssist", p4AimAssist);
		PlayerPrefs.SetInt("stageReached", stageReached);
		// Stored in steps of 0.05, for example 1.234 * 20 = 24.68, rounded to 25, stored as 1.25.
		PlayerPrefs.SetFloat("enemyFactor", Mathf.Round(enemyFactor * 20f) * 0.05f);
		PlayerPrefs.SetFloat("timeFactor", Mathf.Round(timeFactor * 20f) * 0.05f);
	}

	public virtual void loadSettings()
	{
		// GetInt with no default returns 0 for a missing key, which matches the reset avatar
		// value.
		p1Avatar = PlayerPrefs.GetInt("p1Avatar");
		p1LaserSight = getBooleanPref("p1LaserSight", true);
		p1AimAssist = getBooleanPref("p1AimAssist", false);
		p2Avatar = PlayerPrefs.GetInt("p2Avatar");
		p2LaserSight = getBooleanPref("p2LaserSight", true);
		p2AimAssist = getBooleanPref("p2AimAssist", false);
		p3Avatar = PlayerPrefs.GetInt("p3Avatar");
		p3LaserSight = getBooleanPref("p3LaserSight", true);
		p3AimAssist = getBooleanPref("p3AimAssist", false);
		p4Avatar = PlayerPrefs.GetInt("p4Avatar");
		p4LaserSight = getBooleanPref("p4LaserSight", true);
		p4AimAssist = getBooleanPref("p4AimAssist", false);
		stageReached = PlayerPrefs.GetInt("stageReached");
		// These fallbacks equal the constructor defaults and are used when the key is absent.
		enemyFactor = PlayerPrefs.GetFloat("enemyFactor", 0.75f);
		timeFactor = PlayerPrefs.GetFloat("timeFactor", 0.5f);
	}

	private bool getBooleanPref(string prefString, bool defaultValue)
	{
		// Encodes the default as 0 or 1, the same form setBooleanPref writes, and it is returned
		// only when the key is missing.
		int defaultInt = ((!defaultValue) ? 0 : 1);
		int storedValue = PlayerPrefs.GetInt(prefString, defaultInt);
		// Only a stored 1 reads as true; any other int reads as false.
		return storedValue == 1;
	}

	private void setBooleanPref(string prefString, bool value)
	{
		if (value)
		{
			PlayerPrefs.SetInt(prefString, 1);
		}
		else
		{
			PlayerPrefs.SetInt(prefString, 0);
		}
	}

	/// <summary>
	/// Changes only the fields; nothing is stored until saveSettings runs.
	/// </summary>
	public virtual void resetSettings()
	{
		p1Avatar = 0;
		p1LaserSight = true;
		p1AimAssist = false;
		p2Avatar = 0;
		p2LaserSight = true;
		p2AimAssist = false;
		p3Avatar = 0;
		p3LaserSight = true;
		p3AimAssist = false;
		p4Avatar = 0;
		p4LaserSight = true;
		p4AimAssist = false;
		stageReached = 0;
		enemyFactor = 0.75f;
		timeFactor = 0.5f;
	}
}
