using UnityEngine;
using Xunit;

// A stage as the start builds it (play/StageScene.cs): the player's scripted fire kills an enemy of the
// wave, the kill is credited and scored, and the last wave's death clears the stage, saving score and progress.
[Collection("Host")]
public class StageTests
{
	[Fact]
	public void ScriptedFireKillsTheLastEnemyScoresAndClearsTheStage()
	{
		Host.Reset();
		Transform keg = Prefabs.Keg();
		StageScene.Register(new StageSetup {
			waves = new[] { StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(keg, 1, 1, 1)) },
			emitterPositions = new[] { new Vector3(0f, 0f, 6f) },
			spawnMethod = spawnMethodType.instant,
			minSpawnDistance = 0f,
		});
		StageDrive.Players(new[] { inputType.key_and_joypad }, 0);
		levelList levels = GameManager.Script().GetComponent<levelList>();
		levels.m_mainLevels = new[] { levels.m_mainLevels[0], levels.m_mainLevels[1], new levelEntry { m_name = "Two", m_scene = "level2", m_type = levelType.normal } };
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);	// the stage starts: camera, HUD, the avatar's drop

		HUDBehaviour hud = StageScene.HudScript();
		GameObject enemy = GameObject.FindWithTag("enemy");
		Assert.NotNull(enemy);
		Assert.Equal("0", hud.scoreCounter.text);
		for (int i = 0; i < 300 && enemy.activeInHierarchy; i++)
		{
			StageDrive.AimAt(enemy.transform.position);
			StageDrive.Fire(true);
			Host.Frame();
		}
		StageDrive.Fire(false);
		Assert.False(enemy.activeInHierarchy);
		Host.Frames(90);
		Assert.Equal("100", hud.scoreCounter.text);

		Host.Frames(300);	// stage clear: the results and the saved score and progress
		Assert.True(hud.m_stageClearNode.gameObject.activeInHierarchy);
		Assert.Equal("1", hud.scoreSeperate[3].text);
		Assert.True(PlayerPrefs.GetInt("level1Score0") > 100);
		Assert.Equal(2, PlayerPrefs.GetInt("stageReached"));
		Assert.Equal("NEXT - TWO", hud.m_stageClearNext.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ReplayingAnEarlierStageKeepsTheFurthestStageReached()
	{
		Host.Reset();
		Transform keg = Prefabs.Keg();
		StageScene.Register(new StageSetup {
			waves = new[] { StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(keg, 1, 1, 1)) },
			emitterPositions = new[] { new Vector3(0f, 0f, 6f) },
			spawnMethod = spawnMethodType.instant,
		});
		StageDrive.Players(new[] { inputType.key_and_joypad }, 0);
		levelList levels = GameManager.Script().GetComponent<levelList>();
		levels.m_mainLevels = new[] { levels.m_mainLevels[0], levels.m_mainLevels[1], new levelEntry { m_name = "Two", m_scene = "level2", m_type = levelType.normal },
			new levelEntry { m_name = "Three", m_scene = "level3", m_type = levelType.normal }, new levelEntry { m_name = "Four", m_scene = "level4", m_type = levelType.normal } };
		PlayerPrefs.SetInt("stageReached", 4);	// level 3 cleared before
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(30);
		GameObject.FindWithTag("enemy").SendMessage("Die");
		Host.Frames(30);
		Assert.True(PlayerPrefs.HasKey("level1Score0"));	// cleared
		Assert.Equal(4, PlayerPrefs.GetInt("stageReached"));
		Assert.Empty(Host.Exceptions);
	}
}
