/*
 * Plays the looping "whitebox_turn_turn" clip at a speed that moves through a fixed series of
 * eased targets, and makes the sound's pitch and volume follow that speed. Each advanceState call
 * starts an iTween value tween from the current speed to the next target. The tween calls
 * animationSpeedChange every frame. Some stages hand off on completion to animationBounce, which
 * keeps flipping the speed's sign.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class turnBehaviour : MonoBehaviour
{
	/// <summary>
	/// Counts advanceState calls from 0, so the first call picks case 1. After the eighth call no
	/// case matches and the speed is left as it is.
	/// </summary>
	private int currentState;
	
	public virtual void Start()
	{
		// The clip starts frozen and the sound silent until advanceState starts a tween.
		animation["whitebox_turn_turn"].speed = 0f;
		audio.pitch = 0f;
	}
	
	public virtual void Update()
	{
		// Taking the absolute value makes reverse playback sound like forward playback. For
		// example, a speed of -1 gives a pitch of 1.5 at normal time scale, and a time scale of 0
		// gives a pitch of 0.
		audio.pitch = Mathf.Abs((animation["whitebox_turn_turn"].speed * 1.5f)) * Time.timeScale;
		// Speed 0.5 gives 0.375, and speed 2 gives 1.5, which is clamped to 0.5. The result is
		// then scaled by the SFX volume setting.
		audio.volume = Mathf.Clamp((Mathf.Abs(animation["whitebox_turn_turn"].speed) * 0.75f), 0.1f, 0.5f) * GameManager.getVolumeSFX();
	}
	
	public virtual void advanceState(int value)
	{
		currentState++;
		switch (currentState)
		{
		case 1:
			// Stopping first keeps a running ramp or bounce loop from writing the speed at the
			// same time as the new tween.
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", 0.5f, "time", 1f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange"));
			break;
		case 2:
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", -1f, "time", 4f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange"));
			break;
		case 3:
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", 0.5f, "time", 3f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange"));
			break;
		case 4:
			iTween.Stop(gameObject);
			// When this finishes, animationBounce takes over and swings the speed between -1 and 1
			// until the next stage stops it.
			iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", -1f, "time", 8f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange", "oncomplete", "animationBounce"));
			break;
		case 5:
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", 1.5f, "time", 7.5f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange", "oncomplete", "animationBounce"));
			break;
		case 6:
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", -0.5f, "time", 4f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange"));
			break;
		case 7:
			iTween.Stop(gameObject);
			iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", 2f, "time", 8f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange", "oncomplete", "animationBounce"));
			break;
		case 8:
			iTween.Stop(gameObject);
			// The last stage eases to 0 with no bounce, leaving the clip stopped.
			iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", 0f, "time", 2f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange"));
			break;
		}
	}
	
	public virtual void animationSpeedChange(float value)
	{
		animation["whitebox_turn_turn"].speed = value;
	}
	
	public virtual void animationBounce()
	{
		// Tweens the speed to its negation over 7.5 s and registers itself again on completion, so
		// 1.5 goes to -1.5 and back to 1.5, and so on.
		iTween.ValueTo(gameObject, iTween.Hash("from", animation["whitebox_turn_turn"].speed, "to", -animation["whitebox_turn_turn"].speed, "time", 7.5f, "easetype", "easeInOutCubic", "onupdate", "animationSpeedChange", "oncomplete", "animationBounce"));
	}
}
