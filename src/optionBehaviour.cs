/*
 * Runs a helper pod that drops onto a player, follows a dock slot beside them, fires when the
 * player fires, and later rises away and destroys itself. characterState 1 is falling in, 0 is
 * docked and firing, 2 is leaving, and 3 is a stage-clear idle dance. FixedUpdate first applies a
 * steering force toward the point for the current state, then runs that state's logic and its
 * transitions. registerPlayer and extendTime can be called from outside to retarget the pod or
 * lengthen its life.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class optionBehaviour : MonoBehaviour {
	private Transform playerTarget;
	private cactus_behaviour playerTargetScript;
	private int characterState;
	public Transform bodyMesh;
	public Transform optionModel;
	public Transform muzzleParticles;
	public Animation m_fireLight;
	public float m_fireLightRate=0.1f;
	public int dockPosition=1;
	public float maxTime=15;
	/// <summary>
	/// This is the docked lifetime in seconds, counted down only in state 0 and capped at twice
	/// maxTime by extendTime.
	/// </summary>
	private float timeRemaining;
	private float timeRemainingDance;
	private float stageClearInterval;
	public Transform fireParticles;
	public AudioSource weaponSound;
	private Transform shadowParticles;
	public float shadowSize=1;
	/// <summary>
	/// This is a 0 to 1 shadow strength taken from the pod's height.
	/// </summary>
	private float shadowAlpha=1;
	
	public void Awake () {
		// These defaults come from the object tagged player. registerPlayer can later replace them
		// with a specific owner.
		playerTarget = GameObject.FindWithTag("player").transform;
		playerTargetScript = playerTarget.GetComponent("cactus_behaviour") as cactus_behaviour;
		shadowParticles = GameObject.Find("shadowParticles").transform;
		timeRemaining = maxTime;
		timeRemainingDance = Random.Range(1.4f, 5.8f);
		stageClearInterval = Random.Range(0.9f, 1.1f);
	}
	
	public void registerPlayer (Transform ownerTarget) {
		playerTarget = ownerTarget;
		// The pod jumps to a drop point 6 units plus half a unit per dock slot above the owner.
		transform.position = playerTarget.TransformPoint(new Vector3(0, 6 + (dockPosition * 0.5f), -0.1f));
		playerTargetScript = playerTarget.GetComponent("cactus_behaviour") as cactus_behaviour;
		// The player ID is passed on to the fire particles, and the call does not require a
		// receiver.
		fireParticles.SendMessage("registerPlayerID", playerTargetScript.playerID, SendMessageOptions.DontRequireReceiver);
		bodyMesh.renderer.material.SetColor("_Silhouette", playerTargetScript.getSilhouette());
	}
	
	public void extendTime () {
		timeRemaining += maxTime;
		// For example, with maxTime 15 and 20 left, the total becomes 35 and is clamped to 30.
		if (!(timeRemaining <= maxTime * 2)) timeRemaining = maxTime*2;
		// A pod that was leaving goes back to the falling state and drops down to dock again.
		if (characterState == 2) characterState = 1;
	}
	
	public void Start () {
		// The fire animation is additive on a high layer, so it plays over the open and idle
		// clips.
		optionModel.animation["fire"].layer = 10;
		optionModel.animation["fire"].blendMode = AnimationBlendMode.Additive;
		characterState = 1;
		transform.position = playerTarget.TransformPoint(new Vector3(0, 6 + (dockPosition * 0.5f), -0.1f));
		shadowAlpha = 0;
		// A downward push starts the drop. State 1 switches to docked once the pod falls below y
		// 1.
		rigidbody.AddForce(new Vector3(0, -1, 0) * 200);
	}
	
	public void FixedUpdate () {
		Vector3 velocity = default(Vector3);
		bool firing = playerTargetScript.getFiring();
		if (characterState < 2) {
			if (firing) transform.rotation = playerTarget.rotation; else transform.rotation = Quaternion.Lerp(transform.rotation, playerTarget.rotation, Time.deltaTime * 6);
			// This mask covers layers 9 and 11.
			int enviroLayer = (1<<9) | (1<<11);
			// When geometry on those layers blocks the line from the player to the pod, the pod
			// becomes a trigger and is pulled to the player's centre rather than its dock slot, so
			// it can pass through.
			if (Physics.Linecast(playerTarget.position + new Vector3(0, 0.5f, 0), transform.position, enviroLayer)) {
				if (!transform.collider.isTrigger) transform.collider.isTrigger = true;
				velocity = playerTarget.TransformPoint(new Vector3(0, 0.5f, 0)) - transform.position;
			} else {
				if (transform.collider.isTrigger) transform.collider.isTrigger = false;
				// Each dock slot sits 0.5 units further along the player's local x axis.
				velocity = playerTarget.TransformPoint(new Vector3(dockPosition * 0.5f, 0.5f, -0.2f)) - transform.position;
			}
		} else if (characterState == 3) {
			// In stage clear the dock target and the facing bob on small sine waves, which gives
			// an idle hover.
			velocity = playerTarget.TransformPoint(new Vector3((dockPosition * 0.5f) + Mathf.Sin(Time.time * 2.1f) * 0.01f, 0.5f + Mathf.Sin(Time.time * stageClearInterval) * 0.05f, -0.2f + Mathf.Sin(Time.time * 1.76f) * 0.01f)) - transform.position;
			transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(playerTarget.eulerAngles + new Vector3(0, Mathf.Sin(Time.time * stageClearInterval) * 10, 0)), Time.deltaTime * 6);
		} else velocity = playerTarget.TransformPoint(new Vector3(dockPosition * 0.5f, 10, -0.2f)) - transform.position;
		// Clamping the vector to length 1 caps the steering force at 2000 times deltaTime.
		if (!(velocity.magnitude <= 1)) velocity = Vector3.Normalize(velocity);
		if (characterState != 3) {
			// While the open or close animation plays outside stage clear, the vertical pull drops
			// to 5 percent.
			if (optionModel.animation.IsPlaying("open") || optionModel.animation.IsPlaying("close")) velocity.y = velocity.y * 0.05f;
		}
		rigidbody.AddForce(velocity * 2000 * Time.deltaTime);
		switch (characterState) {
			case 0:
			if (firing) {
				fireParticles.particleEmitter.emit = true;
				muzzleParticles.particleEmitter.emit = true;
				optionModel.animation.Play("fire");
				// The fire light restarts when it has stopped or once its clip time passes
				// m_fireLightRate, each time at a random angle.
				if (!m_fireLight.isPlaying || !(m_fireLight[m_fireLight.clip.name].time <= m_fireLightRate)) {
					m_fireLight.transform.localEulerAngles = (new Vector3(Random.Range(0.0f, 360), 90, Random.Range(60.0f, 120.0f)));
					m_fireLight.Rewind();
					m_fireLight.Play();
				}
				if (!weaponSound.isPlaying) weaponSound.Play();
			} else {
				fireParticles.particleEmitter.emit = false;
				muzzleParticles.particleEmitter.emit = false;
				optionModel.animation.Stop("fire");
				weaponSound.Stop();
			}
			if (playerTargetScript.getCharacterState() == (int)avatarState.stageClear) characterState = 3; else {
				timeRemaining -= Time.deltaTime;
				// The pod leaves when its time runs out or when the player can no longer be
				// targeted. Firing effects stop first, then close and ball play in that order.
				if (timeRemaining <= 0 || !playerTargetScript.getCharacterTargetable()) {
					characterState = 2;
					fireParticles.particleEmitter.emit = false;
					muzzleParticles.particleEmitter.emit = false;
					optionModel.animation.Stop("fire");
					weaponSound.Stop();
					optionModel.animation.CrossFade("close");
					optionModel.animation.CrossFadeQueued("ball");
				}
			}
				break;
			case 1:
				// The shadow goes from 1 at height 1 to 0 at height 5. For example, at y 3 it is
				// 0.5. Heights outside that range clamp.
				shadowAlpha = Mathf.Lerp(1, 0, (transform.position.y - 1f) / 4);
			if (!(transform.position.y >= 1)) {
				characterState = 0;
				shadowAlpha = 1;
				optionModel.animation.Play("open");
				optionModel.animation.CrossFadeQueued("idle");
				// A random start point in the weapon sound clip keeps several pods from sounding
				// in step.
				weaponSound.time = Random.Range(0.0f, weaponSound.clip.length);
			} else if (!playerTargetScript.getCharacterTargetable() && playerTargetScript.getCharacterState() != (int)avatarState.stageClear) characterState = 2;
				break;
			case 2:
				shadowAlpha = Mathf.Lerp (1,0,(transform.position.y-1f)/4);
				// The pod is destroyed once it has risen above y 6.
				if (!(transform.position.y <= 6)) Destroy(gameObject);
				break;
			case 3:
				timeRemainingDance -= Time.deltaTime;
				if (!(timeRemainingDance > 0)) {
					// After each close, open and idle sequence, the next one waits a random 3.5 to
					// 10 seconds.
					timeRemainingDance = Random.Range(3.5f, 10);
					optionModel.animation.CrossFade("close");
					optionModel.animation.CrossFadeQueued("open");
					optionModel.animation.CrossFadeQueued("idle");
				}
				break;
		}
	}
}
