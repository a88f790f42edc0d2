/*
 * Each test builds a stage through StageDrive, shoots down one keg that stands still and has a set
 * drop count, then walks the avatar onto what fell and checks the effect. With 10 drops the kill
 * leaves volts, and with only 30 s on the clock a battery as well. With 30 drops at the default 60
 * s it leaves a powerup and no battery.
 */
using UnityEngine;
using Xunit;

// The items a kill drops (itemSpawnBehaviour) and what collecting them does: volts rank the avatar up
// (VoltBehaviour), a battery adds time when time runs low, a powerup gives its effect (powerupBehaviour).
[Collection("Host")]
public class PickupTests
{
	[Fact]
	public void VoltsDroppedByAKillRankTheAvatarUp()
	{
		Host.Reset();
		StageDrive.Stage();
		cactus_behaviour avatar = StageDrive.Avatar();
		// The keg is set to drop 10 and sits 3 units ahead; the test expects exactly 10 volt
		// objects after the kill.
		GameObject keg = StageDrive.PlaceEnemy(StageDrive.Keg(drops: 10), new Vector3(0f, 0f, 3f));
		StageDrive.ShootDown(keg);
		Assert.Equal(10, GameObject.FindGameObjectsWithTag("volt").Length);
		Assert.Equal(0, avatar.getRankLevel());

		Host.Frames(60);
		StageDrive.WalkTo(avatar.transform, keg.transform.position);
		Host.Frames(60);
		Assert.Empty(GameObject.FindGameObjectsWithTag("volt"));
		// Collecting all 10 volts takes the avatar from rank 0 to rank 1.
		Assert.Equal(1, avatar.getRankLevel());
		nodeType panel = StageScene.HudScript().node[0];
		Assert.True(panel.meterRankBack.renderer.enabled);
		// At rank 1 the HUD meter's mask texture is offset by 2 × 0.333 = 0.666, checked to 3
		// places.
		Assert.Equal(2f * 0.333f, panel.meterLevel.renderer.material.GetTextureOffset("_MaskTex").x, 3);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ABatteryDropsWhenTimeRunsLowAndAddsTime()
	{
		Host.Reset();
		// A 30 s stage makes time low enough for the kill to drop a battery.
		StageDrive.Stage(levelTime: 30f);
		cactus_behaviour avatar = StageDrive.Avatar();
		GameObject keg = StageDrive.PlaceEnemy(StageDrive.Keg(drops: 10), new Vector3(0f, 0f, 3f));
		StageDrive.ShootDown(keg);
		GameObject battery = GameObject.FindWithTag("time");
		Assert.NotNull(battery);

		LevelManager level = StageDrive.Level();
		Host.Frames(60);
		float before = level.getTime();
		StageDrive.WalkTo(avatar.transform, battery.transform.position);
		Host.Frames(30);
		Assert.True(battery.GetComponent<VoltBehaviour>().getActive());	// collected
		// Time is read after the 60 frames of waiting, so the 5 s margin counts only the battery's
		// bonus.
		Assert.True(level.getTime() > before + 5f, "time " + before + " -> " + level.getTime());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void APowerupDroppedByAKillGivesItsEffect()
	{
		Host.Reset();
		StageDrive.Stage();
		cactus_behaviour avatar = StageDrive.Avatar();
		GameObject keg = StageDrive.PlaceEnemy(StageDrive.Keg(drops: 30), new Vector3(0f, 0f, 3f));
		StageDrive.ShootDown(keg);
		GameObject powerup = GameObject.FindWithTag("powerup");
		Assert.NotNull(powerup);
		// At the default 60 s, 30 drops give a powerup but no battery.
		Assert.Null(GameObject.FindWithTag("time"));

		Host.Frames(100);	// it opens: the run's fixed seed makes it the options powerup
		Assert.Equal(indicatorTypes.powerupOption, powerup.GetComponent<indicatorBehaviour>().indicatorType);
		StageDrive.WalkTo(avatar.transform, powerup.transform.position);
		Host.Frames(10);
		Assert.True(powerup.GetComponent<powerupBehaviour>().getCollected());
		Host.Frames(80);
		Assert.Equal(2, Object.FindObjectsOfType<optionBehaviour>().Length);	// options: one at each side
		Assert.Empty(Host.Exceptions);
	}
}
