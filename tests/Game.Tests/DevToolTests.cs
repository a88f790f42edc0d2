/*
 * Runs the developer tools (debug panel, unlock editor, play-log viewer, DebugScript panel) inside
 * the simulated Host. Each test resets the Host, builds a scene or object, steps frames, drives
 * keys or immediate-mode GUI clicks, and then checks the game state. Every test ends by asserting
 * that no exception was raised during those frames. The StatsBoard helper writes log files into a
 * temporary folder and makes that folder the current directory only while the viewer is built and
 * driven. DataFile finds the sample logs beside this source file.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The developer tools.
[Collection("Host")]
public class DevToolTests
{
	[Fact]
	public void DebugPanelSlowsTime()
	{
		Host.Reset();
		MenuScenes.Register();
		Host.LoadScene("LevelSelect");
		Host.Frames(5);
		// The back-quote key is held for exactly one frame before the panel is clicked. The later
		// GUIRecord check confirms that the button's label flips from "Slow Mo Off" to "Slow Mo
		// On" once time runs at 0.25.
		Host.SetKey(KeyCode.BackQuote, true); Host.Frame(); Host.SetKey(KeyCode.BackQuote, false);
		Host.ClickGUI("Slow Mo Off"); Host.Frames(2);
		Assert.Equal(0.25f, Time.timeScale);
		Assert.Contains("Button \"Slow Mo On\"", Host.GUIRecord);
		Host.ClickGUI("Slow Mo On"); Host.Frame();
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void UnlockEditorSavesAndLoadsItsSettings()
	{
		Host.Reset();
		unlockBehaviour editor = null;
		// The component is captured inside the Build callback so its fields can be read after the
		// GUI changes them.
		Host.Build(() => editor = GimmickScenes.Obj("unlock").AddComponent<unlockBehaviour>());
		Host.Frame();
		Host.SetGUIValue("enemy factor", 1.5f);
		Host.SetGUIValue("stage reached", 7f);
		Host.Frame();
		Host.ClickGUI("save settings"); Host.Frame();
		// The third argument is the decimal precision, so the float read back from PlayerPrefs
		// only has to match to three places.
		Assert.Equal(1.5f, PlayerPrefs.GetFloat("enemyFactor"), 3);
		Assert.Equal(7, PlayerPrefs.GetInt("stageReached"));
		Host.ClickGUI("default settings"); Host.Frame();
		// "default settings" resets the live field to 0 while the saved prefs still hold 7, so the
		// later load must read 7 and 1.5 back from them.
		Assert.Equal(0, editor.stageReached);
		Host.ClickGUI("load settings"); Host.Frame();
		Assert.Equal(7, editor.stageReached);
		Assert.Equal(1.5f, editor.enemyFactor, 3);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// CallerFilePath fills in this source file's compile-time path, so the Data folder resolves
	/// beside it whatever the working directory is.
	/// </summary>
	static string DataFile(string name, [CallerFilePath] string here = "") { return Path.Combine(Path.GetDirectoryName(here), "Data", name); }

	// The play-log viewer started in a folder that holds these logs (name, text, name, text...), then `then` run there
	static statsBehaviour StatsBoard(Action then, params string[] logs)
	{
		Host.Reset();
		string dir = Directory.CreateTempSubdirectory("playlogs").FullName, old = Environment.CurrentDirectory;
		// Arguments come in pairs, a name at i and its text at i+1. ("level1.txt", text) writes
		// one file; with no arguments the folder stays empty.
		for (int i = 0; i < logs.Length; i += 2) File.WriteAllText(Path.Combine(dir, logs[i]), logs[i + 1]);
		statsBehaviour stats = null;
		try
		{
			// Building the board, its first frame and `then` all run while the temp folder is
			// current. The finally restores the old directory and deletes the folder with its
			// files even if a step throws.
			Environment.CurrentDirectory = dir;
			Host.Build(() => stats = GimmickScenes.StatsBoard());
			Host.Frame();
			then();
		}
		finally { Environment.CurrentDirectory = old; Directory.Delete(dir, true); }
		// The component is returned after the folder is gone, and the assertions only read what it
		// already loaded.
		return stats;
	}

	[Fact]
	public void StatsViewerReadsAPlayLogAndDrawsItsGraph()
	{
		statsBehaviour stats = StatsBoard(() => { }, "level1.txt", File.ReadAllText(DataFile("level1.txt")));
		Assert.Equal("level1", stats.titleText.text);
		Assert.Equal("2013-05-01 10:00", stats.dateText.text);
		LineRenderer counter = stats.statLine[0], score = stats.statLine[3];
		Assert.Equal(3, counter.positionCount);
		Assert.Equal(new Vector3(30f, 40f * 100f / 60f, 0f), counter.GetPosition(2));
		Assert.Equal(100f, score.GetPosition(2).y, 3);
		Assert.Equal("0:30", stats.clearTimeText.text);
		Assert.Equal(3, stats.verticalLine.particleCount);	// waves 1 and 2 begin, the clear time
		Assert.Equal("weapon_blaster_icon", stats.iconPrimary[0].material.GetTexture("_MainTex").name);
		Assert.Contains("Button \"2013-05-01 10:00\"", Host.GUIRecord);
		Assert.Empty(Host.Exceptions);
	}

	// No play log at all, then a log without a whole session: nothing to draw, and the arrow keys change nothing
	[Fact]
	public void StatsViewerWithNoLogOrNoSessionKeepsRunning()
	{
		Action arrows = () => {
			foreach (KeyCode key in new[] { KeyCode.LeftArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.UpArrow })
			{
				Host.SetKey(key, true); Host.Frame(); Host.SetKey(key, false); Host.Frame();
			}
		};
		// With no logs passed, the viewer starts on an empty folder.
		StatsBoard(arrows);
		Assert.Empty(Host.Exceptions);
		// A file holding only a bare header line still supplies the title from its file name.
		Assert.Equal("level1", StatsBoard(arrows, "level1.txt", "LEVEL START\n").titleText.text);
		Assert.Empty(Host.Exceptions);
	}

	// A session whose clear line follows its header, with no stats row, is left out; the whole one after it is drawn
	[Fact]
	public void StatsViewerLeavesOutASessionWithoutStats()
	{
		// This session has a header, a column row and then a TIME OUT line, with no stats row in
		// between. The later session's date must therefore be the one shown.
		string empty = "LEVEL START\t2013-04-30 09:00\t1\t0\ngameTime\tcounter\tpoints\tenemies\twave\tscore\nTIME OUT\t0\n";
		statsBehaviour stats = StatsBoard(() => { }, "level1.txt", empty + File.ReadAllText(DataFile("level1.txt")));
		Assert.Equal("2013-05-01 10:00", stats.dateText.text);
		Assert.Empty(Host.Exceptions);
	}

	// DebugScript's panel in a dev scene: the stage with the prototype's cactus-tracking camera on "Main Camera"
	[Fact]
	public void DebugScriptClearsTheStageAndGoesToTheMenu()
	{
		Host.Reset();
		MenuScenes.Register();
		CameraCactusTrack track = null;
		StageDrive.Stage(extra: level => {
			track = GameObject.Find("Main Camera").AddComponent<CameraCactusTrack>();
			GimmickScenes.Obj("debug").AddComponent<DebugScript>();
		});
		// 90 frames are run between the click and the state check.
		Host.ClickGUI("Stage Clear"); Host.Frames(90);
		Assert.Equal((int)avatarState.stageClear, StageDrive.Avatar().getCharacterState());
		Assert.Equal(1.5f, track.height);
		Host.ClickGUI("Menu"); Host.Frames(2);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}
}
