/*
 * Moves a camera rig that frames a set of target objects. Start reads the camera mode once and
 * sets up the rig for it. After that, LateUpdate moves the rig every frame toward the targets,
 * working in the rig's local space. It also drives a paused dolly clip from how far apart the
 * targets are. StageStartTransition sets the stage-start clip weight and the follow factor that
 * scales all tracking. EndStage and EndStageTimeOut play end clips; while those play, LateUpdate
 * stops moving the rig, so it does not fight their tweens.
 */
using System.Collections;
using UnityEngine;

public class cameraMoverBehaviour : MonoBehaviour {
	/// <summary>
	/// Start reads this only once, so SetCameraMode has to be called before Start runs.
	/// </summary>
	private cameraModeType m_cameraMode;
	public Transform movedCamera;
	private GameObject[] targets;
	private GameObject[] players;
	
	/// <summary>
	/// addTarget and removeTarget set this to 1. LateUpdate lowers it to 0 by deltaTime and scales
	/// the rig offset by (1-s)^2. For example, s = 0.5 gives a factor of 0.25, so the rig eases out
	/// over one second after the target list changes.
	/// </summary>
	private float m_targetSoften;
	
	private bool followAnimation;
	private Transform followPoint;
	private Transform followTarget;
	
	private float dollyValue;
	
	/// <summary>
	/// This stays 0 until StageStartTransition runs. A factor of 0 zeroes the local offset, so
	/// TransformPoint returns the rig's own position and the rig stays where it is.
	/// </summary>
	private float m_followFactor;
	
	private Vector3 m_aimOffset;
	
	private bool highCamera;
	
	private bool m_fadeOnly;
	
	public bool m_linearFogSlide;
	public float m_linearFogStartMin;
	public float m_linearFogStartMax;
	public float m_linearFogEndMin;
	public float m_linearFogEndMax;
	
	public cameraMoverBehaviour() {
		m_cameraMode = cameraModeType.normal;
		m_linearFogStartMin = 6f;
		m_linearFogStartMax = 9f;
		m_linearFogEndMin = 12f;
		m_linearFogEndMax = 20f;
	}
	
	public virtual void  Start() {
		targets = GameObject.FindGameObjectsWithTag("player");
		// players keeps the objects found at Start and feeds the aim direction. Only targets
		// changes through addTarget and removeTarget.
		players = targets;
		m_aimOffset = Vector3.zero;
		
		switch (m_cameraMode) {
		case cameraModeType.normal:
		case cameraModeType.hudless:
			// The dolly clip plays at speed 0, so LateUpdate can scrub it by setting its time
			// directly.
			movedCamera.animation["dollyCameraMove"].speed = 0;
			movedCamera.animation.Play("dollyCameraMove");
			// Putting the start clips on layer 10 lets them override the dolly clip in proportion
			// to the weight that StageStartTransition gives them.
			movedCamera.animation["stageStartFadeOnly"].layer = 10;
			movedCamera.animation["stageStartCameraMove"].layer = 10;
			movedCamera.animation["stageStartHighCameraMove"].layer = 10;
			
			// Casts a ray at height 0.5, 2.5 units along (sin yaw, -cos yaw) against layers 9 and
			// 11. With yaw 0 the end point is (0, 0.5, -2.5). A hit picks the high start clip and
			// sets highCamera, which StageStartTransition reads later.
			int layerMask = (1 << 9) | (1 << 11);
			float angle = transform.eulerAngles.y;
			if (Physics.Linecast(transform.position + new Vector3(0, 0.5f, 0), transform.position + new Vector3(Mathf.Sin(angle  * Mathf.Deg2Rad) * 2.5f, 0.5f, -Mathf.Cos(angle  * Mathf.Deg2Rad) * 2.5f), layerMask)) {
				highCamera = true;
				movedCamera.animation.Play("stageStartHighCameraMove");
			} else {
				movedCamera.animation.Play("stageStartCameraMove");
			}
			break;
		case cameraModeType.isometric:
			movedCamera.camera.orthographic = true;
			Vector3 isoCameraAngle = movedCamera.localEulerAngles;
			isoCameraAngle.x = 45f;
			movedCamera.localEulerAngles = isoCameraAngle;
			Vector3 curIsoPosition = movedCamera.localPosition;
			curIsoPosition.z = -5f;
			movedCamera.localPosition = curIsoPosition;
			break;
		case cameraModeType.closeIn:
			Vector3 closeInCameraAngle = movedCamera.localEulerAngles;
			closeInCameraAngle.x = 45;
			movedCamera.localEulerAngles = closeInCameraAngle;
			movedCamera.camera.fieldOfView = 30f;
			Vector3 curCloseInPosition = movedCamera.localPosition;
			curCloseInPosition.z = -5f;
			movedCamera.localPosition = curCloseInPosition;
			break;
		}
	}
	
