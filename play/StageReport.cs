// The start's report of what happens in a stage (spawns, kills, score, waves, pickups, dialogue, stage end), read
// each frame from the game's own objects and state: the enemies (tag "enemy"), the items (volt, time, powerup),
// LevelManager's player stats, dialogue queue and end flags, EnemySpawnManager's current wave, the HUD's texts.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Reports a stage by comparing each frame's game state with the copies kept in the static fields
/// below. Begin clears those copies whenever a different LevelManager appears, so each stage starts
/// from zero.
/// </summary>
public static class StageReport
{
	/// <summary>Where the report's lines go (standard output by default).</summary>
	public static Action<string> Print = Console.WriteLine;

	/// <summary>
	/// The LevelManager the kept state belongs to. When Frame finds a different one, it calls
	/// Begin.
	/// </summary>
	static LevelManager s_level;
	static HashSet<GameObject> s_enemies = new HashSet<GameObject>();
	static Dictionary<GameObject, string> s_items = new Dictionary<GameObject, string>();
	/// <summary>
	/// Last-seen values per player, indexed 0 to 3 like the stats array read in Frame.
	/// </summary>
	static int[] s_score = new int[4], s_volts = new int[4], s_times = new int[4], s_deaths = new int[4];
	static int s_wave, s_totalScore;
	static string s_dialogue;
	static bool s_clear, s_timeOver, s_results;
	static int s_ended;

	const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
	/// <summary>
	/// Reads a public or private instance field by name through reflection. If no such field
	/// exists, it returns default(T) (null, 0 or false), so that part of the report just stays
	/// quiet.
	/// </summary>
	static T Field<T>(object o, string name)
	{
		FieldInfo f = o.GetType().GetField(name, Private | BindingFlags.Public);
		return f != null ? (T)f.GetValue(o) : default(T);
	}

	/// <summary>
	/// Prefixes the seconds since the level loaded, rounded to two places: 3.456 prints as "[stage
	/// 3.46s] ...".
	/// </summary>
	static void Say(string text) { Print(string.Format("[stage {0:F2}s] {1}", Time.timeSinceLevelLoad, text)); }

	/// <summary>
	/// Unity appends "(Clone)" to instantiated copies, so stripping it reports the prefab name.
	/// </summary>
	static string Who(GameObject go) { return go.name.Replace("(Clone)", ""); }
	/// <summary>
	/// Shows only x and z, the ground plane; height is left out.
	/// </summary>
	static string Where(Vector3 p) { return string.Format("({0:F1}, {1:F1})", p.x, p.z); }

