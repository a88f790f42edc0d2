// The game's start: the host's part. Builds scenes from the project's classes and runs frames with scripted input,
// printing what the game did (see README, "Start").
//   --scene NAME   the scene to start in (MainMenu; Intro is scene 0, the boot)
//   --frames N     stop after N frames (default: the input file's frames, else 600)
//   --input FILE   scripted input (play/ScriptedInput.cs)
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "MainMenu", inputFile = null;
		int frames = -1;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--scene") scene = args[i + 1];
			else if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
			else if (args[i] == "--input") inputFile = args[i + 1];
			else { Console.Error.WriteLine("unknown option " + args[i]); return 2; }
		}
		ScriptedInput input = inputFile != null ? ScriptedInput.Load(inputFile) : ScriptedInput.Parse("");
		if (frames < 0) frames = inputFile != null ? input.Frames : 600;
		Host.Reset();
		GameReport.Begin();
		RegisterScenes();
		Host.LoadScene(scene);
		input.Play(Frame, frames);
		GameReport.Print("end: " + Time.frameCount + " frames, " + Host.Exceptions.Count + " script exceptions" + (Host.QuitRequested ? ", quit" : ""));
		return 0;
	}

	// Every scene the start builds; registration order is the scene index
	public static void RegisterScenes()
	{
		MenuScenes.Register();
		StageScene.GameManagerPrefabSource = GameManagerPrefab.Get;
		StageScene.Register();
	}

	// One frame and its report; false once the game quit
	public static bool Frame()
	{
		Host.Frame();
		GameReport.Frame();
		StageReport.Frame();
		return !Host.QuitRequested;
	}
}
