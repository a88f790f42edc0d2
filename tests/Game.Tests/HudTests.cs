using UnityEngine;
using Xunit;

// The HUD in a stage made with the stage kit: a chain of kills on the player's combo counter (comboCountBehaviour),
// the battery's warning pulse on the status ring, and a line queued on LevelManager's dialogue queue shown in the
// dialogue box, the avatar talking, and the line's callback when the player moves on.
[Collection("Host")]
public class HudTests
{
	[Fact]
	public void AChainOfKillsShowsOnTheComboCounter()
	{
		Host.Reset();
		StageDrive.Stage();
		Transform keg = StageDrive.Keg();
		// Three kegs, spread across x -2 to 2, are shot down as one chain.
		GameObject[] kegs = { StageDrive.PlaceEnemy(keg, new Vector3(-2f, 0f, 6f)), StageDrive.PlaceEnemy(keg, new Vector3(0f, 0f, 6.5f)), StageDrive.PlaceEnemy(keg, new Vector3(2f, 0f, 6f)) };
		comboCountBehaviour combo = StageScene.HudScript().node[0].comboCounter;
		StageDrive.ShootDown(kegs[0]);
		StageDrive.ShootDown(kegs[1]);
		Assert.False(combo.m_comboHolder.activeSelf);	// two kills: no chain shown yet
		StageDrive.ShootDown(kegs[2]);
		Host.Frame();
		Assert.True(combo.m_comboHolder.activeSelf);
		// Three kills show as "3" with a 2x multiplier.
		Assert.Equal("3", combo.m_comboCount.text);
		Assert.Equal("2x", combo.m_comboMulti.text);

		Host.Frames(200);	// the chain time runs out: the ring empties, the counter fades off and hides
		Assert.Equal(0f, combo.m_comboRing.GetComponent<UISprite>().fillAmount);
		Assert.False(combo.m_comboHolder.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	// The battery's last seconds: each second's warning pulse shows the status ring (ringGUIScript), which hides again
	[Fact]
	public void ABatteryWarningPulseShowsTheStatusRingThenHidesIt()
	{
		Host.Reset();
		// 12 s on the clock, so it drops under ten within the 600-frame wait.
		StageDrive.Stage(levelTime: 12f);
		Renderer ring = StageScene.HudScript().statusFrame.renderer;
		for (int i = 0; i < 600 && !ring.enabled; i++) Host.Frame();	// under ten seconds: the pulse
		// The ring only shows once the clock is under ten seconds.
		Assert.True(StageDrive.Level().levelTime < 10f);
		Host.Frames(40);
		Assert.False(ring.enabled);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// The line's callback is delivered by method name ("Answered") with the line's value.
	/// </summary>
	public class Listener : MonoBehaviour
	{
		public object answer;
		public void Answered(object value) { answer = value; }
	}

	[Fact]
	public void AQueuedLineIsShownInTheDialogueBoxAndItsCallbackArrives()
	{
		Host.Reset();
		StageDrive.Stage();
		cactus_behaviour avatar = StageDrive.Avatar();
		LevelManager level = StageDrive.Level();
		HUDBehaviour hud = StageScene.HudScript();
		Listener listener = new GameObject("listener").AddComponent<Listener>();
		float time = level.levelTime;
		// The 2 picks the name colour m_dialogueColor[2]. "Answered" and "ok" are the callback
		// method and the value it gets.
		level.dialogueAdd("Stay sharp.", "Cactus", avatar.gameObject, -1f, 1, 2, listener.gameObject, "Answered", "ok");
		Host.Frames(60);
		Assert.True(hud.m_dialogueNode.activeSelf);
		Assert.Equal("Stay sharp.", hud.m_dialogueText.text);
		// The speaker's name is shown upper-cased.
		Assert.Equal("CACTUS", hud.m_dialogueTextName.text);
		Assert.Equal(hud.m_dialogueColor[2], hud.m_dialogueTextName.color);
		Assert.Equal((int)avatarState.dialogue, avatar.getCharacterState());
		Assert.Equal(time, level.levelTime);	// the clock waits
		Assert.Null(listener.answer);

		// A press of fire held for two frames, then released, moves the dialogue on.
		StageDrive.Fire(true);
		Host.Frames(2);
		StageDrive.Fire(false);
		Host.Frames(30);
		Assert.Equal("ok", listener.answer);
		Assert.False(hud.m_dialogueNode.activeSelf);
		Assert.Equal((int)avatarState.normal, avatar.getCharacterState());
		Assert.Empty(Host.Exceptions);
	}
}
