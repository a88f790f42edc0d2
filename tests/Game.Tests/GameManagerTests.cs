/*
 * Checks GameManager's static and instance services through the Host: the loader with saved
 * display settings across a level change, the sound-effects volume, per-stage best scores and
 * marks, and avatar cycling. Each test starts from Host.Reset, either directly or through
 * Drive.Boot.
 */
using System;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class GameManagerTests
{
	[Fact]
	public void LoaderMakesOneGameManagerAcrossALevelLoadAndAppliesTheSavedSettings()
	{
		Host.Reset();
		PlayerPrefs.SetInt("settingFullscreen", 1);
		PlayerPrefs.SetInt("settingResolution", 1);
		PlayerPrefs.SetInt("settingQuality", 2);
		PlayerPrefs.SetInt("settingVsync", 0);
		Program.RegisterScenes();
		Host.LoadScene("MainMenu");
		Host.Frames(2);
		Application.LoadLevel("LevelSelect");
		Host.Frames(2);

		// Counting clones among the scene roots after LoadLevel shows the loader left exactly one
		// instance, not one per scene.
		Assert.Single(Array.FindAll(Host.SceneRoots(), g => g.name == "GameManager(Clone)"));
		Assert.Equal("gamemanager", GameManager.Script().gameObject.tag);
		Assert.Equal(1024, Screen.width);
		Assert.Equal(768, Screen.height);
		Assert.False(Screen.fullScreen);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(0, QualitySettings.vSyncCount);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void VolumeControlChangeIsWhatGetVolumeSFXGives()
	{
		Drive.Boot("MainMenu");
		Drive.Press(KeyCode.Return);
		Drive.Click("menuManager/main/options");
		Drive.Click("menuManager/options/sound effects");
		Drive.Press(KeyCode.RightArrow);

		Assert.Equal(0.85f, PlayerPrefs.GetFloat("volumeSfx"), 4);
		// The stored value is 0.85, but getVolumeSFX gives its square, 0.7225, and the menu's
		// AudioSource is expected to use that squared value.
		Assert.Equal(0.85f * 0.85f, GameManager.getVolumeSFX(), 4);
		Assert.Equal(GameManager.getVolumeSFX(), Drive.Find<AudioSource>("menuManager/options/sound effects/volume").volume, 4);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SetScoreKeepsTheBestMarkPerStageAndPlayerCount()
	{
		Host.Reset();
		GameManager.setScore("level1", 0, 5000, 2);
		GameManager.setScore("level1", 0, 3000, 1);
		Assert.Equal(5000, GameManager.getScore("level1", 0));
		Assert.Equal(2, PlayerPrefs.GetInt("level1Mark0"));
		// Score and mark are kept separately: 4000 does not replace 5000, yet mark 3 replaces mark
		// 2.
		GameManager.setScore("level1", 0, 4000, 3);	// a better mark on a lower score
		GameManager.setScore("level1", 1, 1000, 0);

		Assert.Equal(5000, GameManager.getScore("level1", 0));
		Assert.Equal(3, PlayerPrefs.GetInt("level1Mark0"));
		Assert.Equal(1000, GameManager.getScore("level1", 1));
		Assert.Equal(0, PlayerPrefs.GetInt("level1Mark1"));
		// A stage with no saved score reads as 0.
		Assert.Equal(0, GameManager.getScore("tutorial", 0));
	}

	[Fact]
	public void NextAvatarSkipsALockedAndATakenAvatar()
	{
		Drive.Boot("MainMenu");
		GameManager game = GameManager.Script();
		game.setPlayerInput(0, inputType.keyboard);
		game.setPlayerAvatar(0, 1);
		game.setPlayerInput(1, inputType.joypadX0);

		// Starting from avatar 1, which player one holds, cycling forward skips it and returns 2.
		// Cycling backward from 0 wraps around to 3.
		Assert.Equal(2, game.getNextAvatar(0, 1));	// 1 is player one's
		Assert.Equal(0, game.getNextAvatar(3, 1));	// 4 is locked until the first unlock
		Assert.Equal(3, game.getNextAvatar(0, -1));
		PlayerPrefs.SetInt("unlockCharacter", 1);
		Assert.Equal(4, game.getNextAvatar(3, 1));
	}
}
