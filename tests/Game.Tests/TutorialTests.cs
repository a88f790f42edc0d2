using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// J18: the tutorial stage (tutorialManagerNew as the level script) and the hints that fit the player's device.
[Collection("Host")]
public class TutorialTests
{
	[Fact]
	public void TutorialReachesItsFinalWaveWhenItsObjectivesAreMet()
	{
		Host.Reset();
		StageScene.Register();
		StageScene.Players(new[] { inputType.keyboard });
		PlayerPrefs.SetInt("p1AimAssist", 1);
		Host.LoadScene(StageScene.TutorialName);
		tutorialManagerNew tutorial = (tutorialManagerNew)GameObject.Find("tutorialManager").GetComponent(typeof(tutorialManagerNew));
		GameObject player = GameObject.FindWithTag("player");
		HashSet<int> cardsShown = new HashSet<int>();
		GameObject finalObjective = tutorial.m_tutorialObjectives[7];
		// the player shoots what comes, walks to what drops, answers the dialogue cards and swaps weapons now and then
		for (int f = 0; f < 60 * 180 && !finalObjective.activeSelf; f++)
		{
			GameObject enemy = GameObject.FindGameObjectsWithTag("enemy").FirstOrDefault(e => e.activeInHierarchy);
			if (enemy) StageScene.AimAt(enemy.transform.position);
			StageScene.Fire((f / 10) % 2 == 0 && f % 600 < 400);
			Host.SetKey(KeyCode.Return, (f / 7) % 2 == 0);
			Host.SetKey(KeyCode.Space, f % 900 > 880);
			GameObject item = new[] { "volt", "powerup", "time" }.SelectMany(GameObject.FindGameObjectsWithTag)
				.OrderBy(i => (i.transform.position - player.transform.position).sqrMagnitude).FirstOrDefault();
			Vector3 d = item ? item.transform.position - player.transform.position : Vector3.zero;
			Host.SetKey(KeyCode.D, d.x > 0.2f); Host.SetKey(KeyCode.A, d.x < -0.2f);
			Host.SetKey(KeyCode.W, d.z > 0.2f); Host.SetKey(KeyCode.S, d.z < -0.2f);
			Host.Frame();
			for (int i = 0; i < tutorial.m_tutorialDialogue.Length; i++)
				if (tutorial.m_tutorialDialogue[i].m_dialogue.activeSelf) cardsShown.Add(i);
		}
		Assert.True(finalObjective.activeSelf);
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, cardsShown.OrderBy(i => i));
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.Exceptions);
	}

	static void Hints(inputType device, out GameObject keyboardHint, out GameObject padHint, out Renderer sign, out TextMesh text, out UILabel label)
	{
		Host.Reset();
		StageScene.Players(new[] { device });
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
		Host.Frame();
		keyboardHint = k; padHint = p; sign = r; text = t; label = l;
	}

	[Fact]
	public void HintsFitTheKeyboardOrThePad()
	{
		Hints(inputType.keyboard, out GameObject keyboardHint, out GameObject padHint, out Renderer sign, out TextMesh text, out UILabel label);
		Assert.True(keyboardHint.activeSelf);
		Assert.False(padHint.activeSelf);
		Assert.Equal("WASD Keys to move, Left Mouse Button to shoot", text.text);
		Assert.Equal("Spacebar swaps", label.text);
		Assert.NotEqual("joystickSign", sign.sharedMaterial == null ? null : sign.sharedMaterial.name);
		Assert.Empty(Host.Exceptions);

		Hints(inputType.joypad0, out keyboardHint, out padHint, out sign, out text, out label);
		Assert.False(keyboardHint.activeSelf);
		Assert.True(padHint.activeSelf);
		Assert.Equal("Left Stick to move, Right Trigger to shoot", text.text);
		Assert.Equal("Left Trigger swaps", label.text);
		Assert.Equal("joystickSign", sign.sharedMaterial.name);
		Assert.Empty(Host.Exceptions);
	}
}
