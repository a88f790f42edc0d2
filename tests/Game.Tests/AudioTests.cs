using System.Linq;
using UnityEngine;
using Xunit;

// J16: the stage's layered music (MusicManagerScript and its MusicLayers, driven by LevelManager's intensity) at the
// player's music volume, stopped while the game is paused.
[Collection("Host")]
public class AudioTests
{
	static MusicLayer Layer(string clip, float on, float off)
	{
		return new MusicLayer { m_audio = new[] { Prefabs.Clip(clip) }, m_thresholdOn = on, m_thresholdOff = off, m_fadeTimeOn = 0.5f, m_fadeTimeOff = 1f };
	}

	static AudioSource Source(string clip)
	{
		return Object.FindObjectsOfType<AudioSource>().First(a => a.gameObject.name == "musicLayer" && a.clip.name == clip);
	}

	[Fact]
	public void TheMusicLayersFollowTheIntensity()
	{
		Host.Reset();
		PlayerPrefs.SetFloat("volumeMusic", 0.5f);
		StageDrive.Stage(extra: level => {
			MusicManagerScript music = Prefabs.Obj("musicManager").AddComponent<MusicManagerScript>();
			music.m_layers = new[] { Layer("beat", 0f, -1f), Layer("bass", 0.3f, 0.2f), Layer("lead", 0.9f, 0.6f) };
			level.GetComponent<LevelManager>().m_musicManager = music;
		});
		AudioSource beat = Source("beat"), bass = Source("bass"), lead = Source("lead");
		float full = 0.35f * GameManager.getVolumeMusic();	// LevelManager's music volume at the player's setting
		Assert.Equal(full, beat.volume, 3);
		Assert.Equal(0f, bass.volume);

		Transform keg = StageDrive.Keg(points: 400);
		for (int i = 0; i < 3; i++)
			StageDrive.ShootDown(StageScene.PlaceEnemy(keg, new Vector3(i - 1f, 0f, 6f)));
		Host.Frames(150);
		Assert.Equal(full, bass.volume, 3);	// three quick kills: the bass fades in
		Assert.Equal(0f, lead.volume);

		Host.SetKey(KeyCode.Escape, true);
		Host.Frame();
		Host.SetKey(KeyCode.Escape, false);
		Assert.Equal(0f, beat.pitch);	// paused
		Assert.True(AudioController.IsCategoryPaused("Music"));
		StageScene.HudScript().togglePauseMenu(inputType.key_and_joypad);
		Assert.Equal(1f, beat.pitch);

		Host.Frames(900);	// calm again: the bass fades out, the beat stays
		Assert.Equal(0f, bass.volume);
		Assert.Equal(full, beat.volume, 3);
		Assert.Empty(Host.Exceptions);
	}
}
