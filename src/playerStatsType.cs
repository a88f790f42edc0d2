using System;

//Per-player tallies that LevelManager keeps during a stage
[Serializable]
public class playerStatsType
{
	/// <summary>
	/// Serializable, so Unity can show and store these tallies inside a component.
	/// </summary>
	public int score;
	public int kills;
	public int deaths;
	public int comboCount;
	public int comboHigh;
	public int comboTotal;
	public int m_comboPrevScore;
	public int rankCollected;
	public int timeCollected;
	public float comboTime;
	public float comboTimeCap;
}