	public virtual float EndStage(Vector3 focusPosition) {
		int layerMask = (1 << 9) | (1 << 11);
		float angle = transform.eulerAngles.y;
		// turn counts 15-degree steps away from the current yaw. Its final sign says which way the
		// rig rotates.
		int turn = 0;
		bool finishedTurn = false;
		switch (m_cameraMode) {
		case cameraModeType.normal:
		case cameraModeType.hudless:
			// At each step, two rays of length 1.3 at ±10 degrees are tested, first around
			// angle+turn·15 and then around angle-turn·15. If the + pair is clear, turn is
			// negated. If the − pair is clear, turn stays as it is. Example: turn 2 with the −
			// pair clear returns angle+30. If nothing is clear after 24 steps, turn is 24, which
			// is a full 360 degrees.
			while (!finishedTurn && turn < 24) {
				if (!Physics.Linecast(focusPosition + new Vector3(0, 0.5f, 0), focusPosition + new Vector3(Mathf.Sin((angle + 10 + turn * 15) * Mathf.Deg2Rad) * 1.3f, 0.5f, -Mathf.Cos((angle + 10 + turn * 15) * Mathf.Deg2Rad) * 1.3f), layerMask) && !Physics.Linecast(focusPosition + new Vector3(0, 0.5f, 0), focusPosition + new Vector3(Mathf.Sin((angle - 10 + turn * 15) * Mathf.Deg2Rad) * 1.3f, 0.5f, -Mathf.Cos((angle - 10 + turn * 15) * Mathf.Deg2Rad) * 1.3f), layerMask)) {
					finishedTurn = true;
					turn *= -1;
				}
				else if (!Physics.Linecast(focusPosition + new Vector3(0, 0.5f, 0), focusPosition + new Vector3(Mathf.Sin((angle + 10 - turn * 15) * Mathf.Deg2Rad) * 1.3f, 0.5f, -Mathf.Cos((angle + 10 - turn * 15) * Mathf.Deg2Rad) * 1.3f), layerMask) && !Physics.Linecast(focusPosition + new Vector3(0, 0.5f, 0), focusPosition + new Vector3(Mathf.Sin((angle - 10 - turn * 15) * Mathf.Deg2Rad) * 1.3f, 0.5f, -Mathf.Cos((angle - 10 - turn * 15) * Mathf.Deg2Rad) * 1.3f), layerMask)) {
					finishedTurn = true;
				} else {
					turn++;
				}
			}
			
			// With turn 0 the current heading was clear, so no rotation tween is started.
			if (turn != 0) {
				iTween.RotateTo(gameObject, iTween.Hash("y", (angle + turn * 15), "time", 4f, "transition", "easeInCubic"));
			}
			movedCamera.animation.CrossFade("stageClearCameraMove");
			break;
		}
		// This runs in every mode and uses the same 4 seconds as the rotation tween. The return
		// value is the final yaw.
		iTween.MoveTo(gameObject, focusPosition, 4f);
		return (angle + turn * 15);
	}
	
	public virtual void  EndStageTimeOut() {
		switch (m_cameraMode) {
		case cameraModeType.normal:
		case cameraModeType.hudless:
			movedCamera.animation.CrossFade("timeOutCameraMove", 2.5f);
			break;
		}
	}
	
	public virtual void  FadeOnly() {
		m_fadeOnly = true;
		movedCamera.animation.Play("stageStartFadeOnly");
	}
	
