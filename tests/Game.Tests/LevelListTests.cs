/*
 * Builds a levelList from a prefab with six fixed entries and checks which scene getNextLevel
 * gives after a named scene. Empty entries are passed over, and the whitebox entry is passed over
 * too when whitebox is not allowed. The tutorial and the last entry lead to LevelSelect. A boss
 * leads there only while a character unlock is pending and not yet granted.
 */
using UnityEngine;
using Xunit;

[Collection("Host")]
public class LevelListTests
{
	/// <summary>
	/// Resets the Host on each call, so every list lives in a fresh world.
	/// </summary>
	static levelList MakeList(bool allowWhitebox)
	{
		Host.Reset();
		// The entries are set inside the prefab builder, and the tests query the instantiated
		// copy, not the prefab itself.
		GameObject prefab = Host.Prefab(() => {
			GameObject go = new GameObject("GameManager");
			levelList list = go.AddComponent<levelList>();
			list.m_allowWhitebox = allowWhitebox;
			list.m_mainLevels = new levelEntry[] {
				new levelEntry { m_name = "Tutorial", m_scene = "tutorial", m_type = levelType.tutorial },
				new levelEntry { m_name = "One", m_scene = "level1", m_type = levelType.normal },
				new levelEntry { m_name = "", m_scene = "", m_type = levelType.normal },
				new levelEntry { m_name = "Box", m_scene = "whitebox_test", m_type = levelType.whitebox },
				new levelEntry { m_name = "Boss", m_scene = "boss1", m_type = levelType.boss },
				new levelEntry { m_name = "Two", m_scene = "level2", m_type = levelType.normal },
			};
			return go;
		});
		return ((GameObject)Object.Instantiate(prefab)).GetComponent<levelList>();
	}

	[Fact]
	public void NextLevelSkipsEmptyAndHiddenWhiteboxEntries()
	{
		// After level1 comes the empty entry, which is skipped, then whitebox_test; with whitebox
		// off that entry is skipped as well and boss1 follows.
		Assert.Equal("whitebox_test", MakeList(true).getNextLevel("level1"));
		Assert.Equal("boss1", MakeList(false).getNextLevel("level1"));
	}

	[Fact]
	public void LevelSelectAfterTutorialAndAtTheEnd()
	{
		levelList list = MakeList(true);
		Assert.Equal("LevelSelect", list.getNextLevel("tutorial"));
		Assert.Equal("LevelSelect", list.getNextLevel("level2"));
	}

	[Fact]
	public void BossGoesToLevelSelectOnlyWhileAnUnlockIsPending()
	{
		levelList list = MakeList(true);
		// With no unlock pending, boss1 simply continues to level2; with unlockCharacterPending
		// set and unlockCharacter not set, it goes to LevelSelect; once unlockCharacter is set it
		// is back to level2.
		Assert.Equal("level2", list.getNextLevel("boss1"));
		PlayerPrefs.SetInt("unlockCharacterPending", 1);
		Assert.Equal("LevelSelect", list.getNextLevel("boss1"));
		PlayerPrefs.SetInt("unlockCharacter", 1);
		Assert.Equal("level2", list.getNextLevel("boss1"));
	}
}
