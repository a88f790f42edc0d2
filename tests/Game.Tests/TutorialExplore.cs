using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class TutorialExplore
{
	[Fact]
	public void Run()
	{
		Host.Reset();
		StageScene.Register();
		StageScene.Players(new[] { inputType.keyboard });
		PlayerPrefs.SetInt("p1AimAssist", 1);
		Host.LoadScene(StageScene.TutorialName);
		var t = (tutorialManagerNew)GameObject.Find("tutorialManager").GetComponent(typeof(tutorialManagerNew));
		FieldInfo st = typeof(tutorialManagerNew).GetField("tutorialState", BindingFlags.NonPublic | BindingFlags.Instance);
		FieldInfo obj = typeof(tutorialManagerNew).GetField("m_currentTutorialObjectives", BindingFlags.NonPublic | BindingFlags.Instance);
		int last = -99, lastObj = -99;
		for (int f = 0; f < 60 * 240; f++)
		{
			bool press = (f / 10) % 2 == 0;
			StageScene.Fire(press && (f % 600) < 400);
			Host.SetKey(KeyCode.Return, (f / 7) % 2 == 0);
			Host.SetKey(KeyCode.Space, f % 900 > 880);
			var enemies = GameObject.FindGameObjectsWithTag("enemy").Where(e => e.activeInHierarchy).ToArray();
			var items = GameObject.FindGameObjectsWithTag("volt").Concat(GameObject.FindGameObjectsWithTag("powerup")).Concat(GameObject.FindGameObjectsWithTag("time")).ToArray();
			GameObject player = GameObject.FindWithTag("player");
			if (enemies.Length > 0) StageScene.AimAt(enemies[0].transform.position);
			GameObject target = items.Where(i => i.activeInHierarchy).OrderBy(i => (i.transform.position - player.transform.position).sqrMagnitude).FirstOrDefault();
			Vector3 d = target ? target.transform.position - player.transform.position : Vector3.zero;
			Host.SetKey(KeyCode.D, d.x > 0.2f); Host.SetKey(KeyCode.A, d.x < -0.2f); Host.SetKey(KeyCode.W, d.z > 0.2f); Host.SetKey(KeyCode.S, d.z < -0.2f);
			Host.Frame();
			int s = (int)st.GetValue(t), o = (int)obj.GetValue(t);
			if (s != last || o != lastObj) { Console.WriteLine("T " + Time.time + " state " + s + " obj " + o + " ts " + Time.timeScale + " enemies " + enemies.Length); last = s; lastObj = o; }
			if (s == 7 && o == 7) { Host.Frames(60); Console.WriteLine("obj7 active " + t.m_tutorialObjectives[7].activeSelf); break; }
		}
		Console.WriteLine("EXC " + Host.Exceptions.Count + " " + Host.Exceptions.Select(e => e.Message).Distinct().FirstOrDefault());
	}
}
