// The start's report of what the game did, a line per event with its frame: scenes loaded, the highlighted menu
// item of each open page and of the stage grid, texts of the menus as they change, the debug GUI's lines when they
// change, PlayerPrefs written and the game's log (Debug.Log, warnings, errors). Stage events: StageReport.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Frame is meant to run after each frame, once Begin has cleared the state of a new world. Each
/// dictionary keeps the last line printed for its key, so a menu text, highlight or pref prints
/// only when it changes. Clearing a dictionary makes its next values print again.
/// </summary>
public static class GameReport
{
	/// <summary>
	/// Every report line passes through here, so assigning another Action sends the report
	/// elsewhere.
	/// </summary>
	public static Action<string> Output = Console.WriteLine;

	/// <summary>
	/// The three reads use the private fields by their exact names. If one is renamed, GetField
	/// returns null and the GetValue calls in Highlights fail.
	/// </summary>
	static readonly FieldInfo s_menuIndex = typeof(menuBehaviour).GetField("currentIndex", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo s_stageIndex = typeof(levelSelectTextTemp).GetField("selectedID", BindingFlags.Instance | BindingFlags.NonPublic);
	static readonly FieldInfo s_stageBlocks = typeof(levelSelectTextTemp).GetField("levelSelectBlocks", BindingFlags.Instance | BindingFlags.NonPublic);
	/// <summary>
	/// Keyed by the component's instance id; the value is the text last printed for it.
	/// </summary>
	static Dictionary<int, string> s_texts = new Dictionary<int, string>();
	/// <summary>
	/// Keyed by the menuBehaviour or levelSelectTextTemp itself. Only pages seen open this frame
	/// are kept.
	/// </summary>
	static Dictionary<object, string> s_highlights = new Dictionary<object, string>();
	static Dictionary<string, string> s_prefs = new Dictionary<string, string>();
	static string s_gui = "";
	/// <summary>
	/// -1 makes the first Frame count as a scene change, since the load time it is compared with is
	/// never below zero.
	/// </summary>
	static double s_sceneTime = -1;

	/// <summary>
	/// The frame number is right-aligned in six columns, so frame 42 prints as "    42 scene
	/// MainMenu (1)".
	/// </summary>
	public static void Print(string line) { Output(string.Format("{0,6} {1}", Time.frameCount, line)); }

	// Starts reporting in the world Host.Reset made
	public static void Begin()
	{
		s_texts.Clear(); s_highlights.Clear(); s_prefs.Clear(); s_gui = ""; s_sceneTime = -1;
		Host.Log = s => Print("log  " + s);
		Host.PrefsWritten = Prefs;
	}

	/// <summary>
	/// Host.PrefsWritten calls this with a null key when every pref is deleted, and with a null
	/// value when one key is deleted.
	/// </summary>
	static void Prefs(string key, object value)
	{
		if (key == null) { s_prefs.Clear(); Print("pref all deleted"); return; }
		// Floats print with the invariant culture and at most three decimals: 0.5f gives "0.5", 1f
		// gives "1" and 0.12345f gives "0.123".
		string text = value == null ? "(deleted)" : value is float f ? f.ToString("0.###", CultureInfo.InvariantCulture) : value.ToString();
		if (s_prefs.TryGetValue(key, out string last) && last == text) return;
		s_prefs[key] = text;
		Print("pref " + key + " = " + text);
	}

	// After each frame
	public static void Frame()
	{
		// This is the moment the current level loaded, and it changes only when a new level loads.
		// At time 12.5 with 2.5 since the load it is 10. The 1e-3 tolerance absorbs float
		// rounding.
		double loaded = (double)Time.time - Time.timeSinceLevelLoad;
		if (Math.Abs(loaded - s_sceneTime) > 1e-3)
		{
			s_sceneTime = loaded;
			Print("scene " + Application.loadedLevelName + " (" + Application.loadedLevel + ")");
			s_texts.Clear();
			s_highlights.Clear();
			if (Time.timeSinceLevelLoad == 0f) return;	// built at the end of this frame: its scripts start next frame
		}
		// Menu texts are only read when no object is named LevelManager, which leaves stage frames
		// to StageReport.
		bool stage = GameObject.Find("LevelManager") != null;
		if (!stage) Texts();
		Highlights();
		// All the GUI lines are joined to detect a change, and then every line is printed again,
		// not only the one that changed.
		string gui = string.Join("\n", Host.GUIRecord);
		if (gui != s_gui)
		{
			s_gui = gui;
			foreach (string line in Host.GUIRecord) Print("gui  " + line);
		}
	}

	static void Texts()
	{
		foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType(typeof(TextMesh))) Text(text, text.text);
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel))) Text(label, label.text);
	}

	static void Text(Component c, string text)
	{
		int id = c.GetInstanceID();
		if (s_texts.TryGetValue(id, out string last) && last == text) return;
		s_texts[id] = text;
		// A text first seen empty prints nothing. A text that had a value and becomes empty still
		// prints.
		if (text != "" || last != null) Print("text " + Path(c.transform) + ": \"" + text + "\"");
	}

	static void Highlights()
	{
		HashSet<object> open = new HashSet<object>();
		foreach (menuBehaviour page in UnityEngine.Object.FindObjectsOfType(typeof(menuBehaviour)))
		{
			// A disabled page is left out of the open set, so it is dropped below and prints again
			// when it is re-enabled.
			if (!page.enabled) continue;
			int index = (int)s_menuIndex.GetValue(page);
			string item = index >= 0 && index < page.menuItems.Length ? Label(page.menuItems[index]) : "-";
			open.Add(page);
			Highlight(page, "menu " + page.name + ": " + item);
		}
		foreach (levelSelectTextTemp grid in UnityEngine.Object.FindObjectsOfType(typeof(levelSelectTextTemp)))
		{
			int index = (int)s_stageIndex.GetValue(grid);
			GameObject[] blocks = (GameObject[])s_stageBlocks.GetValue(grid);
			// A null block array, an index out of range or a destroyed block all give "-".
			// Otherwise the block's first TextMesh in children names it.
			string item = blocks != null && index >= 0 && index < blocks.Length && blocks[index] ? Label(blocks[index].GetComponentInChildren<TextMesh>()) : "-";
			open.Add(grid);
			Highlight(grid, "stage grid: " + item);
		}
		// The keys are copied into a list first, because removing entries while enumerating
		// Dictionary.Keys throws.
		foreach (object key in new List<object>(s_highlights.Keys)) if (!open.Contains(key)) s_highlights.Remove(key);
	}

	static void Highlight(object key, string line)
	{
		if (s_highlights.TryGetValue(key, out string last) && last == line) return;
		s_highlights[key] = line;
		Print(line);
	}

	static string Label(Component c)
	{
		TextMesh text = c ? c.GetComponent<TextMesh>() : null;
		// The order is a TextMesh's text, then the component's name, then "-" for a null or
		// destroyed component.
		return text ? "> " + text.text : c ? "> " + c.name : "-";
	}

	static string Path(Transform t)
	{
		// The path is built from the root down, for example
		// "menuManager/options/fullscreen/value".
		return t.parent != null ? Path(t.parent) + "/" + t.name : t.name;
	}
}
