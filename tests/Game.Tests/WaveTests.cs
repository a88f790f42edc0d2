using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class WaveTests
{
	[Fact]
	public void Explore()
	{
		Host.Reset();
		Transform keg = Prefabs.Keg(), drone = Prefabs.Drone();
		GameObject gateA = null, gateB = null;
		StageScene.Register(new StageSetup {
			waves = new[] {
				StageScene.Wave(1, 0.2f, 1, 2, StageScene.Enemies(keg, 2, 2, 1)),
				StageScene.Wave(2, 0.2f, 1, 1, StageScene.Enemies(drone, 1, 1, 1)) },
			emitterPositions = new[] { new Vector3(-5f, 0f, 5f), new Vector3(5f, 0f, 5f) },
			spawnMethod = spawnMethodType.instant,
			minSpawnDistance = 3f,
			levelScript = go => {
				spawnGroupToggleScript t = go.AddComponent<spawnGroupToggleScript>();
				gateA = Prefabs.Obj("gateA"); gateB = Prefabs.Obj("gateB");
				t.m_startActive = new[] { gateA }; t.m_startDeactivate = new[] { gateB };
			},
			extra = lm => {
				StageScene.Emitter(new Vector3(0f, 0f, 1f), spawnMethodType.instant, 3f, 30f, keg, drone);
				StageScene.Emitter(new Vector3(0f, 0f, -6f), spawnMethodType.instant, 3f, 30f, drone);
			},
		});
		Host.LoadScene(StageScene.NormalName);
		for (int f = 0; f < 400; f++)
		{
			Host.Frame();
			foreach (GameObject e in GameObject.FindGameObjectsWithTag("enemy"))
				System.Console.WriteLine(f + " " + e.name + " " + e.transform.position + " " + e.activeInHierarchy);
			if (f % 50 == 0) {
				foreach (GameObject p in GameObject.FindGameObjectsWithTag("player")) System.Console.WriteLine("player " + p.transform.position);
				System.Console.WriteLine("gates " + gateA.activeSelf + gateB.activeSelf + " clear " + StageScene.HudScript().m_stageClearNode.gameObject.activeInHierarchy);
			}
			if (f > 100 && f % 20 == 0)
				foreach (GameObject e in GameObject.FindGameObjectsWithTag("enemy")) e.SendMessage("Die");
		}
		foreach (var x in Host.Exceptions) System.Console.WriteLine(x);
	}
}
