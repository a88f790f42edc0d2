using System;
using System.Collections.Generic;
using UnityEngine;

// Small scenes for the developer tools, the tutorial hints and the stage gimmicks, built as a Unity scene would be.
public static class GimmickScenes
{
	/// <summary>
	/// The parent is set before localPosition so x, y and z are relative to that parent.
	/// </summary>
	public static GameObject Obj(string name, Transform parent = null, float x = 0f, float y = 0f, float z = 0f, string tag = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.localPosition = new Vector3(x, y, z);
		if (tag != null) go.tag = tag;
		return go;
	}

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
		// One renderer each for the primary and secondary weapon icons.
		stats.iconPrimary = new Renderer[] { Obj("iconPrimary", board.transform).AddComponent<MeshRenderer>() };
		stats.iconSecondary = new Renderer[] { Obj("iconSecondary", board.transform).AddComponent<MeshRenderer>() };
		return stats;
	}

	// A block of the falling-floor stage (blockBehaviour): its ground on layer 11 (what its neighbours look for), the
	// invisible wall it leaves when it drops, and its mesh
	public static blockBehaviour Block(float x, float z)
	{
		// Tagged "block" and placed at the given x and z on the ground.
		GameObject go = Obj("block", null, x, 0f, z, "block");
		go.AddComponent<Animation>();
		blockBehaviour block = go.AddComponent<blockBehaviour>();
		block.visualMesh = Obj("mesh", go.transform).AddComponent<MeshRenderer>().transform;
		block.groundCollision = Obj("ground", go.transform).AddComponent<BoxCollider>().transform;
		block.groundCollision.gameObject.layer = 11;
		block.invisCollision = Obj("invis", go.transform).AddComponent<BoxCollider>().transform;
		return block;
	}

	// An escalator block (blockScriptEscalator) with its hole and pillar colliders and spawners, beside the spawn
	// manager whose emitter list it refreshes
	public static blockScriptEscalator EscalatorBlock()
	{
		// Made before the block and tagged "spawnmanager", the tag it is found by.
		Obj("spawnManager", tag: "spawnmanager").AddComponent<EnemySpawnManager>();
		GameObject go = Obj("escalatorBlock");
		blockScriptEscalator block = go.AddComponent<blockScriptEscalator>();
		// m_anim is the Animation on the block's own object.
		block.m_anim = go.AddComponent<Animation>();
		// Plain objects: the tests only watch whether the hole and pillar are active.
		block.m_holeCollision = Obj("hole", go.transform).transform;
		block.m_pillarCollision = Obj("pillar", go.transform).transform;
		block.m_holeSpawners = Obj("holeSpawners", go.transform).transform;
		block.m_pillarSpawners = Obj("pillarSpawners", go.transform).transform;
		return block;
	}
}
