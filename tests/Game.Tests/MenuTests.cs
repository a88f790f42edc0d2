/*
 * Drives the main menu through Drive, using key presses, pad buttons and clicks on object paths
 * under menuManager, and checks the results. It covers how the highlight moves and which device
 * the title binds to, and what InputManager.PollForInput reports frame by frame. It also checks
 * that options keep applied changes, drop unapplied ones and restore defaults. Further tests cover
 * the campaign's tutorial prompt, a hand-built page whose back item is apart from its items, the
 * older levelSelectText grid, and quitting through the demoQuit scene.
 */
using System.Collections.Generic;
using UnityEngine;
using XInputDotNetPure;
using Xunit;

[Collection("Host")]
public class MenuTests
{
	[Fact]
	public void MenuHighlightMovesDownOnTheKeyboardAndOnAPadAndAdvanceRunsTheItem()
	{
		Drive.Boot("MainMenu");
		// The first Return leaves the title screen, and the highlight then starts on campaign.
		Drive.Press(KeyCode.Return);	// title, on the keyboard
		Assert.Equal("campaign", Drive.Highlighted("menuManager/main"));
		Drive.Press(KeyCode.DownArrow);
		Assert.Equal("options", Drive.Highlighted("menuManager/main"));
		Drive.Press(KeyCode.Return);
		Assert.True(Drive.Active("menuManager/options"));
		Assert.False(Drive.Active("menuManager/main"));

		Drive.Boot("MainMenu");
		// Pressing A on pad 0 at the title binds player 0 to joypadX0.
		Drive.Pad(0, Drive.A);			// title, on a pad: the menus follow that pad only
		Assert.Equal(inputType.joypadX0, GameManager.Script().getPlayerInput(0));
		Drive.Pad(0, Drive.Down);
		// The pad's Down followed by a keyboard Down leaves the highlight only one step down, on
		// options, so the keyboard press is ignored once a pad has taken the title.
		Drive.Press(KeyCode.DownArrow);
		Assert.Equal("options", Drive.Highlighted("menuManager/main"));
		Drive.Pad(0, Drive.A);
		Assert.True(Drive.Active("menuManager/options"));
		Assert.Empty(Host.Exceptions);
	}

	class Poller : MonoBehaviour
	{
		/// <summary>
		/// When false, the keyboard is left out of the poll.
		/// </summary>
		public bool keyboard = true;
		public List<inputType> seen = new List<inputType>();
		/// <summary>
		/// Adds one PollForInput result per frame, so seen is a frame-by-frame record of the
		/// detected device.
		/// </summary>
		void Update() { seen.Add(InputManager.PollForInput(keyboard)); }
	}

	[Fact]
	public void PollForInputReturnsTheDeviceThatPressedAButtonAndNoneWhenNothingDid()
	{
		Host.Reset();
		Poller poller = new GameObject("poller").AddComponent<Poller>();
		// The first frame with nothing pressed gives the leading none.
		Host.Frame();
		Drive.Press(KeyCode.Return, 1);
		Drive.Pad(1, Drive.A, 1);
		Drive.Press(KeyCode.Joystick3Button2, 1);
		poller.keyboard = false;
		Drive.Press(KeyCode.Return, 1);

		// Each press adds two entries, the pressed frame and a frame with nothing, after the
		// opening none. Return gives keyboard, A on pad 1 gives joypadX1, and Joystick3Button2
		// gives joypad2. Return with keyboard polling off gives none twice, for 9 entries in all.
		Assert.Equal(new[] { inputType.none, inputType.keyboard, inputType.none, inputType.joypadX1, inputType.none,
			inputType.joypad2, inputType.none, inputType.none, inputType.none }, poller.seen);
	}

