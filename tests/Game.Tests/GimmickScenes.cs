using System;
using System.Collections.Generic;
using UnityEngine;

// Small scenes for the stage gimmicks (level scripts) and developer tools: the parts of a stage that a level script
// talks to (spawn manager, path manager, spawn emitters, path nodes, the camera rig), built as a Unity scene would be.
public static class GimmickScenes
{
	public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f, string tag = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		if (tag != null) go.tag = tag;
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

	// The stage's enemy waves with one wave of plain pooled enemies of the given prefab (null: no enemies), its path
	// manager, and the camera rig ("Main Camera Mover" > "Main Camera Shake" > "Main Camera").
	public static EnemySpawnManager Arena(Transform enemy = null, int total = 10)
	{
		GameObject sm = Obj("SpawnManager", null, 0, 0, 0, "spawnmanager");
		EnemySpawnManager spawn = sm.AddComponent<EnemySpawnManager>();
		CEnemy[] list = enemy == null ? new CEnemy[0] : new CEnemy[] { new CEnemy { enemyType = enemy, numInPool = 3, totalToSpawn = total, groupSize = 1, singleSpawn = true } };
		spawn.m_spawnWaves = new CSpawnWave[] { new CSpawnWave { waveEventID = 1, spawnRate = 0.1f, minEnemyCount = 3, maxEnemyCount = 1, spawnList = list } };
		Obj("PathManager", null, 0, 0, 0, "pathmanager").AddComponent<pathBehaviour>();
		GameObject mover = Obj("Main Camera Mover");
		GameObject shake = Obj("Main Camera Shake", mover.transform);
		GameObject cam = Obj("Main Camera", shake.transform, 0, 10, -8, "MainCamera");
		cam.transform.rotation = Quaternion.Euler(50, 0, 0);
		cam.AddComponent<Camera>();
		return spawn;
	}

	// A spawn emitter (tag "spawnemitter") that accepts the given enemy prefab.
	public static GameObject Emitter(string name, Transform parent, float x, float z, Transform enemy)
	{
		GameObject go = Obj(name, parent, x, 0, z, "spawnemitter");
		SpawnEmitter em = go.AddComponent<SpawnEmitter>();
		em.sw.enemyTypeList = new CEnemyType[] { new CEnemyType { enemyType = enemy, minSpawnDistance = 0, maxSpawnDistance = 100 } };
		return go;
	}

	public static GameObject PathNode(string name, Transform parent, float x, float z) { return Obj(name, parent, x, 0, z, "path"); }
	// The play-log viewer (statsBehaviour): four graph lines (counter, points, enemies, score), the wave/clear marker
	// emitter, the texts and the weapon icons, beside the GameManager object whose weaponList gives the icons.
	public static statsBehaviour StatsBoard()
	{
		UnityEngine.Object.Instantiate(GameManagerPrefab.Get());
		GameObject board = Obj("statsBoard");
		statsBehaviour stats = board.AddComponent<statsBehaviour>();
		stats.statLine = new LineRenderer[4];
		for (int i = 0; i < 4; i++)
		{
			stats.statLine[i] = Obj("line" + i, board.transform).AddComponent<LineRenderer>();
			stats.statLine[i].sharedMaterial = new Material { mainTexture = new Texture2D(4, 4) };
		}
		stats.verticalLine = Obj("markers", board.transform).AddComponent<ParticleEmitter>();
		stats.clearTimeText = Obj("clearTime", board.transform).AddComponent<TextMesh>();
		stats.scoreText = Obj("score", board.transform).AddComponent<TextMesh>();
		stats.dateText = Obj("date", board.transform).AddComponent<TextMesh>();
		stats.titleText = Obj("title", board.transform).AddComponent<TextMesh>();
		stats.iconPrimary = new Renderer[] { Obj("iconPrimary", board.transform).AddComponent<MeshRenderer>() };
		stats.iconSecondary = new Renderer[] { Obj("iconSecondary", board.transform).AddComponent<MeshRenderer>() };
		return stats;
	}
}