	/// <summary>
	/// The value sets the weight of whichever start clip Start or FadeOnly chose. The follow factor
	/// is its complement: 1 gives no tracking and 0 gives full tracking.
	/// </summary>
	public virtual void  StageStartTransition(float value) {
		switch (m_cameraMode) {
		case cameraModeType.normal:
		case cameraModeType.hudless:
			if (m_fadeOnly) {
				movedCamera.animation["stageStartFadeOnly"].weight = value;
			} else if (highCamera) {
				movedCamera.animation["stageStartHighCameraMove"].weight = value;
			} else {
				movedCamera.animation["stageStartCameraMove"].weight = value;
			}
			break;
		}
		m_followFactor = 1 - value;
	}
	
	public virtual void  LateUpdate() {
		if (movedCamera.animation.IsPlaying("stageClearCameraMove") || movedCamera.animation.IsPlaying("timeOutCameraMove")) {
			return;
		}
		Vector3 targetFrustrum = Vector3.zero;
		// These bounds are filled only on the multi-target path. The single-target path uses the
		// target's local point as it is.
		float lowX = Mathf.Infinity;
		float highX = 0;
		
		float lowZ = Mathf.Infinity;
		float highZ  = 0;
		Vector3 aimVector = new Vector3();
		// Sums each player's forward direction in rig space and normalizes the result. The offset
		// then drifts toward it at half a unit per second, which softens the framing.
		foreach (GameObject player in players) {
			aimVector += transform.InverseTransformDirection(player.transform.TransformDirection(Vector3.forward));
		}
		aimVector.Normalize();
		m_aimOffset = Vector3.Lerp(m_aimOffset, aimVector * m_followFactor, Time.deltaTime * 0.5f);

		if (targets.Length == 1) {
			targetFrustrum = transform.InverseTransformPoint(targets[0].transform.position);
		} else {		
			foreach (GameObject target in targets) {
				float zPos = transform.InverseTransformPoint(target.transform.position).z;
				
				if (zPos < lowZ) {
					lowZ = zPos;
				}
				if (zPos > highZ) {
					highZ = zPos;
				}
			}
			
			foreach (GameObject target in targets) {
				Vector3 posVec = transform.InverseTransformPoint(target.transform.position);
				// Shrinks x for targets farther away than the nearest one. InverseLerp(lowZ+18,
				// lowZ, z) is 1 at lowZ and 0 at lowZ+18 or beyond. A target at lowZ+9 keeps half
				// its x.
				posVec.x = posVec.x * Mathf.InverseLerp(lowZ + 18,lowZ,posVec.z);
				if (posVec.x < lowX) {
					lowX = posVec.x;
				}
				if (posVec.x > highX) {
					highX = posVec.x;
				}
			}
			
			targetFrustrum.x = (highX + lowX)*0.5f;
			// Places the framing point 40% of the way from the nearest target to the farthest one,
			// rather than at the midpoint.
			targetFrustrum.z = lowZ + (highZ - lowZ) * 0.4f;
			
			
			if (m_cameraMode == cameraModeType.normal || m_cameraMode == cameraModeType.hudless) {
				// The factor is 0 when both spreads are at most 4, with x scaled by aspect, and 1
				// at 7 or more. The larger of the two wins. Example: aspect 1.5 and an x spread of
				// 7.5 gives (7.5-6)/4.5 = 0.33, and a z spread of 5.5 gives 0.5, so the factor is
				// 0.5.
				float dollyFactor = Mathf.Max(
					Mathf.InverseLerp(4 * Camera.main.camera.aspect,7 * Camera.main.camera.aspect,highX-lowX), 
					Mathf.InverseLerp(4,7,highZ-lowZ));
				
				// The factor is used as clip time in seconds, so only the first second of the
				// dolly clip is ever reached. The time eases toward it at a rate of 5 per second.
				movedCamera.animation["dollyCameraMove"].time = Mathf.Lerp(movedCamera.animation["dollyCameraMove"].time, dollyFactor, Time.deltaTime * 5);
				
				if (m_linearFogSlide == true) {
					// Example: a factor of 0.5 with the default limits gives fog from 7.5 to 16.
					RenderSettings.fogStartDistance = Mathf.Lerp(m_linearFogStartMin, m_linearFogStartMax, dollyFactor);
					RenderSettings.fogEndDistance = Mathf.Lerp(m_linearFogEndMin, m_linearFogEndMax, dollyFactor);
				}
			}
		}
		targetFrustrum = (targetFrustrum+m_aimOffset * 0.75f) * m_followFactor;
		
		if (m_targetSoften != 0) {
			m_targetSoften = Mathf.Max(0, m_targetSoften - Time.deltaTime);
			targetFrustrum *= (1-m_targetSoften)*(1-m_targetSoften);
		}

		// A single target snaps the rig straight to the point. Several targets ease the rig toward
		// it at a rate of 5 per second.
		if (targets.Length == 1) {
			transform.position = transform.TransformPoint(targetFrustrum);
		} else {
			transform.position = Vector3.Lerp(transform.position,transform.TransformPoint(targetFrustrum),Time.deltaTime * 5);
		}
		
		// While the follow animation is active it overrides the camera's own placement. The FOV is
		// read from the target's local yaw: a yaw of 300 gives a FOV of 60.
		if (followAnimation) {
			movedCamera.position = followPoint.position;
			movedCamera.LookAt(followTarget);
			movedCamera.camera.fieldOfView = 360 - followTarget.localEulerAngles.y;
		}
		
	}
	
