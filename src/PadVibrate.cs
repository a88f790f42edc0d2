/*
 * Plays a timed XInput gamepad rumble whose two motor strengths ramp linearly from start to end
 * values. AddVibration stores the ramp and applies the start strengths at once. UpdateVibration,
 * called each frame with elapsed time, advances the ramp and stops the motors when time runs out.
 * EndVibration stops early. The player index is passed on each call, not stored, so callers must
 * keep it consistent.
 */
using UnityEngine;
using XInputDotNetPure;

[System.Serializable]
public class PadVibrate
{
	private	bool	m_active;
	private	float	m_time;
	/// <summary>
	/// Full duration, kept so the countdown in m_time can become 0..1 progress.
	/// </summary>
	private	float	m_length;

	private	float	m_leftMotorStart;
	private	float	m_leftMotorEnd;
	private	float	m_rightMotorStart;
	private	float	m_rightMotorEnd;

	/* ==================================================================== */
	/* === Constructor / destructor / operators =========================== */
	/* ==================================================================== */

	//Construct de base
	//=================
	public PadVibrate(){}

	/* ==================================================================== */
	/* === Methodes =================================================== ===*/
	/* ==================================================================== */
	//-------------------------------
	//!\brief	reset l'état des vibrations
	//-------------------------------
	virtual public void padVibrate()
	{
		m_active = false;
	}
	virtual public	void	AddVibration(PlayerIndex _playerIndex, float _length, float _leftMotorStart, float _leftMotorEnd, float _rightMotorStart, float _rightMotorEnd)
	{
		m_active = true;
		m_time = _length;
		m_length = _length;
		
		m_leftMotorStart = _leftMotorStart;
		m_leftMotorEnd = _leftMotorEnd;
		
		m_rightMotorStart = _rightMotorStart;
		m_rightMotorEnd = _rightMotorEnd;
		
		GamePad.SetVibration(_playerIndex, m_leftMotorStart, m_rightMotorStart);
	}
	
	virtual public	void	UpdateVibration(PlayerIndex _playerIndex, float _delta)
	{
		if(m_active)
		{
			// Clamped so an overshooting delta still reaches the exact-zero stop branch.
			m_time = Mathf.Max(0, m_time-_delta);
			
			if(m_time == 0)
			{
				m_active = false;
				GamePad.SetVibration(_playerIndex, 0,0);
			}
			else
			{
				// Progress rises from 0 toward 1; e.g. length 2 and time 0.5 give 0.75, so a motor
				// ramping 1 to 0 runs at 0.25.
				float interpolate = Mathf.InverseLerp(m_length, 0, m_time);
				
				GamePad.SetVibration(_playerIndex, Mathf.Lerp(m_leftMotorStart,m_leftMotorEnd,interpolate), Mathf.Lerp(m_rightMotorStart,m_rightMotorEnd,interpolate));
			}
		}
	}
	
	virtual public	void	EndVibration(PlayerIndex _playerIndex)
	{
		if(m_active)
		{
			m_active = false;
			GamePad.SetVibration(_playerIndex, 0,0);
		}
	}
	
}
