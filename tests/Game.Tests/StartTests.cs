/*
 * Replays play/sample.input from the main menu one frame per step and records each scene change.
 * It checks the scenes passed through and the settings and player choices the input leaves in
 * PlayerPrefs. It also checks that the stage's score read 0 on entry and is above 0 at the end.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class StartTests
{
	// play/sample.input of the checkout these tests were built from
	static string Sample([CallerFilePath] string here = "")
	{
		// CallerFilePath gives this source file's path; two levels up from its folder, then
		// play/sample.input.
		return Path.Combine(Path.GetDirectoryName(here), "..", "..", "play", "sample.input");
	}

	[Fact]
	public void TheSampleInputTakesTheGameFromTheMainMenuIntoTheStageWhereAKillChangesTheScore()
	{
		Host.Reset();
		Program.RegisterScenes();
		Host.LoadScene("MainMenu");
		List<string> scenes = new List<string> { "MainMenu" };
		string scoreOnEntry = null;
		ScriptedInput.Load(Sample()).Play(() => {
			Host.Frame();
			if (scenes[scenes.Count - 1] != Application.loadedLevelName) scenes.Add(Application.loadedLevelName);
			HUDBehaviour hud = StageScene.HudScript();
			// Play keeps going while there is no HUD or its score is still empty, and the first
			// score seen is recorded as the score on entry.
			if (hud == null || hud.scoreCounter.text == "") return true;
			if (scoreOnEntry == null) scoreOnEntry = hud.scoreCounter.text;
			// Returns true until the score shows anything other than "0", so the replay runs until
			// a kill has scored.
			return hud.scoreCounter.text == "0";
		});

		Assert.Equal(new[] { "MainMenu", "LevelSelect", "level1" }, scenes);
		Assert.Equal(0.85f, PlayerPrefs.GetFloat("volumeSfx"), 4);
		Assert.Equal(0, PlayerPrefs.GetInt("playerCount"));
		Assert.Equal(2, PlayerPrefs.GetInt("p1Avatar"));
		Assert.Equal("0", scoreOnEntry);
		// Commas are stripped because the counter groups its digits.
		Assert.True(int.Parse(StageScene.HudScript().scoreCounter.text.Replace(",", "")) > 0);
		Assert.Empty(Host.Exceptions);
	}
}