	/// <summary>
	/// This must run through StartCoroutine. When animTime ends it clears the aim offset and hands
	/// control back to the normal tracking.
	/// </summary>
	public virtual IEnumerator setFollowAnimation(Transform folPoint, Transform folTarget, float animTime) {
		followAnimation = true;
		followPoint = folPoint;
		followTarget = folTarget;
		yield return new WaitForSeconds(animTime);
		m_aimOffset = Vector3.zero;
		followAnimation = false;
	}
	
	public virtual void  addTarget(GameObject newTarget) {
		// Rebuilds the array with one more entry. Duplicates are not checked, so the same object
		// can be added twice.
		UnityScript.Lang.Array tmList = new UnityScript.Lang.Array(targets);
		tmList.Add(newTarget);
		targets = (( tmList.ToBuiltin(typeof(GameObject))) as GameObject[]);
		m_targetSoften = 1;
	}
	
	public virtual void removeTarget(GameObject _target) {
		UnityScript.Lang.Array tmList = new UnityScript.Lang.Array(targets);
		// Removes only the first match. If nothing matches, the list stays the same, but softening
		// still restarts.
		for (int index = 0; index < tmList.length; index++) {
			if (Boo.Lang.Runtime.RuntimeServices.EqualityOperator(tmList[index], _target)) {
				tmList.RemoveAt(index);
				break;
			}
		}
		targets = (( tmList.ToBuiltin(typeof(GameObject))) as GameObject[]);
		m_targetSoften = 1;
	}
	
	/// <summary>
	/// Returns false for closeIn and hudless and true for every other mode.
	/// </summary>
	public virtual bool HudVisible() {
		bool value = m_cameraMode != cameraModeType.closeIn;
		if (value) {
			value = !(m_cameraMode == cameraModeType.hudless);
		}
		return value;
	}
	
	public virtual void SetCameraMode(cameraModeType _cameraMode) {
		m_cameraMode = _cameraMode;
	}
	
	/// <summary>
	/// This has an effect only in closeIn mode, where it sets the camera's local x.
	/// </summary>
	public virtual void SetFrameOffset(float _offset) {
		if (m_cameraMode == cameraModeType.closeIn) {
			Vector3 pos = movedCamera.localPosition;
			pos.x = _offset;
			movedCamera.localPosition = pos;
		} 
	}
	
	/// <summary>
	/// This has an effect only in isometric mode, where it sets an absolute world yaw rather than
	/// adding to the current one.
	/// </summary>
	public virtual void SetRotationOffset(float _offset) {
		if (m_cameraMode == cameraModeType.isometric) {
			transform.rotation = Quaternion.Euler(0, _offset, 0);
		} 
	}
	
	
	public virtual void Main() {
	}
}