	[Fact]
	public void OptionsApplyKeepsAChangeBackDiscardsOneAndDefaultsResetSettingsAndVolumes()
	{
		Drive.Boot("MainMenu");
		Drive.Press(KeyCode.Return);
		Drive.Click("menuManager/main/options");
		Drive.Click("menuManager/options/fullscreen/value/arrowRight");
		// Only the fullscreen change is applied; the quality change after it is never applied.
		Drive.Click("menuManager/options/apply");
		Drive.Click("menuManager/options/quality/value/arrowLeft");
		// After Escape, settingFullscreen 1 and a windowed screen show the applied change was
		// kept, and the missing settingQuality key shows the unapplied one was dropped.
		Drive.Press(KeyCode.Escape);	// back: the quality change is dropped
		Assert.True(Drive.Active("menuManager/main"));
		Assert.Equal(1, PlayerPrefs.GetInt("settingFullscreen"));
		Assert.False(Screen.fullScreen);
		Assert.False(PlayerPrefs.HasKey("settingQuality"));

		// Return is expected to open the options page again, whose values still show the kept
		// windowed setting and the unchanged quality.
		Drive.Press(KeyCode.Return);
		Assert.Equal("windowed", Drive.Find<TextMesh>("menuManager/options/fullscreen/value").text);
		Assert.Equal("Fantastic", Drive.Find<TextMesh>("menuManager/options/quality/value").text);
		Drive.Click("menuManager/options/music/volume");
		// Defaults undo both the stored fullscreen setting and the music volume clicked just
		// before, bringing settingFullscreen back to 0 with a fullscreen screen and volumeMusic
		// back to 0.75.
		Drive.Click("menuManager/options/defaults");

		Assert.Equal(0, PlayerPrefs.GetInt("settingFullscreen"));
		Assert.True(Screen.fullScreen);
		Assert.Equal("fullscreen", Drive.Find<TextMesh>("menuManager/options/fullscreen/value").text);
		Assert.Equal(0.75f, PlayerPrefs.GetFloat("volumeMusic"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CampaignAsksAboutTheTutorialFirstThenGoesStraightToLevelSelect()
	{
		Drive.Boot("MainMenu");
		Drive.Press(KeyCode.Return);
		// The second Return picks campaign; with no tutorialPlayed key it shows the tutorial
		// prompt and stays in MainMenu.
		Drive.Press(KeyCode.Return);
		Assert.True(Drive.Active("menuManager/tutorialPrompt"));
		Assert.Equal("MainMenu", Application.loadedLevelName);

		PlayerPrefs.SetInt("tutorialPlayed", 1);
		// With tutorialPlayed set, Escape backs out of the prompt and campaign then loads
		// LevelSelect directly.
		Drive.Press(KeyCode.Escape);
		Drive.Press(KeyCode.Return);
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	// A page whose back item stands apart from its items: hovered, the arrow keys leave it be and advance goes back
	[Fact]
	public void AdvanceOnAHoveredBackItemApartFromTheItemsGoesBack()
	{
		Drive.Boot("MainMenu");
		Drive.Press(KeyCode.Return);	// the main page, on the keyboard
		GameObject main = GameObject.Find("menuManager/main");
		// Builds a page with one item above and a back item below, both pointing back to the main
		// page, which is hidden so the page stands alone.
		Host.Build(() => {
			menuBehaviour page = MenuScenes.Text("page", null, 0f, 0f, "").AddComponent<menuBehaviour>();
			page.m_materialSelected = page.m_materialUnselected = new[] { new Material() };
			page.m_audioSource = page.gameObject.AddComponent<AudioSource>();
			page.menuItems = new[] { MenuScenes.Text("stay", page.transform, 0f, 1f, "stay", 2f).AddComponent<selectMenu>() };
			page.m_backItem = MenuScenes.Text("back", page.transform, 0f, -1f, "back", 2f).AddComponent<selectMenu>();
			page.m_backItem.m_target = main.transform;
			main.SetActive(false);
		});
		// The mouse is put on the back item's screen point, and two frames pass so the hover is
		// seen before any keys are pressed.
		Host.SetMousePosition(Camera.main.WorldToScreenPoint(GameObject.Find("page/back").transform.position));
		Host.Frames(2);
		// RightArrow must leave the hovered back item as it is, so the Return that follows still
		// runs it.
		Drive.Press(KeyCode.RightArrow);
		Drive.Press(KeyCode.Return);
		Assert.True(main.activeSelf);
		// The page object is gone afterwards, so Find returns null, which converts to false.
		Assert.False(GameObject.Find("page"));
		Assert.Empty(Host.Exceptions);
	}

	// The older stage grid (levelSelectText) over three select3D blocks: it starts with the lowest-left block highlighted
	[Fact]
	public void OlderStageGridStartsOnItsLowestLeftBlock()
	{
		Host.Reset();
		Renderer[] blocks = new Renderer[3];
		Host.Build(() => {
			new GameObject("levelSelect").AddComponent<levelSelectText>();
			for (int i = 0; i < 3; i++)
			{
				// The offsets 1 - i and -0.5 i put block 2 furthest left and lowest of the three.
				GameObject block = GimmickScenes.Obj("block" + i, null, 1f - i, -0.5f * i, 0f);
				blocks[i] = Prefabs.Mesh(block);
				block.AddComponent<select3D>();
			}
		});
		Host.Frames(3);
		// Only block 2 is expected to carry the 0.8 blue that select3D gives on hover; block 0
		// must not have it.
		Assert.Equal(0.8f, blocks[2].material.color.b);	// select3D.OnMouseEnter
		Assert.NotEqual(0.8f, blocks[0].material.color.b);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void QuitGoesThroughTheDemoQuitScreen()
	{
		Drive.Boot("MainMenu");
		Drive.Press(KeyCode.Return);
		// Quit first loads demoQuit, and only a Return there asks the Host to quit.
		Drive.Click("menuManager/main/quit");
		Assert.Equal("demoQuit", Application.loadedLevelName);
		Drive.Press(KeyCode.Return);
		Assert.True(Host.QuitRequested);
	}
}
