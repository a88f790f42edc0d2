/*
 * Serializable snapshot of one level's timing, points, kills, wave and score.
 */
using System;

[Serializable]
public class levelStatsType
{
	public float gameTime;

	public float counter;

	public int pointsDispensed;

	public int enemiesDestroyed;

	public int wave;

	public int score;
}
