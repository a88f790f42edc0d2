/*
 * Plays the tutorial stages with a bot loop that aims at and fires on enemies, presses Return on
 * and off to answer dialogue, presses Space to swap weapons and steers with WASD to the nearest
 * pickup. The new tutorial must reach its eighth objective after showing dialogue cards 0 to 5.
 * The old one must put its last checklist line, ticked, in the recorded GUI. The hint scripts are
 * then checked once for the keyboard and once for a pad.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The tutorial stage (tutorialManagerNew as the level script) and the hints that fit the player's device.
[Collection("Host")]
public class TutorialTests
{
	[Fact]
	public void TutorialReachesItsFinalWaveWhenItsObjectivesAreMet()
	{
		Host.Reset();
		StageScene.Register();
		StageDrive.Players(new[] { inputType.keyboard });
		PlayerPrefs.SetInt("p1AimAssist", 1);
		Host.LoadScene(StageScene.TutorialName);
		tutorialManagerNew tutorial = (tutorialManagerNew)GameObject.Find("tutorialManager").GetComponent(typeof(tutorialManagerNew));
		GameObject player = GameObject.FindWithTag("player");
		HashSet<int> cardsShown = new HashSet<int>();
		// Objective 7 is the last one; the loop runs until it shows, or for at most 180 s at 60
		// frames each.
		GameObject finalObjective = tutorial.m_tutorialObjectives[7];
		// the player shoots what comes, walks to what drops, answers the dialogue cards and swaps weapons now and then
		for (int f = 0; f < 60 * 180 && !finalObjective.activeSelf; f++)
		{
			GameObject enemy = GameObject.FindGameObjectsWithTag("enemy").FirstOrDefault(e => e.activeInHierarchy);
			if (enemy) StageDrive.AimAt(enemy.transform.position);
			// Fire alternates in 10-frame blocks and is held back for the last 200 of every 600
			// frames.
			StageDrive.Fire((f / 10) % 2 == 0 && f % 600 < 400);
			// Return flips every 7 frames, so each press is a fresh key-down.
			Host.SetKey(KeyCode.Return, (f / 7) % 2 == 0);
			// Space is held on frames 881 to 899 of every 900 to swap weapons now and then.
			Host.SetKey(KeyCode.Space, f % 900 > 880);
			GameObject item = new[] { "volt", "powerup", "time" }.SelectMany(GameObject.FindGameObjectsWithTag)
				.OrderBy(i => (i.transform.position - player.transform.position).sqrMagnitude).FirstOrDefault();
			// With nothing to pick up, d is zero and no move key is held; 0.2 is the dead zone on
			// each axis.
			Vector3 d = item ? item.transform.position - player.transform.position : Vector3.zero;
			Host.SetKey(KeyCode.D, d.x > 0.2f); Host.SetKey(KeyCode.A, d.x < -0.2f);
			Host.SetKey(KeyCode.W, d.z > 0.2f); Host.SetKey(KeyCode.S, d.z < -0.2f);
			Host.Frame();
			// Cards are read after each frame, so any card shown for a single frame is still
			// counted.
			for (int i = 0; i < tutorial.m_tutorialDialogue.Length; i++)
				if (tutorial.m_tutorialDialogue[i].m_dialogue.activeSelf) cardsShown.Add(i);
		}
		Assert.True(finalObjective.activeSelf);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, cardsShown.OrderBy(i => i));
		// The time scale must be back to 1 once the final objective is reached.
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.Exceptions);
	}

	// The older tutorial (tutorialManager, not in the level list): the kit's tutorial stage with its own level script,
	// spawning on from the start, and five waves each raising event 1 (the third is the big keg)
	static StageSetup OldTutorialSetup()
	{
		Transform keg = Prefabs.Keg(), big = StageScene.BigKeg();
		StageSetup s = new StageSetup { scene = StageScene.TutorialName, tutorial = true, enemyKinds = new[] { keg, big } };
		s.waves = new[] {
			StageScene.Wave(1, 1.5f, 1, 2, StageScene.Enemies(keg, 3, 3, 1)),
			StageScene.Wave(1, 1.5f, 2, 3, StageScene.Enemies(keg, 4, 4, 1)),
			StageScene.Wave(1, 1f, 1, 1, StageScene.Enemies(big, 1, 1, 1)),
			StageScene.Wave(1, 1.5f, 2, 3, StageScene.Enemies(keg, 4, 4, 1)),
			StageScene.Wave(1, 1.5f, 2, 3, StageScene.Enemies(keg, 4, 4, 1)) };
		s.levelScript = go => {
			go.name = "tutorialManager";
			tutorialManager t = go.AddComponent<tutorialManager>();
			t.tutorialSkin = new GUISkin();
			t.objectiveUnticked = Prefabs.Texture("untick");
			t.objectiveTicked = Prefabs.Texture("tick");
			// the opening fly-in's camera point and the point it looks at (its y angle gives the fov: 360 - 310)
			t.cameraFollow = Prefabs.Obj("cameraFollow", go.transform, 0f, 9f, -6.5f).transform;
			t.cameraTarget = Prefabs.Obj("cameraTarget", go.transform).transform;
			// The 310° y angle is what the fly-in turns into its field of view.
			t.cameraTarget.localEulerAngles = new Vector3(0f, 310f, 0f);
			// A wall-layer box, 4 by 2 by 0.5, placed at (0, 1, 3) and handed to the script as
			// guard_geometry.
			GameObject guard = Prefabs.Obj("guard_geometry", null, 0f, 1f, 3f);
			guard.layer = Prefabs.LayerWall;
			guard.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 0.5f);
			t.guard_geometry = guard.transform;
			Prefabs.Obj("fader").AddComponent<GUITexture>();
		};
		return s;
	}

	[Fact]
	public void OldTutorialCompletesItsChecklistWhenItsObjectivesAreMet()
	{
		Host.Reset();
		StageScene.Register(OldTutorialSetup());
		StageDrive.Players(new[] { inputType.keyboard });
		PlayerPrefs.SetInt("p1AimAssist", 1);
		Host.LoadScene(StageScene.TutorialName);
		GameObject player = GameObject.FindWithTag("player");
		cactus_behaviour avatar = (cactus_behaviour)player.GetComponent(typeof(cactus_behaviour));
		// The GUI record line of the last objective drawn with its tick image; the loop ends once
		// it has been recorded.
		const string done = "Label \"Destroy all remaining enemies\" image=\"tick\"";
		// the player walks about (or to what drops), shoots what comes, answers the dialogue and swaps to the secondary
		// weapon when the big keg is out
		bool over = false;
		for (int f = 0; f < 60 * 180 && !over; f++)
		{
			GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy").Where(e => e.activeInHierarchy).ToArray();
			if (enemies.Length > 0) StageDrive.AimAt(enemies[0].transform.position);
			StageDrive.Fire((f / 10) % 2 == 0);
			Host.SetKey(KeyCode.Return, (f / 7) % 2 == 0);
			// Space is pressed every 20th frame only while a big keg is out and the current weapon
			// does not use fuel, so the pressing stops after one swap.
			Host.SetKey(KeyCode.Space, f % 20 == 0 && !avatar.getWeaponUsesFuel() && enemies.Any(e => e.name.StartsWith("enemyKegBig")));
			GameObject item = new[] { "volt", "powerup", "time" }.SelectMany(GameObject.FindGameObjectsWithTag)
				.OrderBy(i => (i.transform.position - player.transform.position).sqrMagnitude).FirstOrDefault();
			// With no pickup, the bot wanders: x flips every 90 frames and z every 180, giving
			// +x+z, -x+z, +x-z, then -x-z over 360 frames.
			Vector3 d = item ? item.transform.position - player.transform.position : new Vector3((f / 90) % 2 == 0 ? 1f : -1f, 0f, (f / 180) % 2 == 0 ? 1f : -1f);
			Host.SetKey(KeyCode.D, d.x > 0.2f); Host.SetKey(KeyCode.A, d.x < -0.2f);
			Host.SetKey(KeyCode.W, d.z > 0.2f); Host.SetKey(KeyCode.S, d.z < -0.2f);
			Host.Frame();
			over = Host.GUIRecord.Contains(done);
		}
		Assert.True(over);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Resets the Host, sets one player on the given device and builds a tutorialSwitchScript with
	/// one keyboard hint and one pad hint. It also builds a sign with tutorialMaterialSwitchScript,
	/// and a TextMesh and a UILabel whose bracketed placeholders tutorialInputReplaceScript fills
	/// in. Out parameters cannot be assigned inside the lambda, so the objects go through locals
	/// first.
	/// </summary>
	static void Hints(inputType device, out GameObject keyboardHint, out GameObject padHint, out Renderer sign, out TextMesh text, out UILabel label)
	{
		Host.Reset();
		StageDrive.Players(new[] { device });
		GameObject k = null, p = null; Renderer r = null; TextMesh t = null; UILabel l = null;
		Host.Build(() => {
			GameObject hints = GimmickScenes.Obj("hints");
			tutorialSwitchScript sw = hints.AddComponent<tutorialSwitchScript>();
			sw.m_keyboard = new[] { k = GimmickScenes.Obj("keyboardHint", hints.transform) };
			sw.m_joypad = new[] { p = GimmickScenes.Obj("padHint", hints.transform) };
			sw.m_offsetTarget = new Transform[0];
			GameObject signObject = GimmickScenes.Obj("sign");
			r = signObject.AddComponent<MeshRenderer>();
			signObject.AddComponent<tutorialMaterialSwitchScript>().m_joystickMaterial = new Material { name = "joystickSign" };
			GameObject textObject = GimmickScenes.Obj("text");
			t = textObject.AddComponent<TextMesh>();
			t.text = "[move] to move, [shoot] to shoot";
			textObject.AddComponent<tutorialInputReplaceScript>();
			GameObject labelObject = GimmickScenes.Obj("label");
			l = labelObject.AddComponent<UILabel>();
			l.text = "[swap] swaps";
			labelObject.AddComponent<tutorialInputReplaceScript>();
		});
		// One frame lets the scripts switch the hints, swap the material and replace the text.
		Host.Frame();
		keyboardHint = k; padHint = p; sign = r; text = t; label = l;
	}

	[Fact]
	public void HintsFitTheKeyboardOrThePad()
	{
		Hints(inputType.keyboard, out GameObject keyboardHint, out GameObject padHint, out Renderer sign, out TextMesh text, out UILabel label);
		Assert.True(keyboardHint.activeSelf);
		Assert.False(padHint.activeSelf);
		// On the keyboard, [move] and [shoot] become WASD Keys and Left Mouse Button, and [swap]
		// becomes Spacebar.
		Assert.Equal("WASD Keys to move, Left Mouse Button to shoot", text.text);
		Assert.Equal("Spacebar swaps", label.text);
		// The sign may have no material at all, so a null is compared instead of reading its name.
		Assert.NotEqual("joystickSign", sign.sharedMaterial == null ? null : sign.sharedMaterial.name);
		Assert.Empty(Host.Exceptions);

		Hints(inputType.joypad0, out keyboardHint, out padHint, out sign, out text, out label);
		Assert.False(keyboardHint.activeSelf);
		Assert.True(padHint.activeSelf);
		// On a pad the same placeholders become Left Stick, Right Trigger and Left Trigger, and
		// the sign takes the joystick material.
		Assert.Equal("Left Stick to move, Right Trigger to shoot", text.text);
		Assert.Equal("Left Trigger swaps", label.text);
		Assert.Equal("joystickSign", sign.sharedMaterial.name);
		Assert.Empty(Host.Exceptions);
	}
}
