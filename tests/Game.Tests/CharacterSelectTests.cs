/*
 * Tests for the character-select and weapon-select screens. The Drive helpers feed keyboard, pad
 * and mouse input one frame at a time. Each test then checks what the screens leave behind: the
 * input device GameManager gives each player, the avatar and weapon ids stored in PlayerPrefs, the
 * preview labels and models, and which menu is active.
 */
using UnityEngine;
using XInputDotNetPure;
using Xunit;

/// <summary>
/// In xUnit, tests in the same named collection never run in parallel, so these tests and the other
/// "Host" classes take turns using the static Host.
/// </summary>
[Collection("Host")]
public class CharacterSelectTests
{
	/// <summary>
	/// The tests read index 0 of this array as player one's holder and index 1 as player two's.
	/// </summary>
	static characterSelectHolderScript[] Holders()
	{
		return GameObject.Find("characterSelect").GetComponentsInChildren<characterSelectHolderScript>();
	}

	[Fact]
	public void TwoPlayersJoinOnTwoDevicesPickDifferentAvatarsReadyAndLevelSelectOpens()
	{
		// Player one is on the keyboard, so the pad's A press on the next line adds a second
		// player on device 0.
		Drive.ToCharacterSelect();		// player one on the keyboard
		Drive.Pad(0, Drive.A);			// joins as player two
		Drive.Pad(0, Drive.Right);
		Drive.Press(KeyCode.Return);	// player one ready on cactus
		// Player two readies only after player one has taken cactus, so the two end up on
		// different avatars: 0 and 1.
		Drive.Pad(0, Drive.A, 30);
		Assert.True(Drive.Active("characterSelect"));

		Host.Frames(40);
		Assert.Equal(new[] { inputType.keyboard, inputType.joypadX0 }, new[] { GameManager.Script().getPlayerInput(0), GameManager.Script().getPlayerInput(1) });
		Assert.Equal(0, PlayerPrefs.GetInt("p1Avatar"));
		Assert.Equal(1, PlayerPrefs.GetInt("p2Avatar"));
		Assert.Equal(1, PlayerPrefs.GetInt("playerCount"));
		Assert.True(Drive.Active("levelSelect"));
		Assert.False(Drive.Active("characterSelect"));
		Assert.Empty(Host.Exceptions);
	}

	// A pad that joins rumbles (InputManager.AddVibration through PadVibrate), the rumble fades out, and the
	// vibration setting turns it off
	[Fact]
	public void AJoiningPadRumblesUnlessVibrationIsOff()
	{
		// AddVibration sets the rumble above 0.2 one frame after the join, and it has died down to
		// zero 15 frames later.
		Drive.ToCharacterSelect();
		Drive.Pad(0, Drive.A, 1);
		Assert.True(GamePad.GetVibration(PlayerIndex.One).left > 0.2f);
		Host.Frames(15);
		Assert.Equal(0f, GamePad.GetVibration(PlayerIndex.One).left);

		// The screen is entered again before the vibration setting is turned off, so this join is
		// a fresh one.
		Drive.ToCharacterSelect();
		GameManager.setSetting(menuOptionsType.vibration, 0);
		Drive.Pad(0, Drive.A, 1);
		Assert.Equal(0f, GamePad.GetVibration(PlayerIndex.One).left);
	}

	[Fact]
	public void AnAvatarReadiedByOnePlayerMovesTheOtherPlayersPreviewOn()
	{
		Drive.ToCharacterSelect();
		Drive.Pad(0, Drive.A);
		// Player one readies while both players show cactus. Player two's preview moves on to
		// avatar 1 (AGAVE), but p2Avatar stays -1 because player two has not readied.
		Drive.Press(KeyCode.Return, 30);	// both show cactus: player one takes it

		Assert.Equal(new[] { 0, 1 }, new[] { Holders()[0].GetAvatar(), Holders()[1].GetAvatar() });
		Assert.Equal("AGAVE", Holders()[1].m_nameLabel.text);
		Assert.Equal(-1, PlayerPrefs.GetInt("p2Avatar"));
	}

	[Fact]
	public void ClickingAWeaponIconStoresTheWeaponAndThePreviewFollows()
	{
		Drive.Boot("WeaponSelect");
		Transform attach = GameObject.Find("weaponSetup1").GetComponentInChildren<characterSelectBehaviour>().weaponAttach1;
		Transform before = attach.GetChild(0);
		Drive.Click("weaponSetup1/primaryIcon1", 40);

		Assert.Equal(1, PlayerPrefs.GetInt("p1PrimaryWeapon"));
		Assert.Equal("weapon_blaster", Drive.Find<TextMesh>("weaponSetup1/primaryText").text);
		// A destroyed UnityEngine.Object converts to false, so this checks that the old weapon
		// preview was destroyed when the new one was attached.
		Assert.False(before);
		Assert.Equal(1, attach.childCount);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DebugUnlockButtonUnlocksThePendingCharacter()
	{
		Drive.ToCharacterSelect();
		Drive.Press(KeyCode.BackQuote);
		Host.ClickGUI("unlock");
		Host.Frames(60);

		Assert.Equal(1, PlayerPrefs.GetInt("unlockCharacter"));
		Assert.Equal("OCOTILLO", Holders()[0].m_nameLabel.text);
		Assert.Empty(Host.Exceptions);
	}
}
