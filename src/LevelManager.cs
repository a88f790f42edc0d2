/*
 * Runs one stage from spawn to result. Awake spawns either one avatar or a ring of avatars around
 * the camera mover. Start sets up audio, fades the camera in and handles the boss intro. Update
 * drives the countdown, per-player chain timers, the lowpass envelope, typed dialogue and the
 * end-of-stage check. Other objects report time pickups, volts, kills and deaths through the add
 * and collect methods, which update the shared playerStats array, the team score on the HUD and a
 * crown that follows the top scorer. levelComplete ends the stage when the timer reaches exactly
 * zero or when every enemy is dead; the second case starts stageClear, which grades and stores the
 * score, while music follows a kill-driven intensity or steps through phase tracks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Divisor that turns m_intensityKillBump into m_intensity in CalculateIntensity. When music is
	/// on, Start multiplies it by GameManager.GetIntensityFactor; unscaled, a bump of 1500 gives
	/// intensity 0.5.
	/// </summary>
	public int m_intensityPeak = 3000;
	
	private float m_intensityEnemy;
	/// <summary>
	/// Running sum of enemy scores from counted kills. It is halved on each player death and
	/// decayed toward zero by CalculateIntensity.
	/// </summary>
	private float m_intensityKillBump;
	/// <summary>
	/// Set to 1 on each counted kill and lowered by 0.06 per CalculateIntensity call. While it is
	/// above zero it slows the decay of the kill bump, and at 1 it stops that decay.
	/// </summary>
	private float m_intensityKillPause;
	/// <summary>
	/// Smoothed intensity passed to the music manager. It jumps up to a higher target at once but
	/// falls back gradually.
	/// </summary>
	private float m_intensity;
	
	public float timeToWaitForComplete = 5f;
	public Transform m_audioController;
	public MusicManagerScript m_musicManager;
	/// <summary>
	/// Multiplier on the music manager volume. It steps down a tenth per second in the last ten
	/// seconds, returns to 1 in collectTime, and slides to zero over four seconds once
	/// m_musicFadeOut is set.
	/// </summary>
	private float m_musicFade = 1f;
	private bool m_musicFadeOut;
	/// <summary>
	/// In intensity mode CalculateIntensity picks among m_musicLevels by intensity; in phase mode
	/// the track changes only through AdvanceTrack and ResetTrack.
	/// </summary>
	public musicType m_musicLevelsType = musicType.intensity;
	public string[] m_musicLevels;
	/// <summary>
	/// Index into m_musicLevels of the track last started.
	/// </summary>
	private int m_musicLevelsCurrent;
	
	/// <summary>
	/// Seconds left on the countdown. Update lowers it, collectTime raises it to at most 60, and
	/// Update clamps it to exactly 0 so that levelComplete can test for equality.
	/// </summary>
	public float levelTime = 60f;
	/// <summary>
	/// Seconds; finishing under this earns a time bonus in stageClear.
	/// </summary>
	public int levelGoalTime = 120;
	/// <summary>
	/// Score that, scaled up by player count in stageClear, maps to a grade fraction of 1.0.
	/// </summary>
	public int m_levelGoalScore = 300000;
	public float m_levelMusicVolume = 0.35f;
	public AudioClip levelTimeWarning;
	public AudioClip levelTimeOver;
	public AudioClip levelTimeIncrease;
	public float m_timeIncreaseVolume = 0.6f;
	private bool musicEnabled;
	
	public LowpassEffect[] m_effectLowpass;
	private int m_effectLowpassID;
	private bool m_effectLowpassActive;
	private float m_effectLowpassTime;
	private float m_effectLowpassFrequency;
	private AudioLowPassFilter m_effectLowpassComponent;
	
	private AudioSource levelTimeWarningSource;
	private AudioSource levelTimeIncreaseSource;
	public float startDelay = 0f;
	public float clearDelay = 0f;
	public int m_characterUnlockOnComplete;
	
	public bool m_fadeScorchMarks = true;
	public float logFrequency = 0.5f;

	public bool tutorialMode = false;
	public bool deathmatchMode = false;
	
	/// <summary>
	/// Seconds the countdown has actually run, used for the time bonus.
	/// </summary>
	private float totalLevelTime = 0;

	private int totalEnemyCount;
	private bool allEnemiesAreDead = false;
	private float timeSinceAllDead = 0f;

	private bool timeOver = false;
	private float timeSinceTimeOver = 0f;

	private GameObject spawnManager;
	private GameObject gameManager;
	
	public bool scoreInvalidThisLevel = false;
	/// <summary>
	/// Seconds a kill keeps a chain alive, multiplied by the kill's chain factor.
	/// </summary>
	public float chainTime = 2.5f;
	/// <summary>
	/// A chained kill that lands before the chain timer has dropped this far below its cap gets the
	/// boosted multiplier in addPlayerKill.
	/// </summary>
	public float chainDoubleTime = 0.25f;
	
	/// <summary>
	/// At 1 the countdown cannot reach zero because a second is added back; at 2 or more the timer
	/// freezes and getTime reports 60.
	/// </summary>
	private int tutorialState = 0;
	
	private bool timerPaused = false;
	
	private HUDBehaviour hudScript;

	public GameObject levelScript;

	public Transform avatarAttach;
	public Transform crownPrefab;
	private float m_crownBarkTime;
	public Transform ringPrefab;
	public Transform iconPrefab;
	public Texture2D[] iconTextures;
	private crownBehaviour crown;
	/// <summary>
	/// Player ID wearing the crown; only meaningful once crown exists.
	/// </summary>
	private int crownID;
	/// <summary>
	/// Top scorer picked by evaluateWinner. Player dialogue lines use this player as speaker, and
	/// the player's input can drive dialogue.
	/// </summary>
	private int m_stageWinner;
	/// <summary>
	/// Crown holder before the current one. Each transfer shifts it into m_lastCrownID, so a player
	/// who regains the crown can be recognised.
	/// </summary>
	private int m_tempCrownID = -1;
	private int m_lastCrownID = -1;
	
	/// <summary>
	/// Indexed by player ID. Main fills each slot, and the chain, score, crown and grading code all
	/// read and write it.
	/// </summary>
	private playerStatsType[] playerStats = new playerStatsType[4]; // array[0...3] - temp array to hold player data
	/// <summary>
	/// Set in Awake to one less than the number of spawned avatars, so it is 0 in the tutorial.
	/// Zero disables crowns, and stageClear sizes its snapshot arrays as this plus one.
	/// </summary>
	private int m_playerCount;
	/// <summary>
	/// Avatar index per player ID, read by GetPlayerAvatar for dialogue names.
	/// </summary>
	private int[] m_playerAvatars = new int[4];
	
	private string levelStatheader;
	private UnityScript.Lang.Array levelStats = new UnityScript.Lang.Array();
	
	/// <summary>
	/// Set by dialogueStart and cleared when the last queued line is dismissed; Update types and
	/// advances text only while it is true.
	/// </summary>
	private bool m_dialogueMode;
	/// <summary>
	/// Set when a line is added to an empty queue and cleared by dialogueStart. stageClear waits
	/// while either this or m_dialogueMode is true.
	/// </summary>
	private bool m_dialoguePending;
	/// <summary>
	/// True while the fire trigger is still held from earlier. A held trigger neither speeds typing
	/// nor dismisses a line; a fresh press is needed.
	/// </summary>
	private bool m_dialogueInputDown;
	/// <summary>
	/// Queue of lines. Entry 0 is the one shown, and it is removed when dismissed.
	/// </summary>
	private List<DialogueEntry> m_dialogueStack = new List<DialogueEntry>();
	/// <summary>
	/// Seconds the speaker's talk animation keeps running for the current line.
	/// </summary>
	private float m_dialogueTalkTime;
	/// <summary>
	/// Characters of entry 0 revealed so far.
	/// </summary>
	private int m_dialogueProgress;
	private bool m_dialogueComplete;
	/// <summary>
	/// Time bank for typing. Each time it drops below zero one more character is revealed and
	/// m_dialogueTimeStep is added back.
	/// </summary>
	private float m_dialogueTime;
	public float m_dialogueTimeStep = 0.03f;
	private List<GameObject> m_dialogueParticipants = new List<GameObject>();
	
	private GameObject m_bossDialogue;
	/// <summary>
	/// GameManager's boss skip mode as read in Start. At 0 the intro is played; below 2 the outro
	/// is played and the music keeps running at stage clear.
	/// </summary>
	private int m_bossSkipMode;
	
	/// <summary>
	/// Stores the boss object. Start and stageClear send it dialogueIntro and dialogueOutro, and
	/// its presence gates the HUD and music choices.
	/// </summary>
	public virtual void registerBoss(GameObject _boss) {
		m_bossDialogue = _boss;
	}
	
	public virtual void dialogueAddParticipant(GameObject _participant) {
		m_dialogueParticipants.Add(_participant);
	}
	
	/// <summary>
	/// Queues a line spoken by the stage winner, named after the winner's avatar, with facing -1,
	/// side 1 and colour 0.
	/// </summary>
	public virtual void dialogueAddPlayer(string _text) {
		weaponList wlScript = (weaponList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(weaponList));
		dialogueAdd(_text, wlScript.getAvatarName(GetPlayerAvatar(m_stageWinner)), findPlayerObject(m_stageWinner), -1, 1, 0);
	}
	
	public virtual void dialogueAddPlayer(string _text, GameObject _target) {
		weaponList wlScript = (weaponList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(weaponList));
		GameObject winner = findPlayerObject(m_stageWinner);
		// Facing is the yaw in degrees from the winner to _target, Atan2 of the x difference over
		// the z difference. A target straight along +x gives 90 and one straight along +z gives 0.
		dialogueAdd(_text, wlScript.getAvatarName(GetPlayerAvatar(m_stageWinner)), winner, Mathf.Atan2(_target.transform.position.x - winner.transform.position.x, _target.transform.position.z - winner.transform.position.z) * Mathf.Rad2Deg, 1, 0);
	}
	
	/// <summary>
	/// Forwards with facing -1 and no callback.
	/// </summary>
	public virtual void dialogueAdd(string _text, string _name, GameObject _speaker, int _side, int _color) {
		dialogueAdd(_text, _name, _speaker, -1, _side, _color, null, null, null);
	}
	
	public virtual void dialogueAdd(string _text, string _name, GameObject _speaker, float _facing, int _side, int _color) {
		dialogueAdd(_text, _name, _speaker, _facing, _side, _color, null, null, null);
	}
	
	/// <summary>
	/// Queues a line for any player ID with colour 0 and a callback that is sent when the line is
	/// dismissed.
	/// </summary>
	public virtual void dialogueAddID(string _text, int _playerID, float _facing, int _side, GameObject _callback, string _callbackFunction, object _callbackParam) {
		weaponList wlScript = (weaponList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(weaponList));
		dialogueAdd(_text, wlScript.getAvatarName(GetPlayerAvatar(_playerID)), findPlayerObject(_playerID), _facing, _side, 0, _callback, _callbackFunction, _callbackParam);
	}

	/// <summary>
	/// Appends a line to the queue. If _callback is set, Update sends it _callbackFunction with
	/// _callbackParam when the line is dismissed.
	/// </summary>
	public virtual void dialogueAdd(string _text, string _name, GameObject _speaker, float _facing, int _side, int _color, GameObject _callback, string _callbackFunction, object _callbackParam) {
		DialogueEntry dialogue = new DialogueEntry();
		dialogue.m_text = _text;
		dialogue.m_name = _name;
		dialogue.m_speaker = _speaker;
		dialogue.m_facing = _facing;
		dialogue.m_side = _side;
		dialogue.m_color = _color;
		dialogue.m_callback = _callback;
		dialogue.m_callbackFunction = _callbackFunction;
		dialogue.m_callbackParam = _callbackParam;
		
		m_dialogueStack.Add(dialogue);
		// Only a line added to an empty queue starts the talk animations here; later lines get
		// them when Update moves on to them.
		if(m_dialogueStack.Count == 1) {
			m_dialoguePending = true;
			dialogueTalk();
		}
		
		// Every queued line pauses the countdown, and Update unpauses it once the queue empties.
		setTimerPaused(true);
	}

	/// <summary>
	/// Aims animations at the front line's speaker. The matching player-tagged object talks toward
	/// the line's facing and every other player listens to the speaker; registered participants get
	/// the same through dialogueTalk and dialogueListen messages. The queue must not be empty.
	/// </summary>
	public virtual void dialogueTalk() {
		
		for(int i = 0; i < GameObject.FindGameObjectsWithTag("player").Length; i++) {
			if(GameObject.FindGameObjectsWithTag("player")[i] == m_dialogueStack[0].m_speaker) {
				((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).dialogueTalk(m_dialogueStack[0].m_facing);
			}
			else {
				((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).dialogueListen(m_dialogueStack[0].m_speaker);
			}
		}
		
		foreach(GameObject _guest in m_dialogueParticipants) {
			if(_guest == m_dialogueStack[0].m_speaker) {
				_guest.SendMessage("dialogueTalk", m_dialogueStack[0].m_facing);
			}
			else {
				_guest.SendMessage("dialogueListen", m_dialogueStack[0].m_speaker);
			}
		}
		
	}

	/// <summary>
	/// Shows the front line on the HUD. The first call while dialogue is closed opens the panel and
	/// marks the trigger as held, so a press already down does not skip. Every call resets camera,
	/// side, name and colour. Talk time is length times the step: 40 characters at 0.03 give 1.2
	/// seconds.
	/// </summary>
	public virtual void dialogueStart(Transform _cameraBone) {
		if(!m_dialogueMode) {
			m_dialogueMode = true;
			m_dialoguePending = false;
			m_dialogueInputDown = true;
			
			hudScript.DisplayDialogue(true);
		}
		hudScript.DialogueSetCamera(_cameraBone);
		hudScript.DialogueSetup(m_dialogueStack[0].m_side, m_dialogueStack[0].m_name, m_dialogueStack[0].m_color);
		// Clears the HUD text; Update then types it in one character at a time.
		hudScript.DialogueAdd("", 1f);
		
		m_dialogueTalkTime = m_dialogueStack[0].m_text.Length * m_dialogueTimeStep;
	}

	/// <summary>
	/// Spawns the match before Start runs. It makes sure GameManager(Clone) exists and removes the
	/// player object left from the lobby. It then spawns one avatar (tutorial, FPS debug or zero
	/// actors) or actorCount + 1 avatars in a ring, each set up with ID, input, AI flag, colour and
	/// two weapons. Finally it sets m_playerCount, switches input to gameplay pads and passes
	/// DebugGUI framing settings to the camera mover.
	/// </summary>
	public virtual void Awake () {
		Instantiate(m_audioController);
		spawnManager = GameObject.FindWithTag("spawnmanager");
		hudScript = (HUDBehaviour)GameObject.FindWithTag("hud").GetComponent(typeof(HUDBehaviour));
		timeSinceAllDead = 0f;
		
		// Builds the game manager from the loader object when the level starts without one.
		if(GameObject.Find("GameManager(Clone)") == null)
			Instantiate(((MainGameObjectLoader)GameObject.Find("MainGameObjectLoader").GetComponent(typeof(MainGameObjectLoader))).gameManagerObject);
		if(GameObject.Find("GameManager(Clone)") != null) {
			weaponList wlScript = (weaponList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(weaponList));
		
			// clean up lobby remnant
			GameObject lobbyAvatar = GameObject.FindWithTag("player");
			// Untagged before Destroy because Destroy takes effect at the end of the frame;
			// otherwise player-tag searches later this frame would still find it.
			lobbyAvatar.tag = "Untagged";
			Destroy(lobbyAvatar);
			
			int charIndex;
			Transform thisCharacter = null;
			Transform avatarAttachObj = null;
			Transform avatarRingObj = null;
			bool _aiOnly = false;
			
			GameManager gsScript = (GameManager)GameObject.Find("GameManager(Clone)").GetComponent(typeof(GameManager));
			int actorCount = GameManager.Script().getPlayerCount();
			// When getPlayerCount returns -1, player 0's avatar comes from the DebugAvatar
			// preference, default 0.
			if(actorCount == -1)
				gsScript.setPlayerAvatar(0, PlayerPrefs.GetInt("DebugAvatar", 0));

			actorCount = GameManager.Script().getActorCount();	// number of actors in a match
			Transform spawnSystem = GameObject.Find("Main Camera Mover").transform; // used to attach the camera

			// Single-avatar path. A positive aiCount or the aiOnly preference makes this avatar
			// AI-controlled, except in the tutorial, which uses a human with avatar 0.
			if(actorCount == 0 || tutorialMode) {
				// spawn player only
				// AI Check
				if(PlayerPrefs.GetInt("aiCount") > 0 || PlayerPrefs.GetInt("aiOnly", 0) == 1)
					_aiOnly = true;
				
				// FPS debug mode deactivates Main Camera and spawns DebugGUI's FPS player in its
				// place.
				if(((DebugGUI)GameObject.Find("GameManager(Clone)").GetComponent(typeof(DebugGUI))).getFpsMode()) {
					// FPS mode (attach to camera)
					
					// create basic avatar
					GameObject baseCharacter = GameObject.Find("Main Camera");
					baseCharacter.tag = "Untagged";
					baseCharacter.SetActive(false);
					
					charIndex = gsScript.getPlayerAvatarSafe(0);
					
					thisCharacter = (Transform)Instantiate(((DebugGUI)GameObject.Find("GameManager(Clone)").GetComponent(typeof(DebugGUI))).getFpsPlayer(), spawnSystem.position, spawnSystem.rotation);
					((cactus_behaviour)thisCharacter.GetComponent(typeof(cactus_behaviour))).setup(	0, 
																									gsScript.getPlayerInput(0), 
																									_aiOnly, 
																									wlScript.getAvatarColor(charIndex), 
																									wlScript.getAvatarWeapon(charIndex, 0), 
																									wlScript.getAvatarWeapon(charIndex, 1));
				}
				else {
					if(tutorialMode) {
						m_playerAvatars[0] = 0;
						thisCharacter = (Transform)Instantiate(wlScript.getAvatar(0), spawnSystem.position, spawnSystem.rotation);
						((cactus_behaviour)thisCharacter.GetComponent(typeof(cactus_behaviour))).setup(	0, 
																										gsScript.getPlayerInput(0), 
																										false,
																										wlScript.getAvatarColor(0), 
																										wlScript.getAvatarWeapon(0, 0), 
																										wlScript.getAvatarWeapon(0, 1));
						// Keyboard-based input tints the HUD mouse-aim cursor with the avatar
						// colour.
						if(gsScript.getPlayerInput(0) == inputType.key_and_joypad || gsScript.getPlayerInput(0) == inputType.keyboard)
							hudScript.mouseAimSetColor(wlScript.getAvatarColor(0));
					}
					else {
						// spawn avatar
						charIndex = gsScript.getPlayerAvatarSafe(0);
						m_playerAvatars[0] = charIndex;
						thisCharacter = (Transform)Instantiate(wlScript.getAvatar(charIndex), spawnSystem.position, spawnSystem.rotation);
						((cactus_behaviour)thisCharacter.GetComponent(typeof(cactus_behaviour))).setup(	0, 
																										gsScript.getPlayerInput(0), 
																										_aiOnly,
																										wlScript.getAvatarColor(charIndex), 
																										wlScript.getAvatarWeapon(charIndex, 0), 
																										wlScript.getAvatarWeapon(charIndex, 1));
						if(gsScript.getPlayerInput(0) == inputType.key_and_joypad || gsScript.getPlayerInput(0) == inputType.keyboard)
							hudScript.mouseAimSetColor(wlScript.getAvatarColor(charIndex));
					}
				}
				
				// spawn avatar fx
				if(avatarAttach != null)
					((Transform)Instantiate(avatarAttach, thisCharacter.position, thisCharacter.rotation)).parent = thisCharacter.transform;
			}
			else {
				// spawn multiple players
				// circle
				float offset = 0f;
				// Avatars are spaced evenly over actorCount + 1 slots of a circle. With actorCount
				// 3 the step is 90 degrees and the offset -45, giving angles -45, 45, 135 and 225.
				float circleOffset = 360f / (actorCount + 1);
				switch(actorCount) {
					case 1:
					offset = -90f;
					break;
					case 2:
					offset = 0f;
					break;
					case 3:
					offset = -45f;
					break;
				}
				for(int i = 0; i <= actorCount; i++) {
					// Widens only the sideways (sine) part for later players. With three actors,
					// players 2 and 3 sit 2.4 times further out; with two, players 1 and 2 sit
					// 1.25 times further out.
					float singleOffset = 1f;
					if(actorCount == 3 && i > 1)
						singleOffset = 2.4f;
					else if(actorCount == 2 && i > 0)
						singleOffset = 1.25f;
					// The last aiCount players are AI: with actorCount 3 and aiCount 1, only
					// player 3 qualifies because 3 > 2. The aiOnly preference makes every player
					// AI.
					if(i > (actorCount - PlayerPrefs.GetInt("aiCount")) || PlayerPrefs.GetInt("aiOnly", 0) == 1)
						_aiOnly = true;
					else
						_aiOnly = false;
					charIndex = gsScript.getPlayerAvatarSafe(i);
					m_playerAvatars[i] = charIndex;
					// The position is in the camera mover's local space, scaled by 0.3. With
					// actorCount 1 (offset -90, step 180) the two avatars land at local x -0.3 and
					// +0.3.
					thisCharacter = (Transform)Instantiate(wlScript.getAvatar(charIndex), spawnSystem.TransformPoint(new Vector3(Mathf.Sin((offset + (circleOffset * i)) * Mathf.Deg2Rad) * singleOffset, 0f, Mathf.Cos((offset + (circleOffset * i)) * Mathf.Deg2Rad)) * 0.3f), spawnSystem.rotation);
					((cactus_behaviour)thisCharacter.GetComponent(typeof(cactus_behaviour))).setup(	i, 
																									gsScript.getPlayerInput(i), 
																									_aiOnly, 
																									wlScript.getAvatarColor(charIndex), 
																									wlScript.getAvatarWeapon(charIndex, 0), 
																									wlScript.getAvatarWeapon(charIndex, 1));
					
					if(gsScript.getPlayerInput(i) == inputType.key_and_joypad || gsScript.getPlayerInput(i) == inputType.keyboard)
						hudScript.mouseAimSetColor(wlScript.getAvatarColor(charIndex));
	
					// spawn player ring
					avatarRingObj = (Transform)Instantiate(ringPrefab, thisCharacter.position + new Vector3(0f, 0.01f, 0f), Quaternion.Euler(270f,0,0));
					// Ring and icon take the avatar colour. The icon texture is chosen by player
					// index, so iconTextures needs at least actorCount + 1 entries.
					avatarRingObj.renderer.material.SetColor("_TintColor", wlScript.getAvatarColor(charIndex));
					avatarRingObj.parent = thisCharacter;
					
					// spawn player icon
					Transform icon = (Transform)Instantiate(iconPrefab, thisCharacter.position, Quaternion.identity);
					icon.Find("icon").renderer.material.mainTexture = iconTextures[i];
					icon.Find("icon").renderer.material.SetColor("_TintColor", wlScript.getAvatarColor(charIndex));
					((cactus_behaviour)thisCharacter.GetComponent(typeof(cactus_behaviour))).attachPlayerIcon(icon);

					// spawn avatar attach
					if(avatarAttach != null)
						((Transform)Instantiate(avatarAttach, thisCharacter.position, thisCharacter.rotation)).parent = thisCharacter.transform;
				}
				
			}
			// With zero players no crown is ever created, because the crown code in addPlayerKill
			// only runs when m_playerCount is above zero.
			if(tutorialMode) {
				m_playerCount = 0;	// can't earn crowns
				PlayerPrefs.SetInt("tutorialPlayed", 1);
			}
			else 
				m_playerCount = actorCount;
			
			InputManager.SetGameplayPads();
		}
		
		// Runs after all avatars exist so that VoltBehaviour can find them.
		VoltBehaviour.findPlayers();
		
		((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).SetCameraMode(((DebugGUI)GameObject.Find("GameManager(Clone)").GetComponent(typeof(DebugGUI))).getFrameMode());
		((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).SetFrameOffset(((DebugGUI)GameObject.Find("GameManager(Clone)").GetComponent(typeof(DebugGUI))).getFrameOffset());
		((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).SetRotationOffset(((DebugGUI)GameObject.Find("GameManager(Clone)").GetComponent(typeof(DebugGUI))).getRotationOffset());
	}
	
	public virtual int GetPlayerCount() {
		return m_playerCount;
	}
	
	/// <summary>
	/// Avatar index for a player ID as stored by Awake; valid IDs are 0 to 3.
	/// </summary>
	public virtual int GetPlayerAvatar(int _index) {
		return m_playerAvatars[_index];
	}
	/// <summary>
	/// Coroutine that runs after Awake. It applies volumes, builds sources for the time warning and
	/// time increase clips, starts music and intensity polling, and hides and clips the cursor.
	/// After the camera fade wait it starts the StageStartTransition tween, shows the HUD unless a
	/// boss intro is due, and starts each player's StageStart. A second later it sends the boss its
	/// intro if the skip mode read here was 0.
	/// </summary>
	public virtual IEnumerator Start () {
		
		// Music counts as enabled unless the volumeMusic preference is exactly zero; the default
		// is 0.75.
		musicEnabled = !(PlayerPrefs.GetFloat("volumeMusic", 0.75f) == 0f);
		
		AudioController.SetCategoryVolume("SFX", GameManager.getRawVolume(volumeType.sfx));
		AudioController.SetCategoryVolume("Voice", GameManager.getRawVolume(volumeType.voice));
		AudioController.SetCategoryVolume("Music", GameManager.getRawVolume(volumeType.music));
		
		// Scaled once by the user's music volume; later volume settings use this product.
		m_levelMusicVolume *= GameManager.getVolumeMusic();
		
		lowpassEffectScript.DisableLowpassFilter();
		
		if(levelTimeWarning != null) {
			GameObject goTimeWarning = new GameObject("time warning");
			levelTimeWarningSource = (AudioSource)goTimeWarning.AddComponent(typeof(AudioSource));
			levelTimeWarningSource.priority = 5;
			levelTimeWarningSource.bypassEffects = true;
			levelTimeWarningSource.clip = levelTimeWarning;
			levelTimeWarningSource.volume = GameManager.getVolumeSFX();
			levelTimeWarningSource.loop = false;
			levelTimeWarningSource.playOnAwake = false;
		}
		if(levelTimeIncrease != null) {
			GameObject goTimeWarning = new GameObject("time increase");
			levelTimeIncreaseSource = (AudioSource)goTimeWarning.AddComponent(typeof(AudioSource));
			levelTimeIncreaseSource.priority = 5;
			levelTimeIncreaseSource.bypassEffects = true;
			levelTimeIncreaseSource.clip = levelTimeIncrease;
			levelTimeIncreaseSource.volume = m_timeIncreaseVolume * GameManager.getVolumeSFX();
			levelTimeIncreaseSource.loop = false;
			levelTimeIncreaseSource.playOnAwake = false;
		}
		
		hudScript.setScoreVisibility(!tutorialMode);
		hudScript.setClearStatsVisibility(!tutorialMode);
		
		if(musicEnabled) {
			bool _loop = false;
			
			if((bool)m_musicManager)
				m_musicManager.Setup(m_levelMusicVolume, _loop);
				
			// Scaled once here, so intensity reaches 1 when the kill bump equals the scaled peak.
			m_intensityPeak = (int)(m_intensityPeak * GameManager.GetIntensityFactor());
			
			// Polls intensity about fifteen times a second while music is on; levelComplete
			// cancels it when the stage is cleared.
			InvokeRepeating("CalculateIntensity", 0.0666f, 0.0666f);
		}
		
		if(musicEnabled && m_musicLevels.Length > 0)
			AudioController.PlayMusic(m_musicLevels[0]);
		
		// With scorch fading off, the scorch particle object loses its ParticleAnimator.
		if(!m_fadeScorchMarks) {
			GameObject scorchChildless = GameObject.FindWithTag("scorchparticles");
			Destroy(scorchChildless.GetComponent(typeof(ParticleAnimator)));
		}
		
		AudioListener _audioListener = (AudioListener)FindObjectOfType(typeof(AudioListener));
		// MusicLowpass does nothing unless the audio listener's object carries the lowpass filter
		// fetched here.
		m_effectLowpassComponent = (AudioLowPassFilter)_audioListener.gameObject.GetComponent(typeof(AudioLowPassFilter));
		
		Screen.showCursor = false;
		GameManager.Script().clipCursor(true);
		if(!tutorialMode) {
			yield return new WaitForEndOfFrame();
			
			((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).FadeOnly();
			yield return new WaitForSeconds(1.2f + startDelay);
		
			// The two-second tween is started but not awaited, so the HUD and player stage starts
			// below begin while it runs.
			iTween.ValueTo(
				GameObject.Find("Main Camera Mover"),
				new Hashtable()
				{
					{"from", 1f},
					{"to", 0f},
					{"time", 2f},
					{"easetype", "easeInOutCubic"},
					{"onupdate", "StageStartTransition"}
				}
			);
			
			// Only the non-tutorial path enables mouse aim here.
			if(GameManager.Script().getPlayerInput(0) == inputType.key_and_joypad || GameManager.Script().getPlayerInput(0) == inputType.keyboard)
				hudScript.mouseAimEnable();
		}
		else {
			yield return new WaitForSeconds(1.2f + startDelay);
			
			iTween.ValueTo(
				GameObject.Find("Main Camera Mover"),
				new Hashtable()
				{
					{"from", 1f},
					{"to", 0f},
					{"time", 2f},
					{"easetype", "easeInOutCubic"},
					{"onupdate", "StageStartTransition"}
				}
			);
		}
		m_bossSkipMode = GameManager.Script().getBossSkipMode();
		if(((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).HudVisible()) {
			// With a boss whose intro is still due, the HUD stays hidden here. Otherwise it is
			// shown and, in phase mode, music moves on to the next track if one exists.
			if(m_bossSkipMode > 0 || !m_bossDialogue) {
				StartCoroutine(hudScript.DisplayHUD(true));
				if(m_musicLevelsType == musicType.phase)
					AdvanceTrack();
			}
		}

		for(int p = 0; p < GameObject.FindGameObjectsWithTag("player").Length; p++) {
			StartCoroutine(((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[p].GetComponent(typeof(cactus_behaviour))).StageStart());
		}
		yield return new WaitForSeconds(1);
		
		if(m_bossDialogue) {
			// Stores at least 1 in GameManager; dialogueIntro is sent only when the value read
			// earlier was 0.
			GameManager.Script().setBossSkipMode(Mathf.Max(1, m_bossSkipMode));
			if(m_bossSkipMode == 0)
				m_bossDialogue.SendMessage("dialogueIntro", GameManager.Script().getPlayerAvatar(0));
		}
	}
	
	/// <summary>
	/// Pausing stops all three categories at once. Resuming fades SFX and voice back over 0.1 and
	/// music over 0.3, and the music manager's pitch is 0 while paused and 1 otherwise.
	/// </summary>
	public virtual void PauseMusic(bool _pause) {
		if(_pause) {
			AudioController.PauseCategory("SFX", 0f);
			AudioController.PauseCategory("Voice", 0f);
			AudioController.PauseCategory("Music", 0f);
		}
		else {
			AudioController.UnpauseCategory("SFX", 0.1f);
			AudioController.UnpauseCategory("Voice", 0.1f);
			AudioController.UnpauseCategory("Music", 0.3f);
		}
		if(musicEnabled && (bool)m_musicManager)
			m_musicManager.SetPitch((!_pause) ? 1 : 0);
	}
	
	/// <summary>
	/// On regaining focus during live play, meaning a nonzero time scale and a stage neither
	/// cleared nor timed out, this opens the pause menu for player 0's input and clips the cursor
	/// again.
	/// </summary>
	public virtual void OnApplicationFocus (bool _focus) {
		if(_focus && Time.timeScale != 0 && !allEnemiesAreDead && !timeOver) {
			hudScript.togglePauseMenu(GameManager.Script().getPlayerInput(0));
			GameManager.Script().clipCursor(true);
		}
	}

	public virtual void Update()
	{
		// returning to title screen
		int i;
		// Start or escape from any of the four inputs toggles the pause menu, but only while it is
		// closed and the stage is still running.
		if(!hudScript.getPauseState() && !allEnemiesAreDead && !timeOver) {
			for(i = 0; i < 4; i++) {
				inputType _input = GameManager.Script().getPlayerInput(i);
				if(InputManager.ButtonDown(_input, buttonType.start) || InputManager.ButtonDown(_input, buttonType.escape)) {
					Screen.lockCursor = false;
					hudScript.togglePauseMenu(_input);
				}
			}
		}
		
		// chain timer
		for(i = 0; i < 4; i++) {
			// Chain timers count down from comboTimeCap, and reaching zero ends the chain. The HUD
			// ring shows the fraction left, and the fade triggers once as the timer passes 0.5
			// seconds.
			if(playerStats[i].comboTime > 0f) {
				float oldComboTime = playerStats[i].comboTime;
				playerStats[i].comboTime -= Time.deltaTime;
				if(playerStats[i].comboTime <= 0) {
					playerStats[i].comboTime = 0;
					playerStats[i].comboCount = 0;
				}
				hudScript.SetComboRing(i, playerStats[i].comboTime / playerStats[i].comboTimeCap);
				if(oldComboTime > 0.5f && playerStats[i].comboTime < 0.5f)
					hudScript.TriggerComboFade(i);
			}
		}

		if(gameManager == null)
		gameManager = GameObject.FindWithTag("gamemanager");
		
		// timer
		if(!scoreInvalidThisLevel && tutorialState < 2 && !timerPaused) {
		if(levelTime > 0) {
			if(!allEnemiesAreDead) {
				// Whole second before this frame's step; it is compared afterwards to detect
				// crossing a second boundary.
				int timeCheck = Mathf.FloorToInt(levelTime);
				levelTime -= Time.deltaTime;
				totalLevelTime += Time.deltaTime;
				if(levelTime <= 0) {
					// tutorial delay
					if(tutorialState == 1) {
						// Tutorial state 1 stops time from running out. For example, 0.01 minus a
						// 0.02 step gives -0.01; adding 1 makes 0.99, and timeCheck rises to 1 so
						// the warning below still fires.
						timeCheck++;
						levelTime += 1f;
					}
					else
						levelTime = 0;
				}
				hudScript.SetTime(levelTime);
				
				// log
				if(levelTime < 10f)
				for(i = 0; i < GameObject.FindGameObjectsWithTag("player").Length; i++) {
					((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).setLevelTime(levelTime);
				}
				
				// warning and music fade
				if(levelTime < 10f && Mathf.FloorToInt(levelTime) != timeCheck) {
					// Below ten seconds, each new whole second pulses the HUD, plays the warning
					// and sets the music fade to a tenth per second left; at 7.9 seconds both
					// values become 0.7.
					hudScript.PulseTime(Mathf.FloorToInt(levelTime));
					if(levelTimeWarning != null)
						levelTimeWarningSource.Play();
					if(musicEnabled && (bool)m_musicManager)
						m_musicFade = Mathf.FloorToInt(levelTime) * 0.1f;
					if(musicEnabled && m_musicLevels.Length > 0)
						AudioController.SetCategoryVolume("Music Stage", Mathf.FloorToInt(levelTime) * 0.1f);
				}
			}
		}
		else
			levelTime = 0;
		}
		
		if(musicEnabled && (bool)m_musicManager && m_musicFadeOut) {
			// At 0.25 per second a full fade takes four seconds. This path also multiplies in the
			// volumeMusic preference.
			m_musicFade = Mathf.MoveTowards(m_musicFade, 0f, Time.deltaTime * 0.25f);
			m_musicManager.SetIntensity(m_intensity, m_levelMusicVolume * m_musicFade * PlayerPrefs.GetFloat("volumeMusic", 0.75f));
		}
		
		// lowpass
		if(musicEnabled && m_effectLowpassActive) {
			// Envelope for m_effectLowpass[m_effectLowpassID]. Over m_startTime the cutoff eases
			// from m_start to m_hold, stays at m_hold for m_holdTime, and eases to m_end over
			// m_endTime; after that the filter is disabled and the envelope stops.
			m_effectLowpassTime += Time.deltaTime;
			float pct;
			if(m_effectLowpassTime < m_effectLowpass[m_effectLowpassID].m_startTime) {
				// pct falls from 1 to 0 across the start phase and is then squared. Halfway
				// through, pct squared is 0.25, so the cutoff sits a quarter of the way from
				// m_hold toward m_start.
				pct = Mathf.InverseLerp(m_effectLowpass[m_effectLowpassID].m_startTime, 0f, m_effectLowpassTime);
				m_effectLowpassFrequency = Mathf.Lerp(m_effectLowpass[m_effectLowpassID].m_hold, m_effectLowpass[m_effectLowpassID].m_start, pct * pct);
				lowpassEffectScript.SetLowpassFilter(m_effectLowpassFrequency);
			}
			else if(m_effectLowpassTime < m_effectLowpass[m_effectLowpassID].m_startTime + m_effectLowpass[m_effectLowpassID].m_holdTime) {
				m_effectLowpassFrequency = m_effectLowpass[m_effectLowpassID].m_hold;
				lowpassEffectScript.SetLowpassFilter(m_effectLowpassFrequency);
			}
			else if(m_effectLowpassTime < m_effectLowpass[m_effectLowpassID].m_startTime + m_effectLowpass[m_effectLowpassID].m_holdTime + m_effectLowpass[m_effectLowpassID].m_endTime) {
				// pct rises from 0 to 1 here, so the squared curve leaves m_hold slowly and moves
				// fastest as it nears m_end.
				pct = Mathf.InverseLerp(m_effectLowpass[m_effectLowpassID].m_startTime + m_effectLowpass[m_effectLowpassID].m_holdTime, m_effectLowpass[m_effectLowpassID].m_startTime + m_effectLowpass[m_effectLowpassID].m_holdTime + m_effectLowpass[m_effectLowpassID].m_endTime, m_effectLowpassTime);
				m_effectLowpassFrequency = Mathf.Lerp(m_effectLowpass[m_effectLowpassID].m_hold, m_effectLowpass[m_effectLowpassID].m_end, pct * pct);
				lowpassEffectScript.SetLowpassFilter(m_effectLowpassFrequency);
			}
			else {
				lowpassEffectScript.DisableLowpassFilter();
				m_effectLowpassActive = false;
				m_effectLowpassTime = 0;
			}
		}
		
		// check for level complete
		if(levelComplete()) {}
		
		// dialogue
		if(m_dialogueMode) {
			// Fire, skip-text or back from either player 0 or the stage winner drives the
			// dialogue.
			bool _input = InputManager.TriggerValue(GameManager.Script().getPlayerInput(0), triggerType.fire) || InputManager.TriggerValue(GameManager.Script().getPlayerInput(m_stageWinner), triggerType.fire);
			bool _skip = InputManager.ButtonDown(GameManager.Script().getPlayerInput(0), buttonType.skipText) || InputManager.ButtonDown(GameManager.Script().getPlayerInput(m_stageWinner), buttonType.skipText);
			bool _back = InputManager.ButtonDown(GameManager.Script().getPlayerInput(0), buttonType.back) || InputManager.ButtonDown(GameManager.Script().getPlayerInput(m_stageWinner), buttonType.back);
			
			if(m_dialogueTalkTime > 0) {
				m_dialogueTalkTime -= Time.deltaTime;
				// When talk time runs out, the speaker's talk animation is stopped.
				if(m_dialogueTalkTime <= 0) {
					m_dialogueTalkTime = 0f;
					m_dialogueStack[0].m_speaker.SendMessage("dialogueAnimate", false);
				}
			}
			
			// Still typing. Back goes straight to dismissal in the else branch instead.
			if(m_dialogueProgress < m_dialogueStack[0].m_text.Length && !_back) {
				if(!_input)
					m_dialogueInputDown = false;
				
				// skip text
				if(_skip || _back) {
					// Skip reveals the whole line at once.
					m_dialogueProgress = m_dialogueStack[0].m_text.Length;
					hudScript.DialogueAdd(m_dialogueStack[0].m_text, 0f);
				}
				
				// type text
				m_dialogueTime -= Time.deltaTime * ((_input && !m_dialogueInputDown) ? 9f : 1f);
				// A fresh trigger press types nine times faster. At 60 frames per second with the
				// 0.03 step that is about five characters per frame instead of about one every two
				// frames.
				while(m_dialogueTime < 0 && m_dialogueProgress < m_dialogueStack[0].m_text.Length) {
					m_dialogueTime += m_dialogueTimeStep;
					m_dialogueProgress++;
					hudScript.DialogueAdd(m_dialogueStack[0].m_text.Substring(0, m_dialogueProgress), ((_input && !m_dialogueInputDown) ? 2f : 1f));
				}
				
				// Once the line is fully shown, the trigger state is latched, so the press that
				// finished typing must be released before it can dismiss the line.
				if(m_dialogueProgress == m_dialogueStack[0].m_text.Length) {
					hudScript.DialogueAdd(m_dialogueStack[0].m_text, 0f);
					m_dialogueTime = 0;
					m_dialogueInputDown = _input;
				}
			}
			else {
				// Dismisses the line on skip, back, or a trigger press that was not already held.
				if(_skip || _back || (!m_dialogueInputDown && _input != false)) {
					if((bool)m_dialogueStack[0].m_callback)
						m_dialogueStack[0].m_callback.SendMessage(m_dialogueStack[0].m_callbackFunction, m_dialogueStack[0].m_callbackParam);
					
					if(m_dialogueTalkTime > 0) {
						m_dialogueTalkTime = 0f;
						m_dialogueStack[0].m_speaker.SendMessage("dialogueAnimate", false);
					}
					
					// The front line is removed, progress and the type timer reset, and input is
					// latched as held for the next line.
					m_dialogueStack.RemoveAt(0);
					m_dialogueProgress = 0;
					m_dialogueTime = 0;
					m_dialogueInputDown = true;
					
					// With the queue empty, all players and participants leave dialogue, the HUD
					// panel closes and the countdown resumes.
					if(m_dialogueStack.Count == 0) {			
						for(i = 0; i < GameObject.FindGameObjectsWithTag("player").Length; i++) {
							((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).dialogueOver();
						}
						
						foreach(GameObject _guest in m_dialogueParticipants) {
							_guest.SendMessage("dialogueOver", null);
						}
						
						m_dialogueMode = false;
						hudScript.DialogueSetCamera(null);
						hudScript.DisplayDialogue(false);
						setTimerPaused(false);
					}
					else
						dialogueTalk();
				}
				
				// Latches the trigger state so that holding it does not dismiss several lines in a
				// row.
				m_dialogueInputDown = _input;
			}
		}
	}
	
	/// <summary>
	/// Below 30 seconds, the added time gets an extra up to one half, scaled by how far below 30
	/// the clock is. With 20 left and 10 added the extra is 10 × 0.5 × (1 − 20/30) ≈ 1.67, giving
	/// about 31.7. The total is capped at 60, music returns to full volume and every player gets
	/// the new time.
	/// </summary>
	public virtual void collectTime(float timeAdd) {
		if(levelTime < 30f)
			levelTime += (timeAdd * 0.5f) * (1 - (levelTime / 30f));
		levelTime += timeAdd;
		if(levelTime > 60f)
			levelTime = 60f;
		if(levelTimeIncrease != null)
			levelTimeIncreaseSource.Play();
		hudScript.TriggerTimeExtend();
		if(musicEnabled && (bool)m_musicManager)
			m_musicFade = 1f;
		if(musicEnabled && m_musicLevels.Length > 0)
			AudioController.SetCategoryVolume("Music Stage", 1f);
		for(int i = 0; i < GameObject.FindGameObjectsWithTag("player").Length; i++) {
			((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).setLevelTime(levelTime);
		}
	}
	
	/// <summary>
	/// Reports 60 while paused or in tutorial state 2, otherwise the real time left.
	/// </summary>
	public virtual float getTime() {
		if(timerPaused || tutorialState == 2) {
			return 60f;
		}
		return levelTime;
	}
	
	public virtual float getTotalTime() {
		return totalLevelTime;
	}

	// count collected Volts
	public virtual void addPlayerVolt(int playerID) {
		// update player stats
		playerStats[playerID].rankCollected++;
	}
	
	// count collected time bonuses
	public virtual void addPlayerTime(int playerID) {
		// update player stats
		playerStats[playerID].timeCollected++;
		// chain counter value for found time
		int combo = Mathf.Clamp(playerStats[playerID].comboCount - 1, 1, 10);
		// Worth 1000 times the chain multiplier clamped to 1–10: with no chain or a chain of 2 it
		// is 1000, and with a chain of 5 it is 4000. The variable is then reused to total the team
		// score.
		playerStats[playerID].score += 1000 * combo;
		combo = 0;
		foreach(playerStatsType pStat in playerStats)
			combo += pStat.score;
		
		if(!tutorialMode)
			hudScript.SetScore(combo);
	}

	/// <summary>
	/// Same as the three-argument form with a chain factor of 1.
	/// </summary>
	public virtual void addPlayerKill(int playerID, int enemyScore) {
		addPlayerKill(playerID, enemyScore, 1);
	}

	/// <summary>
	/// Chain, chain timer and intensity only change when this player's object exists and is
	/// targetable and this is not the tutorial. A zero enemyScore counts no kill and adds no score
	/// but can still refresh the chain timer. The score added is enemyScore times the multiplier
	/// plus any combined bonus, after which the crown follows the top scorer.
	/// </summary>
	public virtual void addPlayerKill(int playerID, int enemyScore, float _chainFactor) {
		// update player stats
		if(enemyScore != 0)
			playerStats[playerID].kills++;
		
		// The killer must currently be targetable for the kill to feed the chain.
		bool _count = false;
		for(int i = 0; i < GameObject.FindGameObjectsWithTag("player").Length; i++) {
			if(((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).playerID == playerID && ((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable())
				_count = true;
		}
		float _comboMulti = 1f;
		float _comboScore = 0;
		if(_count && !tutorialMode) {
			if(enemyScore != 0) {
				playerStats[playerID].comboCount++;
				
				// best combo stat
				if(playerStats[playerID].comboCount > playerStats[playerID].comboHigh)
					playerStats[playerID].comboHigh = playerStats[playerID].comboCount;
				
				// comboTotal counts kills made inside a chain, plus the player's first kill.
				if(playerStats[playerID].comboCount > 1 || playerStats[playerID].kills == 1)
					playerStats[playerID].comboTotal++;
			}
			
			// The multiplier is chain length minus one, clamped 1 to 10, and applies from the
			// third chained kill or when the chain factor is above 1.
			if(playerStats[playerID].comboCount > 2 || _chainFactor > 1f) {
				// HUD chain info
				_comboMulti = Mathf.Clamp(playerStats[playerID].comboCount - 1, 1, 10);
				// A boosted kill comes before the chain timer has fallen chainDoubleTime below its
				// cap. For example, a chain of 3 with enemyScore 100 stores 200; a quick fourth
				// kill for 100 gets 3 × 1.5 = 4.5 plus half of 200, so 550. The stored score is
				// then cleared so it is not added twice.
				if(playerStats[playerID].comboCount > 2 && enemyScore != 0 && playerStats[playerID].comboTime > playerStats[playerID].comboTimeCap - chainDoubleTime) {
						hudScript.SetCombo(playerID, playerStats[playerID].comboCount, (int)_comboMulti, true);
						_comboMulti *= 1.5f;
						_comboScore = playerStats[playerID].m_comboPrevScore;
						_comboScore *= 0.5f;	// bonus comes from combined score only
						playerStats[playerID].m_comboPrevScore = 0;
				}
				else {
					hudScript.SetCombo(playerID, playerStats[playerID].comboCount, (int)_comboMulti, false);
					// Stored so a following boosted kill can add half of it.
					playerStats[playerID].m_comboPrevScore = Mathf.RoundToInt(enemyScore * _comboMulti);
				}
			}
			
			// spawn chain 100 bark
			if(playerStats[playerID].comboCount > 0 && playerStats[playerID].comboCount % 100 == 0) {
				((cactus_behaviour)findPlayerObject(playerID).GetComponent(typeof(cactus_behaviour))).CallVoiceBark(voiceCallType.chain);
			}
			
			// increase chain timer
			playerStats[playerID].comboTime = Mathf.Max(playerStats[playerID].comboTime, chainTime * _chainFactor);
			playerStats[playerID].comboTimeCap = playerStats[playerID].comboTime;
			
			// intensity
			m_intensityKillBump += enemyScore;
			// The kill raises music intensity, and the pause holds that bump before it decays.
			m_intensityKillPause = 1f;
		}
		
		// update player highscore
		if(enemyScore != 0) {
			// The player's score is rounded, and the team score is the sum of all four slots.
			playerStats[playerID].score += Mathf.RoundToInt((enemyScore * _comboMulti) + _comboScore);
			int _teamScore = 0;
			foreach(playerStatsType pStat in playerStats)
				_teamScore += pStat.score;
			if(!tutorialMode)
				hudScript.SetScore(_teamScore);
			
			// crown
			if(m_playerCount > 0) if(crown == null) {
				// The first crown goes to the killer only if that player leads with more than 1000
				// points.
				if(playerID == winningPlayer()) {
					Transform crownObj = (Transform)Instantiate(crownPrefab);
					crown = (crownBehaviour)crownObj.GetComponent(typeof(crownBehaviour));
					crownID = playerID;
					m_lastCrownID = crownID;
					crown.attachCrown(findPlayerObject(crownID).transform);
					((cactus_behaviour)findPlayerObject(crownID).GetComponent(typeof(cactus_behaviour))).CallVoiceBark(voiceCallType.crown);
					m_crownBarkTime = Time.time;
				}
			}
			else {
				// On an overtake the old holder moves into m_tempCrownID and the one before into
				// m_lastCrownID. Trace: A is crowned, B takes it (last -1, temp A), then A retakes
				// it (last A, temp B), so A gets the recover bark.
				if(playerID == winningPlayer() && playerID != crownID) {
					// transfer crown
					m_lastCrownID = m_tempCrownID;
					m_tempCrownID = crownID;
					crownID = winningPlayer();
					GameObject crownPlayer = findPlayerObject(crownID);
					crown.switchCrown(crownPlayer.transform);
					// Crown voice barks are limited to one per two seconds; the crown itself moves
					// regardless.
					if(Time.time - m_crownBarkTime > 2) {
						if(playerID == m_lastCrownID) {
							((cactus_behaviour)crownPlayer.GetComponent(typeof(cactus_behaviour))).CallVoiceBark(voiceCallType.crownRecover);
						}
						else {
							((cactus_behaviour)crownPlayer.GetComponent(typeof(cactus_behaviour))).CallVoiceBark(voiceCallType.crown);
						}
						m_crownBarkTime = Time.time;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the ID with the highest score strictly above 1000, or -1 if there is none; ties keep
	/// the lower ID.
	/// </summary>
	public virtual int winningPlayer() {
		int _highScore = 1000;
		int _winner = -1;
		
		for(int i = 0; i < playerStats.Length; i++) {
			if (playerStats[i].score > _highScore) {
				_highScore = playerStats[i].score;
				_winner = i;
			}
		}
		return _winner;
	}
	
	/// <summary>
	/// Returns the first player-tagged object whose player ID matches, or null; each call searches
	/// the scene again.
	/// </summary>
	public virtual GameObject findPlayerObject(int playerID) {
		for(int i = 0; i < GameObject.FindGameObjectsWithTag("player").Length; i++) {
			if(((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).getPlayerID() == playerID)
				return GameObject.FindGameObjectsWithTag("player")[i];
		}
		return null;
	}
	
	/// <summary>
	/// Reverse lookup; returns -1 for an object not among the player-tagged ones.
	/// </summary>
	public virtual int findPlayerID(GameObject _player) {
		for(int i = 0; i < GameObject.FindGameObjectsWithTag("player").Length; i++) {
			if(_player == GameObject.FindGameObjectsWithTag("player")[i])
				return ((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).getPlayerID();
		}
		return -1;
	}
	
	// count player deaths, reset combo
	public virtual void addPlayerDeath(int playerID) {
		// update player stats
		playerStats[playerID].deaths++;
		// A death ends the chain immediately.
		playerStats[playerID].comboTime = 0;
		playerStats[playerID].comboCount = 0;
		hudScript.TriggerComboFade(playerID);
		
		
		// remove 10% player score
		if (playerStats[playerID].score > 1000) {
			// Only scores above 1000 lose 10 percent, truncated: 25000 loses 2500.
			int _scoreSubtract = (int)(playerStats[playerID].score * 0.1f);
			playerStats[playerID].score -= _scoreSubtract;
			
			int _teamScore = 0;
			foreach(playerStatsType pStat in playerStats)
				_teamScore += pStat.score;
			if(!tutorialMode)
				hudScript.SetScore(_teamScore);
		}
		
		// Each death halves the music intensity bump.
		m_intensityKillBump *= 0.5f;
	}
	
	public virtual void setTutorialState(int _state) {
		tutorialState = _state;
	}
	
	/// <summary>
	/// Also set through dialogueAdd and Update's dialogue handling.
	/// </summary>
	public virtual void setTimerPaused(bool _value) {
		timerPaused = _value;
	}

	/// <summary>
	/// Called every frame by Update. It handles the time-over and all-enemies-dead endings and
	/// returns true once timeToWaitForComplete seconds have passed since the one that fired.
	/// </summary>
	public virtual bool levelComplete() {
		bool _stageComplete = false;
		
		// The time-over ending runs once, on the first frame the timer is exactly 0. Players get
		// TimeOver, the crown drops, item spawning stops, the camera plays its time-out end and
		// every enemy is made invulnerable.
		if (levelTime == 0 && !timeOver) {
			for (int i = 0; i < GameObject.FindGameObjectsWithTag("player").Length; i++) {
				((cactus_behaviour)GameObject.FindGameObjectsWithTag("player")[i].GetComponent(typeof(cactus_behaviour))).TimeOver();
			}
			
			if(crown != null)
				crown.detatchCrown();
			
			timeOver = true;
			hudScript.SetTime(levelTime);
			
			StartCoroutine(hudScript.PulseHold());

			GameManager.Script().clipCursor(false);
			
			// The time-over clip and the depleted music play only when a warning clip is set,
			// since the clip reuses the warning source.
			if(levelTimeWarning != null) {
				levelTimeWarningSource.clip = levelTimeOver;
				levelTimeWarningSource.volume = GameManager.getVolumeSFX();
				levelTimeWarningSource.Play();
				EndMusic("MusicDepleted", 1);
			}
			
			((itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).setSpawnItemMode(false);
			((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).EndStageTimeOut();
			
			// invulnerable + autodetonate missiles
			for(int i = 0; i < GameObject.FindGameObjectsWithTag("enemy").Length; i++) {
				// DontRequireReceiver lets enemies without a setInvulnerable handler ignore the
				// message.
				GameObject.FindGameObjectsWithTag("enemy")[i].SendMessage("setInvulnerable", true, SendMessageOptions.DontRequireReceiver);
			}
		}
		
		if(timeOver) {
			timeSinceTimeOver += Time.deltaTime;
			if(timeSinceTimeOver >= timeToWaitForComplete)
				_stageComplete = true;
		}
		
		// The clear ending is checked only while time has not run out. On the first frame the
		// spawn manager reports all enemies dead, stageClear starts and intensity polling stops.
		if (!timeOver) {
		bool _enemiesAreDead = ((EnemySpawnManager)spawnManager.GetComponent(typeof(EnemySpawnManager))).allEnemiesDead();
		
		if (_enemiesAreDead && !allEnemiesAreDead) {
			StartCoroutine(stageClear());
			allEnemiesAreDead = true;
			GameManager.Script().clipCursor(false);
			CancelInvoke("CalculateIntensity");
		}

		if (allEnemiesAreDead) {
			timeSinceAllDead += Time.deltaTime;
			if (timeSinceAllDead >= timeToWaitForComplete)
				_stageComplete = true;
		}}
		
		return _stageComplete;
	}

	/// <summary>
	/// Snapshots player stats, computes the time bonus, the level bonus and a grade value, and
	/// stores the floored grade. It then picks the winner, runs the boss outro if due, starts the
	/// HUD tally and the winner's stage-clear, and plays the clear music.
	/// </summary>
	public virtual IEnumerator stageClear() {
		// One slot per spawned player, taken before anything else changes the stats.
		int[] oldScore = new int[m_playerCount + 1];
		int[] oldHCombo = new int[m_playerCount + 1];
		int[] oldKill = new int[m_playerCount + 1];
		int[] oldDeath = new int[m_playerCount + 1];
		for(int i = 0; i < oldScore.Length; i++) {
			oldScore[i] = playerStats[i].score;
			oldHCombo[i] = playerStats[i].comboHigh;
			oldKill[i] = playerStats[i].kills;
			oldDeath[i] = playerStats[i].deaths;
		}
		
		// time bonus
		int _timeBonus = 0;
		// Pays 1600 per second under the goal: finishing in 90 seconds against 120 gives 30 × 1600
		// = 48000.
		if(totalLevelTime < levelGoalTime)
			_timeBonus = Mathf.RoundToInt((levelGoalTime - totalLevelTime) * 1600f);
		// total team score
		int _levelBonus = _timeBonus;
		
		bool _totalPerfect = true;
		int _teamKills = 0;
		int _teamMissed = 0;
		int _teamChains = 0;
		// The level bonus is the time bonus plus every player's score; a death by any player rules
		// out a perfect.
		foreach(playerStatsType pStat in playerStats) {
			_levelBonus += pStat.score;
			_teamKills += pStat.kills;
			_teamChains += pStat.comboTotal;
			if(pStat.deaths > 0)
				_totalPerfect = false;
		}
		
		// calc new score mark
		float _thisMark = _levelBonus;
		// Grade fraction is the level bonus over the goal score, raised by half for each extra
		// player. With goal 300000 and m_playerCount 1 the divisor is 450000, so 270000 gives 0.6.
		_thisMark /= m_levelGoalScore * (1 + (m_playerCount * 0.5f));
		// The fraction maps onto bands of width one: below 0.45 gives 0–1, up to 0.6 gives 1–2, up
		// to 0.85 gives 2–3, up to 1 gives 3–4, and 1 or more gives 4 plus a bonus. The 0.6
		// example lands exactly on 2.
		float _lastMark = 0f;
		
		// S requirements/intervals
		float _min_s = 0.45f;
		float _min_ss = 0.6f;
		float _min_sss = 0.85f;
		
		// this is all a bit nasty but it works
		if(_thisMark < _min_s)
			_lastMark = Mathf.InverseLerp(0f, _min_s, _thisMark);	// 0 - 1
		else if(_thisMark < _min_ss)
			_lastMark = 1f + Mathf.InverseLerp(_min_s, _min_ss, _thisMark);	// 1 - 2
		else if(_thisMark < _min_sss)
			_lastMark = 2f + Mathf.InverseLerp(_min_ss, _min_sss, _thisMark);	// 2 - 3
		else if(_thisMark < 1.0f)
			_lastMark = 3f + Mathf.InverseLerp(_min_sss, 1f, _thisMark);	// 3 - 4
		else {
			// S++, need all perfects and >= 10 avg missed confirms
			float _missedFactor = Mathf.InverseLerp(10f * (1 + (m_playerCount * 0.5f)), 0f, (_teamKills - _teamChains));
			// The bonus is 1 when every kill was chained and falls to 0 at ten unchained kills,
			// scaled like the score. With m_playerCount 1 that limit is 15, so 5 unchained kills
			// give 4.67.
			_lastMark = 4f + _missedFactor;
		}
		// prevent "S++" without clearing perfect OR having low kill ratio
		if(!_totalPerfect)
			_lastMark = Mathf.Min(_lastMark, 3.99f);	// avoid floor() to 4

		// Read before setScore, so it holds the stored value from before this clear; it is passed
		// to SetClearScore.
		int _oldMark = GameManager.getScore(Application.loadedLevelName, m_playerCount);

		if(!tutorialMode) {
			// The stored grade is the floor, so 2.7 is stored as 2.
			GameManager.setScore(Application.loadedLevelName, m_playerCount, _levelBonus, Mathf.FloorToInt(_lastMark));
		}
		
		// prepare character unlocks
		if(m_characterUnlockOnComplete > PlayerPrefs.GetInt("unlockCharacterPending", 0))
			PlayerPrefs.SetInt("unlockCharacterPending", m_characterUnlockOnComplete);

		((levelList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(levelList))).setStageReached(Application.loadedLevelName);
		
		if((bool)m_bossDialogue && (m_bossSkipMode < 2)) {	// we are in a multi-level boss, don't mute
			// Phase music goes back to its first track instead of fading out.
			ResetTrack();
		}
		else {
			m_musicFadeOut = true;
			if(musicEnabled && m_musicLevels.Length > 0)
				AudioController.StopMusic(4f);
		}
		
			
		// Waits before picking the winner so the clear can play out first.
		yield return new WaitForSeconds(1.25f + clearDelay);
		evaluateWinner();
		
		
		// set winning player's avatar to play boss intro
		if(m_bossDialogue) {
			// Stores at least 2; the outro is sent only when the value read in Start was below 2.
			GameManager.Script().setBossSkipMode(Mathf.Max(2, m_bossSkipMode));
			if(m_bossSkipMode < 2) {
				m_bossDialogue.SendMessage("dialogueOutro", GameManager.Script().getPlayerAvatar(m_stageWinner));
				// Polls each frame until no dialogue is pending or open.
				while(m_dialogueMode || m_dialoguePending)
					yield return new WaitForEndOfFrame();
			
				StartCoroutine(hudScript.DisplayHUD(false));
				
				// fade music on last level of boss
				m_musicFadeOut = true;
				if(musicEnabled && m_musicLevels.Length > 0)
					AudioController.StopMusic(4f);
			}
		}
		
		
		// The HUD tally receives the snapshots, timings and both grade values.
		StartCoroutine(hudScript.SetClearScore(_levelBonus, oldScore, oldHCombo, oldKill, oldDeath, totalLevelTime, _timeBonus, _lastMark, _oldMark));
		
		StartCoroutine(((cactus_behaviour)findPlayerObject(m_stageWinner).GetComponent(typeof(cactus_behaviour))).StageClear());	// "Stage Clear!"
		EndMusic("MusicLevelCleared", 0);
	}
	
	/// <summary>
	/// Picks the highest score among as many stat slots as there are player-tagged objects,
	/// starting from player 0; ties keep the lower index. The winner gets stage-clear
	/// invulnerability, takes the crown if one exists, and becomes m_stageWinner.
	/// </summary>
	public virtual void evaluateWinner() {
		GameObject[] _players = GameObject.FindGameObjectsWithTag("player");
		int _winner = 0;
		for(int i = 0; i < _players.Length; i ++) {
			if(i != _winner && playerStats[i].score > playerStats[_winner].score) {
				_winner = i;
			}
			// update chains
			hudScript.TriggerComboFade(i);
		}
		
		((cactus_behaviour)findPlayerObject(_winner).GetComponent(typeof(cactus_behaviour))).StageClearInvulnerability();
		
		if(crown != null && _winner != crownID) {
			crownID = _winner;
			crown.switchCrown(findPlayerObject(crownID).transform);
		}
		
		m_stageWinner = _winner;
	}
	
	/// <summary>
	/// Plays a closing track with _delay as the third PlayMusic argument; levelComplete passes 1
	/// and stageClear passes 0.
	/// </summary>
	public virtual void EndMusic(string _music, float _delay) {
		AudioController.PlayMusic(_music, 1f, _delay, 0f);
	}
	
	/// <summary>
	/// In phase mode this steps to the next entry of m_musicLevels and stays on the last. The music
	/// manager advances even when music is disabled.
	/// </summary>
	public virtual void AdvanceTrack() {
		if((bool)m_musicManager)
			m_musicManager.AdvanceTrack();
		if(musicEnabled) {
			if(m_musicLevelsType == musicType.phase && m_musicLevels.Length > m_musicLevelsCurrent + 1) {
				m_musicLevelsCurrent++;
				AudioController.PlayMusic(m_musicLevels[m_musicLevelsCurrent]);
			}
		}
	}
	
	/// <summary>
	/// Returns phase music to the first entry and restarts it.
	/// </summary>
	public virtual void ResetTrack() {
		if((bool)m_musicManager)
			m_musicManager.ResetTrack();
		if(musicEnabled) {
			if(m_musicLevelsType == musicType.phase && m_musicLevels.Length > 0) {
				m_musicLevelsCurrent = 0;
				AudioController.PlayMusic(m_musicLevels[m_musicLevelsCurrent]);
			}
		}
	}
	
	/// <summary>
	/// Restarts the envelope from time zero for entry _index of m_effectLowpass, even midway
	/// through a running one. It does nothing without the listener filter found in Start, and
	/// Update only runs the envelope while music is enabled.
	/// </summary>
	public virtual void MusicLowpass(int _index) {
		if((bool)m_effectLowpassComponent) {
			m_effectLowpassTime = 0f;
			m_effectLowpassID = _index;
			m_effectLowpassActive = true;
		}
	}
	
	/// <summary>
	/// Passes level events on to levelScript's advanceState.
	/// </summary>
	public virtual void levelEvent(object eventID) {
		if(levelScript != null)
			levelScript.SendMessage("advanceState", eventID);
	}
	
	/// <summary>
	/// Called through InvokeRepeating from Start. The kill pause drops by 0.06 per call, so from 1
	/// it reaches zero after about 17 calls, roughly 1.1 seconds; until then the bump decays more
	/// slowly.
	/// </summary>
	public virtual void CalculateIntensity() {
		m_intensityKillPause = Mathf.Max(0f, m_intensityKillPause - (0.06f));
		m_intensityKillBump = Mathf.Lerp(m_intensityKillBump, 0f, Time.deltaTime * 0.4f * (1f - m_intensityKillPause));
		
		// Target intensity is bump over peak, so a bump of 1500 with peak 3000 gives 0.5.
		float _nextIntensity = m_intensityKillBump / m_intensityPeak;
		
		// Intensity rises to a higher target at once and eases down toward a lower one.
		if(_nextIntensity > m_intensity)
			m_intensity = _nextIntensity;
		else
			m_intensity = Mathf.Lerp(m_intensity, _nextIntensity, Time.deltaTime * 2f);
		if((bool)m_musicManager)
			m_musicManager.SetIntensity(m_intensity, m_levelMusicVolume * m_musicFade);
			
		if(m_musicLevelsType == musicType.intensity && m_musicLevels.Length > 0) {
			int _track;
			
			// In intensity mode, below 0.4 plays the first track, below 1 the second, and
			// otherwise the third, each limited to the tracks that exist.
			if(m_intensity < 0.4f)
				_track = 0;
			else if(m_intensity < 1)
				_track = Mathf.Min(1, m_musicLevels.Length - 1);
			else
				_track = Mathf.Min(2, m_musicLevels.Length - 1);
				
			if(_track != m_musicLevelsCurrent) {
				// The new track starts at the old track's current playback time.
				float _musicTime = AudioController.GetCurrentMusic().audioTime;
				m_musicLevelsCurrent = _track;
				AudioController.PlayMusic(m_musicLevels[m_musicLevelsCurrent], 1f, 0f, _musicTime);
			}
		}
	}
	
	/// <summary>
	/// Fills each of the four playerStats slots with a new playerStatsType.
	/// </summary>
	public virtual void Main()
	{
		for (int i = 0; i < playerStats.Length; i++)
			playerStats[i] = new playerStatsType();
	}
}
