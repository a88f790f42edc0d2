// The audio toolkit's AudioController prefab, which LevelManager instantiates as a stage wakes. As the toolkit's
// asset, it carries the categories: the one table below says which category each audio id that the game plays is
// in ("Music Stage", the stage's tracks that the battery warning fades, sits under "Music"); LevelManager sets the
// "SFX", "Voice" and "Music" volumes from the settings, pauses them and fades "Music Stage". (No audio id is a voice:
// the avatars speak through their own AudioSource.)
using UnityEngine;

public class AudioCategories : MonoBehaviour
{
	static readonly string[,] s_table = {
		// audio id                   category
		{ "MusicStage",               "Music Stage" },
		{ "MusicStageMid",            "Music Stage" },
		{ "MusicStageHigh",           "Music Stage" },
		{ "MusicLevelCleared",        "Music" },
		{ "MusicDepleted",            "Music" },
		{ "AvatarAttackHit",          "SFX" },
		{ "AvatarResurrect",          "SFX" },
		{ "PickupShutdown",           "SFX" },
		{ "w1CapcitorExplosion",      "SFX" },
		{ "EnemyShotSingle",          "SFX" },
		{ "EnemyShotTriple",          "SFX" },
		{ "EnemyShotTurret",          "SFX" },
		{ "EnemyShotBossEggBarrage1", "SFX" },
		{ "EnemyShotBossEggBarrage2", "SFX" },
		{ "EnemyDeathGeneric",        "SFX" },
		{ "EnemyDeathWasp",           "SFX" },
		{ "EnemyKegSpawn",            "SFX" },
		{ "EnemyKegStep",             "SFX" },
		{ "EnemyDroneSpawn",          "SFX" },
		{ "EnemyDroneMove",           "SFX" },
		{ "EnemyBombSpawn",           "SFX" },
		{ "EnemyBomberSpawn",         "SFX" },
		{ "EnemyBomberStep",          "SFX" },
		{ "EnemyBomberGroundHit",     "SFX" },
		{ "EnemyBomberShockwave",     "SFX" },
		{ "EnemyMissileLaunch",       "SFX" },
		{ "EnemyMissileImpact",       "SFX" },
		{ "EnemyDogSpawn",            "SFX" },
		{ "BossEggSpawn",             "SFX" },
		{ "BossEggThump",             "SFX" },
		{ "BossEggDeath",             "SFX" },
		{ "BossQueenSpawn",           "SFX" },
	};

	public static Transform Prefab()
	{
		return Host.Prefab(() => {
			GameObject go = Prefabs.Obj("AudioController");
			go.AddComponent<AudioCategories>();
			return go;
		}).transform;
	}

	void Awake()
	{
		AudioController.SetCategoryParent("Music Stage", "Music");
		for (int i = 0; i < s_table.GetLength(0); i++) AudioController.SetItemCategory(s_table[i, 0], s_table[i, 1]);
	}
}
