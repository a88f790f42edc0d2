/*
 * Runs a scripted tutorial as a state machine split between coroutines and the per-frame Update.
 * AdvanceTutorial starts each step by clearing spawnWaveComplete and tutorialState so that Update
 * idles. It then queues a level dialogue that names DialogueResult and a result key.
 * DialogueResult handles that key: it sets the next tutorialState, shows a pausing tutorial panel
 * and picks the objective to reveal. Update closes those panels on input, polls the current
 * tutorialState for its goal and for the wave flag that advanceState raises, and starts the next
 * AdvanceTutorial. Start must run first to find the player, level, HUD and spawn manager, and
 * cactusAnimFinished begins the chain with step 1.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[System.Serializable]
public class tutorialManagerNew : MonoBehaviour {
	/// <summary>
	/// Starts step nextState. Values outside 1 to 7 only reset state. Clearing spawnWaveComplete
	/// and setting tutorialState to 0 happen before the first yield, so the Update branch that
	/// started this coroutine stops matching on the next frame and starts the step only once. The
	/// waits use WaitForSeconds, which counts scaled time and so stalls while a tutorial panel
	/// holds Time.timeScale at 0.
	/// </summary>
	public IEnumerator AdvanceTutorial(object nextState) {
		spawnWaveComplete = false;
		tutorialState = 0;
		bool fadeNeeded = false;
		object wait = null;
		if(fadeNeeded)
			yield return new WaitForSeconds(1.2f);
		// nextState is boxed, so the int cases match only when an int is passed, as every call
		// here does.
		switch(nextState) {
			case 1:
				avatarScript.SetTutorialState(2);
				// Step 1 only queues dialogue; the tutorial resumes when DialogueResult receives
				// move_aim_shoot.
				levelScript.dialogueAddID("This is going to have to count as a tutorial so\nlisten up! The robots are pouring into this room\nand we need to take them down!",0,270.0f,1,this.gameObject,"DialogueResult","move_aim_shoot");
				break;
			case 2:
				// Hides objective 0; the hide sets m_currentTutorialObjectives to -1 before its
				// first yield.
				StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, false, 0));
				wait = new WaitForSeconds(0.5f);
				if (wait != null) {
					yield return wait;
				}
				avatarScript.SetTutorialState(2);
				spawnManager.setSpawnEnabled(true);
				levelScript.dialogueAddID("Keep fighting! We can push the advantage!",0,-1.0f,1,this.gameObject,"DialogueResult","weapon_powerup");
				break;
			case 3:
				// Step 3 sets its state directly, with no dialogue, so Update just waits for the
				// next wave to finish.
				tutorialState = 3;
				spawnManager.setSpawnEnabled(true);
				break;
			case 4:
				wait = new WaitForSeconds(0.5f);
				if (wait != null) {
					yield return wait;
				}
				spawnManager.setSpawnEnabled(true);
				// The big-enemy dialogue is queued by waitForEnemy once it finds a suitable enemy.
				StartCoroutine(waitForEnemy());
				break;
			case 5:
				// Hides objective 2, turns the item dispenser back on and stops the camera
				// following the enemy found in step 4.
				StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, false, 0));
				((itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).setDispenseDisabled(false);
				((itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).dopePowerupDispenser(3);
				((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).removeTarget(m_enemy);
				wait = new WaitForSeconds(0.5f);
				if (wait != null) {
					yield return wait;
				}
				// If SetTutorialState(1) returns true, the swap and dialogue play and
				// DialogueResult arrives later. Otherwise DialogueResult is called directly with
				// the same key, so the step proceeds either way.
				if(avatarScript.SetTutorialState(1)){
					avatarScript.triggerWeaponSwap();
					levelScript.dialogueAddID("Ow! Hot hot hot!",0,-1.0f,1,this.gameObject,"DialogueResult","secondary_weapon_2");
				} else
					DialogueResult("secondary_weapon_2");
				break;
			case 6:
				wait = new WaitForSeconds(1f);
				if (wait != null) {
					yield return wait;
				}
				avatarScript.SetTutorialState(0);
				avatarScript.activateHealthRecharge(0.0f);
				((itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).dopeTimeDispenser();
				levelScript.dialogueAddID("Oh yeah, I need to keep an eye on my battery!",0,-1.0f,1,this.gameObject,"DialogueResult","battery");
				break;
			case 7:
				spawnManager.setSpawnEnabled(true);
				tutorialState = 7;
				wait = new WaitForSeconds(1f);
				if (wait != null) {
					yield return wait;
				}
				// The index is set before triggerTutorialObjective so its still-current check
				// passes and objective 7 is shown.
				m_currentTutorialObjectives = 7;
				StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, true, 0));
				break;
		}
	}
	
	/// <summary>
	/// A value of 1 stops spawning and raises spawnWaveComplete, the flag that Update cases 1 to 7
	/// all use to move on; other values do nothing.
	/// </summary>
	public void advanceState(int value) {
		if(value == 1) {
			spawnManager.setSpawnEnabled(false);
			spawnWaveComplete = true;
		}
	}
	
	/// <summary>
	/// Polls once per frame, starting on the next frame, until an enemy-tagged object with a
	/// non-trigger collider exists. The first match becomes m_enemy and a camera target.
	/// </summary>
	public IEnumerator waitForEnemy() {
		bool success = false;
		float closestAngle = 0;
		while(success == false) {
			yield return null;
			GameObject[] enemyArray = GameObject.FindGameObjectsWithTag("enemy");
			for (int i = 0, loopTo = enemyArray.Length - 1; i <= loopTo; i++) {
				GameObject enemy = enemyArray[i];
				if (!enemy.GetComponent<Collider>().isTrigger) {
					// Atan2(dx, dz) gives the heading from the avatar measured from +z toward +x.
					// An enemy at dx -1, dz 0 gives -90, which the next step turns into 270, so
					// the dialogue angle lies in [0, 360).
					closestAngle = Mathf.Atan2(enemyArray[i].transform.position.x - avatarPosition.position.x, enemyArray[i].transform.position.z - avatarPosition.position.z) * Mathf.Rad2Deg;
					if (!(closestAngle >= 0))
						closestAngle += 360;
					success = true;
					m_enemy = enemyArray[i];
					((cameraMoverBehaviour)GameObject.Find("Main Camera Mover").GetComponent(typeof(cameraMoverBehaviour))).addTarget(m_enemy);
					break;
				}
			}
		}
		yield return new WaitForSeconds(0.5f);
		levelScript.dialogueAddID("Look at the size of that one!\nI'm going to need the big gun...",0,closestAngle,1,this.gameObject,"DialogueResult","secondary_weapon");
	}
	
	/// <summary>
	/// Handles the result keys passed with each dialogueAddID call. Each key shows its tutorial
	/// panel, picks the objective revealed when a panel closes, sets the tutorialState that Update
	/// polls next and highlights the relevant target; unknown keys do nothing.
	/// </summary>
	public void DialogueResult(string result) {
		string res = result;
		if(res == "move_aim_shoot") {
			spawnManager.setSpawnEnabled(true);
			StartCoroutine(showTutorialDialogue(0));
			m_currentTutorialObjectives = 0;
			tutorialState = 1;
			m_highlight.TurnOn(tutorialHighlightType.enemy);
		} else if(res == "weapon_powerup") {
			StartCoroutine(showTutorialDialogue(1));
			m_currentTutorialObjectives = 1;
			tutorialState = 2;
			m_highlight.TurnOn(tutorialHighlightType.energy);
		} else if(res == "secondary_weapon") {
			spawnManager.setSpawnEnabled(true);
			m_hudScript.setTutorialState(1);
			avatarScript.SetTutorialState(1);
			StartCoroutine(showTutorialDialogue(2));
			m_currentTutorialObjectives = 2;
			tutorialState = 4;
			m_highlight.TurnOn(tutorialHighlightType.enemyBig);
		} else if(res == "secondary_weapon_2") {
			spawnManager.setSpawnEnabled(true);
			// When the game is running, the first panel pauses it at once, so this second
			// coroutine waits in its timeScale loop and appears only after the first is dismissed.
			StartCoroutine(showTutorialDialogue(3));
			StartCoroutine(showTutorialDialogue(4));
			m_currentTutorialObjectives = 3;
			tutorialState = 5;
			m_highlight.TurnOn(tutorialHighlightType.pickup);
		} else if(res == "battery") {
			m_hudScript.setTutorialState(0);
			levelScript.setTutorialState(1);
			spawnManager.setSpawnEnabled(true);
			StartCoroutine(showTutorialDialogue(5));
			m_currentTutorialObjectives = 6;
			tutorialState = 6;
			m_highlight.TurnOn(tutorialHighlightType.battery);
		}
	}
	
	/// <summary>
	/// An index past the array does nothing. Otherwise it waits until any current pause ends, then
	/// shows the panel and freezes gameplay. The real-time stamp lets Update enforce
	/// m_tutorialDialogueMinTime, since scaled time stands still.
	/// </summary>
	public IEnumerator showTutorialDialogue(int _index) {
		int i = _index;
		if(i < m_tutorialDialogue.Length) {
			//wait until the game is running again before pausing it for this dialogue
			while(Time.timeScale == 0) {
				yield return null;
			}
			m_hudScript.mouseAimVisible(false);
			m_tutorialDialogue[i].m_dialogue.SetActive(true);
			m_currentTutorialDialogue = i;
			m_tutorialDialogueActive = true;
			Time.timeScale = 0.0f;
			m_tutorialDialogueTime = Time.realtimeSinceStartup;
		}
		yield break;
	}
	
	/// <summary>
	/// With _enable, it waits _delay plus about 0.1 s of scaled time and shows the objective only
	/// if it is still current, so a later change cancels it. Without, it sets the current index to
	/// -1 at once, plays the object's Animation and hides it 0.5 s later. Because the index is then
	/// -1, repeated hide calls from Update's per-frame checks fail the range test and do nothing.
	/// </summary>
	public IEnumerator triggerTutorialObjective(int _index, bool _enable, float _delay) {
		int index = _index;
		bool enable = _enable;
		float delay = _delay;
		
		object wait = null;
		if(index > -1 && index < m_tutorialObjectives.Length) {
			if(enable) {
				wait = new WaitForSeconds(delay + 0.0999f);
				if (wait != null) {
					yield return wait;
				}
				
				if(index == m_currentTutorialObjectives) m_tutorialObjectives[index].SetActive(true);
			} else {
				m_currentTutorialObjectives = -1;
				m_tutorialObjectives[index].GetComponent<Animation>().Play();
				wait = new WaitForSeconds(0.5f);
				if (wait != null) {
					yield return wait;
				}
				m_tutorialObjectives[index].SetActive(false);
			}
		}
	}
	
	// Update is called once per frame
	public void Update() {
		// Handles an open tutorial panel: the game is frozen, the HUD's own pause is off, and the
		// panel has been up longer than m_tutorialDialogueMinTime in real time. With 0.1, a panel
		// opened at 12.00 s accepts input only after 12.10 s.
		if(Time.timeScale == 0 && !m_hudScript.getPauseState() && !(Time.realtimeSinceStartup <= m_tutorialDialogueTime + m_tutorialDialogueMinTime)) {
			bool buttonCheck = false;
			dialogueAdvanceType advance = m_tutorialDialogue[m_currentTutorialDialogue].m_advanceInput;
			if(advance == dialogueAdvanceType.fire) {
				// A trigger counts only on the frame it goes from released to pressed, judged
				// against last frame's value, so a trigger held from gameplay does not close the
				// panel.
				if(!m_lastTriggerFire && InputManager.TriggerValue(m_input, triggerType.fire))
					buttonCheck = true;
			} else if(advance == dialogueAdvanceType.swap) {
				if(!m_lastTriggerSwap && InputManager.TriggerValue(m_input, triggerType.swap)) {
					buttonCheck = true;
					avatarScript.triggerWeaponSwap();
				}
			}else if(advance == dialogueAdvanceType.any) {
				if(!m_lastTriggerFire && InputManager.TriggerValue(m_input, triggerType.fire))
					buttonCheck = true;
				if(!m_lastTriggerSwap && InputManager.TriggerValue(m_input, triggerType.swap))
					buttonCheck = true;
				if(InputManager.ButtonDown(m_input, buttonType.advance))
					buttonCheck = true;
			}
			if(buttonCheck) {
				m_tutorialDialogue[m_currentTutorialDialogue].m_dialogue.SetActive(false);
				m_tutorialDialogueActive = false;
				Time.timeScale = 1.0f;
				m_hudScript.mouseAimVisible(true);
				// Reveals the objective chosen with this panel; -1 means none.
				if(m_currentTutorialObjectives != -1)
					StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, true, 0));
				if(m_tutorialDialogue[m_currentTutorialDialogue].m_advanceInput == dialogueAdvanceType.swap)
					avatarScript.SetTutorialState(2);
			}
		}
		// Recorded every frame, paused or not, so the edge tests above compare with the previous
		// frame.
		m_lastTriggerFire = InputManager.TriggerValue(m_input, triggerType.fire);
		m_lastTriggerSwap = InputManager.TriggerValue(m_input, triggerType.swap);
		switch(tutorialState) {
			case 0:
				break;
			case 1:
				if(spawnWaveComplete) {
					m_highlight.TurnOff();
					StartCoroutine(AdvanceTutorial(2));
				}
				break;
			case 2:
				// The step 2 goal, a rank level above 0, is latched once. After that, the wave is
				// cut short until it ends. Without the goal, a finished wave is replayed while
				// checkVoltsLeft exceeds the count of volt-tagged objects.
				if(!m_levelUpCheck && avatarScript.getRankLevel() > 0) {
					m_levelUpCheck = true;
					StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, false, 0));
					m_highlight.TurnOff();
				}
				if(m_levelUpCheck && spawnWaveComplete)
					StartCoroutine(AdvanceTutorial(3));
				else if(m_levelUpCheck)
					spawnManager.endCurrentWave();
				else if(spawnWaveComplete && avatarScript.checkVoltsLeft()>GameObject.FindGameObjectsWithTag("volt").Length) {
					spawnManager.resetPreviousWave();
					spawnWaveComplete = false;
					spawnManager.setSpawnEnabled(true);
				}
				break;
			case 3:
				if(spawnWaveComplete) {
					StartCoroutine(AdvanceTutorial(4));
				}
				break;
			case 4:
				if(spawnWaveComplete) {
					m_highlight.TurnOff();
					StartCoroutine(AdvanceTutorial(5));
				}
				break;
			case 5:
				// Counts as collected when no powerup exists; otherwise the flag of the one
				// powerup FindWithTag returns is read.
				bool powerupCollected = (GameObject.FindGameObjectsWithTag("powerup").Length > 0) ? ((powerupBehaviour)GameObject.FindWithTag("powerup").GetComponent(typeof(powerupBehaviour))).getCollected() : true;
				// A pickup counts only after an uncollected powerup has been seen, so each
				// spawn-then-collect pair adds one. The first moves to objective 4, the second to
				// 5, and the third completes the pickup goal.
				if(m_pickupSpawned && powerupCollected) {
					m_pickupsCollected++;
					m_pickupSpawned =false;
					if(m_pickupsCollected == 1) {
						StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, false, 0));
						// The hide runs first because it resets the index to -1; setting 4
						// afterwards lets the delayed show pass its still-current check.
						m_currentTutorialObjectives = 4;
						StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, true, 0.5f));
					} else if(m_pickupsCollected == 2) {
						StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, false, 0));
						m_currentTutorialObjectives = 5;
						StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, true, 0.5f));
					} else if(m_pickupsCollected > 2) {
						m_pickupsCheck = true;
						StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, false, 0));
						m_highlight.TurnOff();
						((itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).m_tutorialSpawn = false;
					}
				} else
					if(!m_pickupSpawned && !powerupCollected) m_pickupSpawned = true;
				if(m_pickupsCheck && spawnWaveComplete)
					StartCoroutine(AdvanceTutorial(6));
				else if(m_pickupsCheck)
					spawnManager.endCurrentWave();
				else if(spawnWaveComplete) {
					spawnManager.resetPreviousWave();
					spawnWaveComplete = false;
					spawnManager.setSpawnEnabled(true);
				}
				break;
			case 6:
				if(!m_timeCheck) {
					// The goal is met when level time rises between frames, starting from 60. A
					// fall only updates the stored value, so times of 60, 59.5 and then 62 set the
					// check on the 62 frame.
					if((float)levelScript.getTime() > m_timeValue) m_timeCheck = true;
					m_timeValue = (float)levelScript.getTime();
				}
				if(m_timeCheck && spawnWaveComplete)
					StartCoroutine(AdvanceTutorial(7));
				else if(m_timeCheck) {
					spawnManager.endCurrentWave();
					StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, false, 0));
					m_highlight.TurnOff();
				} else if(spawnWaveComplete && GameObject.FindGameObjectsWithTag("time").Length == 0) {
					spawnManager.resetPreviousWave();
					spawnWaveComplete = false;
					spawnManager.setSpawnEnabled(true);
				}
				break;
			case 7:
				if(spawnWaveComplete) {
					StartCoroutine(triggerTutorialObjective(m_currentTutorialObjectives, false, 0));
				}
				break;
		}
		moveLastPos = avatarPosition.position;
	}
	
	private cactus_behaviour avatarScript;
	private Transform avatarPosition;
	private LevelManager levelScript;
	/// <summary>
	/// Selects Update's per-frame branch; 0 means a step is in progress and nothing is polled.
	/// </summary>
	private int tutorialState;
	private inputType m_input;
	private Vector3 moveLastPos;
	private float[] moveCheck = new float[4] {0, 0, 0, 0};
	private bool[] aimCheck = new bool[8] {false, false, false, false, false, false, false, false};
	private float fireCheck;
	private bool voltCheck;
	private float timeCheck = 60f;
	private int powerupCheck;
	private bool m_levelUpCheck;
	private bool m_pickupSpawned = false;
	private int m_pickupsCollected = 0;
	private bool m_pickupsCheck;
	private float m_timeValue = 60f;
	private bool m_timeCheck;
	private GameObject m_enemy;
	public Transform cameraFollow;
	public Transform cameraTarget;
	public tutorialHighlightScript m_highlight;
	
	private HUDBehaviour m_hudScript;
	
	//spawn manager variables
	private bool spawnWaveComplete;
	
	//spawn manager
	private EnemySpawnManager spawnManager;
	
	//tutorial dialogue data
	public TutorialDialogue[] m_tutorialDialogue;
	/// <summary>
	/// Real time when the current panel opened, compared in Update against
	/// m_tutorialDialogueMinTime.
	/// </summary>
	private float m_tutorialDialogueTime;
	public float m_tutorialDialogueMinTime = 0.1f;
	private bool m_tutorialDialogueActive;
	private int m_currentTutorialDialogue;
	private bool m_lastTriggerFire;
	private bool m_lastTriggerSwap;
	
	//tutorial objectives data
	public GameObject[] m_tutorialObjectives;
	/// <summary>
	/// Objective shown when the current panel closes, or -1 for none; each hide resets it to -1.
	/// </summary>
	private int m_currentTutorialObjectives = -1;
	
	/// <summary>
	/// Looks up the player, level manager, HUD and spawn manager by tag or name, so those objects
	/// must exist when this runs. It also disables item dispensing until step 5 and plays the
	/// player's turn animation with this object passed in.
	/// </summary>
	public void Start () {
		avatarScript=(cactus_behaviour)GameObject.FindWithTag("player").GetComponent(typeof(cactus_behaviour));
		avatarPosition=GameObject.FindWithTag("player").transform;
		levelScript=(LevelManager)GameObject.Find("LevelManager").GetComponent(typeof(LevelManager));
		m_hudScript = (HUDBehaviour)GameObject.FindWithTag("hud").GetComponent(typeof(HUDBehaviour));
		m_hudScript.setTutorialState(2);
		levelScript.setTutorialState(2);
		StartCoroutine(avatarScript.playAnimation("turn",this.gameObject));
		
		spawnManager = (EnemySpawnManager)GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager));
		((itemSpawnBehaviour)GameObject.Find("itemManager").GetComponent(typeof(itemSpawnBehaviour))).setDispenseDisabled(true);
		m_input = GameManager.Script().getPlayerInput(0);
	}
	
	// called once the player's opening animation has finished; starts the tutorial
	public void cactusAnimFinished() {
		StartCoroutine(AdvanceTutorial(1));
	}
	
	public void Main () {
	}	
}
