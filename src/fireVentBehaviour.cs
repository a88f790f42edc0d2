/*
 * Drives a turning fire vent whose single control value is the speed of the "whitebox_fire_turn"
 * animation. Each advanceState call moves to the next of six stages and tweens that speed with
 * iTween. Every tween step goes through animationSpeedChange, which also sets the light holder's
 * yaw. Some stages then hand off to animationBounce, which keeps flipping the speed's sign. Update
 * flickers the light and ties the audio to the current speed.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class fireVentBehaviour : MonoBehaviour
{
	private int currentState;

	public Transform fireLight;

	public Transform lightHolder;

	private float fireLightPosition;

	private float fireLightAngle;

	public AudioSource fireSound;

	public virtual void Start()
	{
		// Starts the turn at half speed, which also sets the light holder's yaw to -4 degrees.
		this.animationSpeedChange(0.5f);
		this.audio.pitch = 0.5f;
		this.fireLightPosition = this.fireLight.localPosition.z;
		// Base spot angle; Update adds 0 to 6 degrees of random flicker to it each frame.
		this.fireLightAngle = this.fireLight.light.spotAngle;
	}

	public virtual void Update()
	{
		this.fireLight.light.spotAngle = this.fireLightAngle + UnityEngine.Random.Range(0f, 6f);
		this.fireLight.light.color = Color.Lerp(new Color(1f, 0, 0, 1f), new Color(0.9f, 0, 0, 1f), UnityEngine.Random.value);
		// Pitch uses the absolute speed, so turning in reverse sounds the same. For example, speed
		// -1.5 at timeScale 1 gives pitch 1.5.
		this.audio.pitch = (Mathf.Abs(this.animation["whitebox_fire_turn"].speed) * Time.timeScale);
		// Volume is a quarter of the absolute speed, clamped to 0.1..0.5. Speed 1 gives 0.25, and
		// speed 8 gives 2, which is clamped to 0.5.
		this.audio.volume = Mathf.Clamp(Mathf.Abs(this.animation["whitebox_fire_turn"].speed) * 0.25f, 0.1f, 0.5f);
		this.fireSound.pitch = Time.timeScale;
	}

	public virtual void advanceState(int value)
	{
		// The stage goes up by one per call. From the seventh call on no branch matches, so
		// whatever tween is running carries on.
		this.currentState++;
		int state = this.currentState;
		if (state == 1)
		{
			// Stopping the running tween first keeps an earlier ramp or bounce chain from fighting
			// this one over the speed.
			iTween.Stop(this.gameObject);
			Hash hashVar0 = new Hash();
			hashVar0.Add("from", this.animation["whitebox_fire_turn"].speed);
			hashVar0.Add("to", -1.5f);
			hashVar0.Add("time", 1f);
			hashVar0.Add("easetype", "easeInOutCubic");
			hashVar0.Add("onupdate", "animationSpeedChange");
			iTween.ValueTo(this.gameObject, hashVar0);
		}
		else if (state == 2)
		{
			iTween.Stop(this.gameObject);
			Hash hashVar1 = new Hash();
			hashVar1.Add("from", this.animation["whitebox_fire_turn"].speed);
			hashVar1.Add("to", 1f);
			hashVar1.Add("time", 4f);
			hashVar1.Add("easetype", "easeInOutCubic");
			hashVar1.Add("onupdate", "animationSpeedChange");
			// Once the ramp reaches 1, animationBounce swings the speed between 1 and -1.
			hashVar1.Add("oncomplete", "animationBounce");
			iTween.ValueTo(this.gameObject, hashVar1);
		}
		else if (state == 3)
		{
			iTween.Stop(this.gameObject);
			Hash hashVar2 = new Hash();
			hashVar2.Add("from", this.animation["whitebox_fire_turn"].speed);
			hashVar2.Add("to", 8f);
			hashVar2.Add("time", 1f);
			hashVar2.Add("easetype", "easeInOutCubic");
			hashVar2.Add("onupdate", "animationSpeedChange");
			iTween.ValueTo(this.gameObject, hashVar2);
		}
		else if (state == 4)
		{
			iTween.Stop(this.gameObject);
			Hash hashVar3 = new Hash();
			hashVar3.Add("from", this.animation["whitebox_fire_turn"].speed);
			hashVar3.Add("to", -1.25f);
			hashVar3.Add("time", 1f);
			hashVar3.Add("easetype", "easeInOutCubic");
			hashVar3.Add("onupdate", "animationSpeedChange");
			hashVar3.Add("oncomplete", "animationBounce");
			iTween.ValueTo(this.gameObject, hashVar3);
		}
		else if (state == 5)
		{
			iTween.Stop(this.gameObject);
			Hash hashVar4 = new Hash();
			hashVar4.Add("from", this.animation["whitebox_fire_turn"].speed);
			hashVar4.Add("to", 2f);
			hashVar4.Add("time", 2f);
			hashVar4.Add("easetype", "easeInOutCubic");
			hashVar4.Add("onupdate", "animationSpeedChange");
			hashVar4.Add("oncomplete", "animationBounce");
			iTween.ValueTo(this.gameObject, hashVar4);
		}
		else if (state == 6)
		{
			iTween.Stop(this.gameObject);
			Hash hashVar5 = new Hash();
			hashVar5.Add("from", this.animation["whitebox_fire_turn"].speed);
			hashVar5.Add("to", 0f);
			hashVar5.Add("time", 2f);
			hashVar5.Add("easetype", "easeInOutCubic");
			hashVar5.Add("onupdate", "animationSpeedChange");
			iTween.ValueTo(this.gameObject, hashVar5);
		}
	}

	public virtual void animationSpeedChange(float value)
	{
		this.animation["whitebox_fire_turn"].speed = value;
		// Yaw is -8 degrees per unit of speed, so speed 2 gives -16 and speed -1.5 gives 12.
		float rotation = value * (-8f);
		Vector3 localEuler = this.lightHolder.localEulerAngles;
		localEuler.y = rotation;
		this.lightHolder.localEulerAngles = localEuler;
	}

	public virtual void animationBounce()
	{
		// Waits 4 s, then eases the speed to its negation over 3 s and schedules itself again. The
		// vent keeps reversing until advanceState stops the tween.
		Hash hashVar0 = new Hash();
		hashVar0.Add("from", this.animation["whitebox_fire_turn"].speed);
		hashVar0.Add("to", -this.animation["whitebox_fire_turn"].speed);
		hashVar0.Add("delay", 4f);
		hashVar0.Add("time", 3f);
		hashVar0.Add("easetype", "easeInOutCubic");
		hashVar0.Add("onupdate", "animationSpeedChange");
		hashVar0.Add("oncomplete", "animationBounce");
		iTween.ValueTo(this.gameObject, hashVar0);
	}
}
