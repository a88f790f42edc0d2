using System;

//A low-pass filter envelope (start, hold, end) that LevelManager plays on the music
[Serializable]
public class LowpassEffect
{
	/// <summary>
	/// Each stage pairs a value with its time, in start, hold, end order.
	/// </summary>
	public float m_start;
	public float m_startTime;
	public float m_hold;
	public float m_holdTime;
	public float m_end;
	public float m_endTime;
}
