using System;
using UnityEngine;
using XInputDotNetPure;

// Drives the game's start (play/) as a player would: the start's scenes, key and pad presses, the mouse.
static class Drive
{
	// A fresh world with the start's scenes, in scene (its first frames run)
	public static void Boot(string scene)
	{
		Host.Reset();
		Program.RegisterScenes();
		Host.LoadScene(scene);
		Host.Frames(2);
	}

	// From the main menu to the character select as player one on the keyboard (the tutorial already played)
	public static void ToCharacterSelect()
	{
		Boot("MainMenu");
		// Set before the two Returns, so they lead to the character select and not the tutorial.
		PlayerPrefs.SetInt("tutorialPlayed", 1);
		Press(KeyCode.Return);
		Press(KeyCode.Return);
	}

	// A key pressed for one frame, then released for a few
	public static void Press(KeyCode key, int after = 3)
	{
		Host.SetKey(key, true);
		Host.Frame();
		Host.SetKey(key, false);
		Host.Frames(after);
	}

	// XInput pad n (0-3) holding what set sets for one frame, then plugged in and idle for a few
	public static void Pad(int pad, Func<GamePadState, GamePadState> set, int after = 3)
	{
		// Connected on both frames, so letting go of the button reads as a release, not an unplug.
		GamePad.SetState((PlayerIndex)pad, set(new GamePadState { IsConnected = true }));
		Host.Frame();
		GamePad.SetState((PlayerIndex)pad, new GamePadState { IsConnected = true });
		Host.Frames(after);
	}

	public static GamePadState A(GamePadState s) { s.Buttons.A = ButtonState.Pressed; return s; }
	public static GamePadState Down(GamePadState s) { s.DPad.Down = ButtonState.Pressed; return s; }
	public static GamePadState Right(GamePadState s) { s.DPad.Right = ButtonState.Pressed; return s; }

	// The pointer over a scene object, then a click of the left button
	public static void Click(string path, int after = 3)
	{
		// Needs Camera.main, a camera tagged MainCamera, to project the object onto the screen.
		Host.SetMousePosition(Camera.main.WorldToScreenPoint(GameObject.Find(path).transform.position));
		// One frame with the pointer over the object before the button goes down.
		Host.Frame();
		Host.SetMouseButton(0, true);
		Host.Frame();
		Host.SetMouseButton(0, false);
		Host.Frames(after);
	}

	public static T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

	// The item of a menu page drawn with a highlight material (null: none)
	public static string Highlighted(string page)
	{
		menuBehaviour menu = Find<menuBehaviour>(page);
		foreach (selectMenu item in menu.menuItems)
			if (Array.IndexOf(menu.m_materialSelected, item.renderer.sharedMaterial) >= 0) return item.name;
		return null;
	}

	/// <summary>
	/// GameObject.Find only sees active objects, so an inactive one reads as not active.
	/// </summary>
	public static bool Active(string path) { return GameObject.Find(path) != null; }
}