	public static void Frame()
	{
		GameObject levelObject = GameObject.Find("LevelManager");
		LevelManager level = levelObject ? (LevelManager)levelObject.GetComponent(typeof(LevelManager)) : null;
		// With no LevelManager the kept level is cleared, so the next one found, even the same
		// object, gets a fresh Begin.
		if (level == null)
		{
			s_level = null;
			return;
		}
		if (level != s_level)
			Begin(level);

		// spawns and kills: enemies that became active, and active ones that went (a kill, a pool's return); one still
		// there untagged is changing form (the Queen balled up), not down. Kill credit: the players' lines below.
		HashSet<GameObject> now = new HashSet<GameObject>(GameObject.FindGameObjectsWithTag("enemy"));
		foreach (GameObject e in now)
			if (!s_enemies.Contains(e)) Say("spawn " + Who(e) + " at " + Where(e.transform.position));
		// An old enemy that is still active but no longer tagged is carried into the new set
		// instead of being reported down. A destroyed or deactivated one is reported as down.
		foreach (GameObject e in s_enemies)
			if (e && e.activeInHierarchy) now.Add(e);
			else Say("enemy down: " + (e ? Who(e) + " at " + Where(e.transform.position) : "enemy"));
		s_enemies = now;
		// If the field is missing this is null, and the whole per-player block is skipped.
		playerStatsType[] stats = Field<playerStatsType[]>(level, "playerStats");

		// score, volts, batteries, deaths per player
		if (stats != null)
		{
			int total = 0;
			for (int i = 0; i < 4; i++)
			{
				// Right after Begin the kept values are zero, so any nonzero score already present
				// is reported once as a change.
				if (stats[i].score != s_score[i]) Say("player " + (i + 1) + " score " + s_score[i] + " -> " + stats[i].score + " (kills " + stats[i].kills + ", chain " + stats[i].comboCount + ")");
				if (stats[i].rankCollected != s_volts[i]) Say("player " + (i + 1) + " collected a volt (" + stats[i].rankCollected + " in all)");
				if (stats[i].timeCollected != s_times[i]) Say("player " + (i + 1) + " collected a battery: time " + level.getTime().ToString("F1"));
				if (stats[i].deaths != s_deaths[i]) Say("player " + (i + 1) + " knocked down (" + stats[i].deaths + ")");
				s_score[i] = stats[i].score; s_volts[i] = stats[i].rankCollected; s_times[i] = stats[i].timeCollected; s_deaths[i] = stats[i].deaths;
				total += stats[i].score;
			}
			// Several players scoring in the same frame give a single total line.
			if (total != s_totalScore) Say("score " + total);
			s_totalScore = total;
		}

		// items dropped and gone
		Dictionary<GameObject, string> items = new Dictionary<GameObject, string>();
		foreach (string tag in new string[] { "volt", "time", "powerup" })
			foreach (GameObject g in GameObject.FindGameObjectsWithTag(tag)) items[g] = tag;
		int dropped = 0;
		foreach (KeyValuePair<GameObject, string> it in items)
			if (!s_items.ContainsKey(it.Key))
			{
				// New volts are only counted, so three new volts give one "3 volts dropped" line.
				// Each battery or powerup gets its own line.
				if (it.Value == "volt") dropped++;
				else Say((it.Value == "time" ? "battery" : "powerup") + " appears at " + Where(it.Key.transform.position));
			}
		if (dropped > 0) Say(dropped + " volt" + (dropped > 1 ? "s" : "") + " dropped");
		// Only powerups are reported when they vanish; volts and batteries that go away are not.
		foreach (KeyValuePair<GameObject, string> it in s_items)
			if (!items.ContainsKey(it.Key) && it.Value == "powerup") Say("powerup gone");
		s_items = items;

		// waves
		EnemySpawnManager spawner = StageScene.Spawner();
		if (spawner != null)
		{
			CSpawnWave[] waves = spawner.m_spawnWaves;
			int wave = Field<int>(spawner, "m_currentWave");
			if (wave != s_wave)
			{
				// The wave is compared with the last one seen. With 3 waves, a change from 0 to 1
				// reads "wave 1 cleared (event of waves[0]); wave 2 of 3". Reaching 3 reads "last
				// wave cleared". A lower index means a wave is repeated.
				if (wave < s_wave) Say("wave " + (wave + 1) + " of " + waves.Length + " again: " + Describe(waves[wave]));
				else if (wave < waves.Length) Say("wave " + wave + " cleared (event " + waves[wave - 1].getWaveEventID() + "); wave " + (wave + 1) + " of " + waves.Length + ": " + Describe(waves[wave]));
				else Say("last wave cleared (event " + waves[waves.Length - 1].getWaveEventID() + ")");
				s_wave = wave;
			}
		}

		// dialogue: the line at the head of the queue
		List<DialogueEntry> stack = Field<List<DialogueEntry>>(level, "m_dialogueStack");
		// Only the head of the queue is reported. Once the queue empties, the kept line becomes
		// null, so the same line reappearing later is reported again.
		string line = stack != null && stack.Count > 0 ? stack[0].m_name + ": " + stack[0].m_text.Replace("\n", " ") : null;
		if (line != null && line != s_dialogue) Say("dialogue " + line);
		s_dialogue = line;

		// the end
		if (!s_clear && Field<bool>(level, "allEnemiesAreDead"))
		{
			s_clear = true;
			Say("STAGE CLEAR: score " + s_totalScore + ", time " + level.getTotalTime().ToString("F1") + "s");
		}
		if (!s_timeOver && Field<bool>(level, "timeOver"))
		{
			s_timeOver = true;
			Say("TIME OVER: score " + s_totalScore);
		}
		HUDBehaviour hud = StageScene.HudScript();
		// the results once their count-up ends: the total and the rank as the HUD shows them
		if (hud != null && !s_results && hud.m_stageClearNode && hud.m_stageClearNode.gameObject.activeInHierarchy && Field<float>(hud, "m_stageClearScorePercent") == 0f)
		{
			s_results = true;
			Say("results: total " + hud.scoreNumber.text + ", rank " + (string.IsNullOrEmpty(hud.m_stageClearRank.text) ? "-" : hud.m_stageClearRank.text) + "; " + Join(hud.scoreSeperate) + "; next " + hud.m_stageClearNext.text);
		}
	}

	static string Join(UILabel[] labels)
	{
		string[] names = { "avatars", "scores", "chains", "kills", "deaths" };
		List<string> parts = new List<string>();
		// Pairs labels with names by index and stops at the shorter array. Newlines become "/".
		for (int i = 0; i < labels.Length && i < names.Length; i++) parts.Add(names[i] + " " + labels[i].text.Replace("\n", "/"));
		return string.Join(", ", parts.ToArray());
	}

	static string Describe(CSpawnWave wave)
	{
		List<string> parts = new List<string>();
		// A wave entry with no kind set shows as "?".
		foreach (CEnemy e in wave.spawnList) parts.Add(e.totalToSpawn + " " + (e.enemyType ? e.enemyType.name : "?"));
		return string.Join(", ", parts.ToArray());
	}

	/// <summary>
	/// Resets every kept value before printing the header. Because s_wave starts at 0, wave 1
	/// appears only here, not as a change in Frame.
	/// </summary>
	static void Begin(LevelManager level)
	{
		s_level = level;
		s_enemies = new HashSet<GameObject>();
		s_items = new Dictionary<GameObject, string>();
		s_score = new int[4]; s_volts = new int[4]; s_times = new int[4]; s_deaths = new int[4];
		s_wave = 0; s_totalScore = 0; s_dialogue = null; s_clear = s_timeOver = s_results = false;
		EnemySpawnManager spawner = StageScene.Spawner();
		GameObject[] players = GameObject.FindGameObjectsWithTag("player");
		// For example: "; wave 1 of 3: 3 enemyKeg".
		string waves = spawner != null && spawner.m_spawnWaves.Length > 0 ? "; wave 1 of " + spawner.m_spawnWaves.Length + ": " + Describe(spawner.m_spawnWaves[0]) : "";
		Say("stage " + Application.loadedLevelName + (level.tutorialMode ? " (tutorial)" : "") + ": " + players.Length + " player" + (players.Length != 1 ? "s" : "") + ", battery " + level.levelTime.ToString("F0") + "s" + waves);
	}
}
