using System.Linq;
using UnityEngine;
using Xunit;

// The stage's layered music (its MusicManagerScript and MusicLayers, driven by LevelManager's intensity) at the
// player's music volume, stopped while the game is paused; the settings' volumes on what plays through AudioController.
[Collection("Host")]
public class AudioTests
{
	/// <summary>
	/// First throws when no music layer plays that clip, so a renamed layer or clip fails here
	/// rather than at an assert.
	/// </summary>
	static AudioSource Source(string clip)
	{
		return Object.FindObjectsOfType<AudioSource>().First(a => a.gameObject.name == "musicLayer" && a.clip.name == clip);
	}

	[Fact]
	public void TheMusicLayersFollowTheIntensity()
	{
		Host.Reset();
		PlayerPrefs.SetFloat("volumeMusic", 0.5f);
		StageDrive.Stage();
		AudioSource beat = Source("beat"), bass = Source("bass"), lead = Source("lead");
		float full = 0.35f * GameManager.getVolumeMusic();	// LevelManager's music volume at the player's setting
		Assert.Equal(full, beat.volume, 3);
		Assert.Equal(0f, bass.volume);

		Transform keg = StageDrive.Keg(points: 400);
		for (int i = 0; i < 3; i++)
			StageDrive.ShootDown(StageDrive.PlaceEnemy(keg, new Vector3(i - 1f, 0f, 6f)));
		// Gives the bass time to reach full volume after the kills.
		Host.Frames(150);
		Assert.Equal(full, bass.volume, 3);	// three quick kills: the bass fades in
		Assert.Equal(0f, lead.volume);

		// Escape is held for exactly one frame, then released, so it counts as one press; the
		// pause is checked on the frame it was pressed.
		Host.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Host.SetKey(KeyCode.Escape, false);
		Assert.Equal(0f, beat.pitch);	// paused
		Assert.True(AudioController.IsCategoryPaused("Music"));
		// The pause is lifted through the HUD's own toggle, not a second Escape press.
		StageScene.HudScript().togglePauseMenu(inputType.key_and_joypad);
		Assert.Equal(1f, beat.pitch);

		Host.Frames(900);	// calm again: the bass fades out, the beat stays
		Assert.Equal(0f, bass.volume);
		Assert.Equal(full, beat.volume, 3);
		Assert.Empty(Host.Exceptions);
	}

	// A stage with one music track: a kill that lifts the intensity past both thresholds keeps that track playing
	[Fact]
	public void IntensityMusicWithOneTrackKeepsItsTrack()
	{
		Host.Reset();
		// The hook runs before the stage starts and leaves the level a single music track.
		StageDrive.Stage(extra: level => level.GetComponent<LevelManager>().m_musicLevels = new[] { "MusicStage" });
		StageDrive.ShootDown(StageDrive.PlaceEnemy(StageDrive.Keg(points: 4000), new Vector3(0f, 0f, 4f)));
		Host.Frames(10);
		Assert.Equal("MusicStage", AudioController.GetCurrentMusic().audioID);
		Assert.Empty(Host.Exceptions);
	}

	// The stage's music ("Music Stage" under "Music") and a keg's death sound ("SFX") at the volumes of the settings
	[Fact]
	public void TheSettingsVolumesReachTheSoundsTheGamePlays()
	{
		Host.Reset();
		PlayerPrefs.SetFloat("volumeSfx", 0.4f);
		PlayerPrefs.SetFloat("volumeMusic", 0.5f);
		StageDrive.Stage();
		// The stage track plays at the music setting itself (0.5), without the 0.35 factor the
		// layers get.
		Assert.Equal(0.5f, AudioController.GetCurrentMusic().audio.volume, 3);
		StageDrive.ShootDown(StageDrive.PlaceEnemy(StageDrive.Keg(), new Vector3(0f, 0f, 4f)));
		// The death sound is looked up by its audio ID; First throws if the kill played no such
		// sound.
		Assert.Equal(0.4f, Object.FindObjectsOfType<AudioObject>().First(a => a.audioID == "EnemyDeathGeneric").audio.volume, 3);
	}
}
