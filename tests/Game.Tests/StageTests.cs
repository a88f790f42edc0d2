using UnityEngine;
using Xunit;

// A stage as the start builds it (play/StageScene.cs): the player's scripted fire kills an enemy of the
// wave, the kill is credited and scored, and the last wave's death clears the stage, saving score and progress.
[Collection("Host")]
public class StageTests
{
	// "level1" with one keg of one wave, placed at (0, 0, 6), and the keyboard-and-mouse player (the GameManager
	// prefab's levelList: the tutorial, level1, then three more stages)
	static void Stage(System.Action<GameObject> extra = null)
	{
		// The host is reset before Register, so the setup lands in a clean host.
		Host.Reset();
		StageScene.Register(new StageSetup {
			waves = new[] { StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(Prefabs.Keg(), 1, 1, 1)) },
			emitterPositions = new[] { new Vector3(0f, 0f, 6f) },
			spawnMethod = spawnMethodType.instant,
			extra = extra,
		});
		StageDrive.Players(new[] { inputType.key_and_joypad }, 0);
	}

	[Fact]
	public void ScriptedFireKillsTheLastEnemyScoresAndClearsTheStage()
	{
		Stage();
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);	// the stage starts: camera, HUD, the avatar's drop

		HUDBehaviour hud = StageScene.HudScript();
		GameObject enemy = GameObject.FindWithTag("enemy");
		Assert.NotNull(enemy);
		Assert.Equal("0", hud.scoreCounter.text);
		// Same loop as StageDrive.ShootDown.
		for (int i = 0; i < 300 && enemy.activeInHierarchy; i++)
		{
			StageDrive.AimAt(enemy.transform.position);
			StageDrive.Fire(true);
			Host.Frame();
		}
		StageDrive.Fire(false);
		Assert.False(enemy.activeInHierarchy);
		// The score is checked after 90 more frames rather than on the kill frame.
		Host.Frames(90);
		Assert.Equal("100", hud.scoreCounter.text);

		Host.Frames(300);	// stage clear: the results and the saved score and progress
		Assert.True(hud.m_stageClearNode.gameObject.activeInHierarchy);
		Assert.Equal("1", hud.scoreSeperate[3].text);
		Assert.True(PlayerPrefs.GetInt("level1Score0") > 100);
		// level1 is entry 1 of the levelList (the tutorial is entry 0), so clearing it makes stage
		// 2 reached, which is the next stage, HIVE DECK.
		Assert.Equal(2, PlayerPrefs.GetInt("stageReached"));
		Assert.Equal("NEXT - HIVE DECK", hud.m_stageClearNext.text);
		Assert.Empty(Host.Exceptions);
	}

	// The stage cleared with the avatar in a narrow east-west gap (a wall 0.6 either side): the camera turns to a clear view
	[Fact]
	public void StageClearTurnsTheCameraToAClearView()
	{
		Stage(level => {
			GameObject wall = new GameObject("gapWall") { layer = Prefabs.LayerWall };
			// With a depth of 1, the wall's near face is at z -6.3 - 0.5 = -6.8. That is 0.6 in
			// front of the avatar, which is placed at z -7.4.
			wall.transform.position = new Vector3(0f, 1f, -6.3f);
			wall.AddComponent<BoxCollider>().size = new Vector3(16f, 2f, 1f);
		});
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(150);
		Transform avatar = StageDrive.Avatar().transform;
		avatar.position = new Vector3(0f, avatar.position.y, -7.4f);
		// The enemy is killed directly, so the clear starts with the avatar still in the gap.
		GameObject.FindWithTag("enemy").SendMessage("Die");
		Host.Frames(400);
		Assert.Equal((int)avatarState.stageClear, StageDrive.Avatar().getCharacterState());
		// The view is flattened to the ground plane. No wall or floor may lie within 1.3 m from
		// eye height toward the camera.
		Vector3 eye = avatar.position + Vector3.up * 0.5f, view = Camera.main.transform.position - avatar.position;
		view.y = 0f;
		Assert.False(Physics.Linecast(eye, eye + view.normalized * 1.3f, (1 << Prefabs.LayerWall) | (1 << Prefabs.LayerFloor)));
		Assert.Empty(Host.Exceptions);
	}

	// A battery collected on a stage that has no time-increase sound still adds its time
	[Fact]
	public void ATimeBonusWithoutItsSoundAddsTime()
	{
		Host.Reset();
		// Removing levelTimeIncrease leaves the stage with no time-increase sound.
		StageDrive.Stage(levelTime: 40f, extra: level => level.GetComponent<LevelManager>().levelTimeIncrease = null);
		float before = StageDrive.Level().getTime();
		StageDrive.Level().collectTime(10f);
		// Compared to 3 decimal places.
		Assert.Equal(before + 10f, StageDrive.Level().getTime(), 3);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ReplayingAnEarlierStageKeepsTheFurthestStageReached()
	{
		Stage();
		PlayerPrefs.SetInt("stageReached", 4);	// level 3 cleared before
		Host.LoadScene(StageScene.NormalName);
		Host.Frames(30);
		GameObject.FindWithTag("enemy").SendMessage("Die");
		Host.Frames(30);
		Assert.True(PlayerPrefs.HasKey("level1Score0"));	// cleared
		// Stays 4 rather than dropping to the 2 that clearing level1 alone gives.
		Assert.Equal(4, PlayerPrefs.GetInt("stageReached"));
		Assert.Empty(Host.Exceptions);
	}
}
