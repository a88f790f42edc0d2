// The game's start: the host's part. Builds scenes from the project's classes and runs frames (see README).
using System;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string scene = "MainMenu";
		int frames = 600;
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			if (args[i] == "--scene") scene = args[i + 1];
			else if (args[i] == "--frames") frames = int.Parse(args[i + 1]);
		}
		Host.Reset();
		Host.Log = s => Console.WriteLine(s);
		Host.LoadScene(scene);
		Host.Frames(frames);
		return 0;
	}
}
