/*
 * Drives the in-game heads-up display, including per-player portrait, health, rank and weapon
 * meters, the battery timer, the rolling score, the enemy or boss counter, the stage-clear results
 * screen, dialogue boxes, the pause menu and the mouse crosshair. Start sizes everything to the
 * screen aspect and hides the HUD by pulling the camera back, and DisplayHUD slides it in or out.
 * Other game code pushes target values through the Set methods, and Update eases the displayed
 * values toward them each frame. SetClearScore fills the results panel and then sets m_stageClear,
 * so the score and rank count-up in Update only begins after that coroutine has waited.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HUDBehaviour : MonoBehaviour {
	
	/// <summary>
	/// Tracks whether DisplayHUD last slid the camera in (true) or out (false).
	/// </summary>
	private bool m_hudVisible;
	
	public Transform topNode;
	public Transform cameraNode;
	
	public Transform batteryMeter;
	
	public Animation timerExtend;
	
	/// <summary>
	/// Battery value currently drawn on the meter; 60 is a full meter, since Update maps 60 to a
	/// mask offset of 0.
	/// </summary>
	private float batteryCurrent = 60f;
	/// <summary>
	/// Value the battery meter moves toward; SetTime writes it and Update eases batteryCurrent to
	/// it.
	/// </summary>
	private float batteryTarget;
	
	public UILabel scoreCounter;
	public Transform enemyCounter;
	
	public Transform statusFrame;
	
	public Transform addScorePrefab;
	public Transform subScorePrefab;
	
	/// <summary>
	/// Positive score gains since the last frame; Update turns a non-zero total into one floating
	/// text and clears it, so several SetScore calls in one frame show as one number.
	/// </summary>
	private int m_addScoreBucket;
	/// <summary>
	/// Negative score changes since the last frame, drained the same way as the add bucket.
	/// </summary>
	private int m_subScoreBucket;
	
	/// <summary>
	/// Score shown on the counter, moved toward scoreTarget by Update.
	/// </summary>
	private float m_scoreCurrent;
	private int scoreTarget;
	/// <summary>
	/// Per-second roll rate, set to the whole gap between target and shown score, so each change
	/// takes about one second to roll in.
	/// </summary>
	private int scoreChange;
	
	/// <summary>
	/// When true, SetTime plays the battery indicate animations; when false it plays the red flash
	/// instead.
	/// </summary>
	private bool batteryAvailable;
	
	public Color[] statusColour;
	
	public nodeType[] node;
	
	public Transform loadingScreen;
	
	private bool m_stageClear;
	/// <summary>
	/// Remaining fraction of the stage-clear count-up, running from 1 down to 0.
	/// </summary>
	private float m_stageClearScorePercent = 1.0f;
	private float m_stageClearScoreTarget;
	
	/// <summary>
	/// Rank shown on the results ring; its whole part picks the letter and its fraction fills the
	/// ring.
	/// </summary>
	private float m_stageClearScoreRank;
	private float m_stageClearScoreRankTarget;
	
	public UILabel scoreNumber;
	public UILabel scoreTimeNumber;
	public UILabel[] scoreSeperate;
	
	public Transform[] m_stageClearIcons;
	public float m_stageClearIconsLower=250f;
	public float m_stageClearIconsUpper=450f;
	
	public Transform m_stageClearNode;
	public UILabel m_stageClearNext;
	public GameObject[] m_stageClearLevelSelect;
	public Transform m_stageClearStats;
	public UILabel m_stageClearRank;
	public UISprite m_stageClearRing;
	public GameObject m_stageClearRankHolder;
	public Animation m_stageClearRankAnim;
	
	private int m_stageClearHighscore;
	private bool m_stageClearHighscoreNew;
	public GameObject m_stageClearHighscoreHolder;
	public UILabel m_stageClearHighscoreNumber;
	
	public Color[] m_dialogueColor;
	public AudioClip[] m_dialogueSound;
	public UILabel m_dialogueText;
	public UILabel m_dialogueTextName;
	public GameObject m_dialogueNode;
	public AudioSource m_dialogueAudio;
	private float m_dialogueNodePos;
	public GameObject m_dialogueNodeName;
	private float m_dialogueNodeNamePos;
	public UISprite[] m_dialoguePanels;
	public Transform m_dialogueCamera;
	
	private bool bossMode;
	public Material bossHealthMaterial;
	public Material bossHealthTextMaterial;
	
	private int menuIndex;
	private int menuLastIndex;
	
	private bool m_pauseMenuActive;
	private bool m_pauseMenuWasPaused;
	/// <summary>
	/// Input device that opened the pause menu, passed on to the pause node.
	/// </summary>
	private inputType m_pauseInput;
	public Transform pauseNode;
	public GUITexture pauseBackground;
	public GameObject[] m_pausePlayerOneOptions;
	public Transform timeOutNode;
	
	public bool m_dialogueMode;
	
	#region MOUSE AIM
	
	private bool m_hardwareCursorVisible;
	
	private bool m_mouseAimActive;
	/// <summary>
	/// Current crosshair alpha, moved toward m_mouseAimFadeGoal by Update.
	/// </summary>
	private float m_mouseAimFade;
	/// <summary>
	/// Target crosshair alpha: 1 when the HUD is shown, 0 when hidden.
	/// </summary>
	private float m_mouseAimFadeGoal;
	public Transform m_mouseAim;
	public Renderer m_mouseAimMesh;
	
	#endregion
	
	// Use this for initialization
	public virtual void Start () {
		
		// Orthographic sorting orders transparent HUD pieces by depth along the view axis, not by
		// distance from the camera position.
		cameraNode.camera.transparencySortMode = TransparencySortMode.Orthographic;
		
		weaponList avatarBank;
		
		// WIDESCREEN OVERSCAN HANDLER
		var aspect = Camera.main.camera.aspect-1.3333334f;
		// The offset from a 4:3 aspect grows the HUD spread on wider screens; at 16:9, (1.7778 -
		// 1.3333) * 1.15 gives x ≈ 0.511, and at 4:3 it gives 0.
		aspect *= 1.15f;
		
		// Node 0 takes the computed x, node 2 copies it, and nodes 1 and 3 take its negation, so
		// the two pairs mirror each other about the centre.
		var xPos = node[0].node.position;
		xPos.x = aspect;
		node[0].node.position = xPos;

		var leftX = node[0].node.position.x;
		xPos = node[2].node.position;
		xPos.x = leftX;
		node[2].node.position = xPos;
		
		var rightX = -node[0].node.position.x;
		xPos = node[1].node.position;
		xPos.x = rightX;
		node[1].node.position = xPos;
		
		leftX = node[1].node.position.x;
		xPos = node[3].node.position;
		xPos.x = leftX;
		node[3].node.position = xPos;
		
		//Status
		aspect = 1+(Camera.main.camera.aspect-1.3333334f);
		// The status frame is stretched by the same aspect excess, for example 1.444 wide at 16:9
		// and 1.0 at 4:3.
		xPos = statusFrame.localScale;
		xPos.x = aspect;
		statusFrame.localScale = xPos;
		
		// Sets the battery target just under 60; because batteryCurrent starts at 60 and is
		// higher, Update snaps it straight to 59.99.
		SetTime(59.99f);
		
		scoreCounter.text = "0";
		
		statusFrame.renderer.enabled = false;
		
		// Both counter materials start fully transparent blue, and the counter stays inactive
		// until SetEnemiesRemaining or SetBossMode turns it on.
		enemyCounter.renderer.materials[0].SetColor("_TintColor",new Color(0f,0f,1f,0f) );
		enemyCounter.renderer.materials[1].SetColor("_TintColor",new Color(0f,0f,1f,0f) );
		enemyCounter.gameObject.SetActive(false);
		
		avatarBank = (weaponList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(weaponList));
		var playerCount = ((LevelManager)GameObject.Find("LevelManager").GetComponent(typeof(LevelManager))).GetPlayerCount();
		
		// Nodes with index up to and including the player count get that player's avatar portrait
		// and weapon icons, and the rest are deactivated; every node then has its rank meters
		// reset.
		for(var i=0;i<node.Length;i++){
			
			if(i<=playerCount){
				var avatarID = ((LevelManager)GameObject.Find("LevelManager").GetComponent(typeof(LevelManager))).GetPlayerAvatar(i);
				
				(node[i].iconAvatar.renderer.sharedMaterials[1]).mainTexture = avatarBank.getAvatarTexture(avatarID);
				(node[i].iconAvatar.renderer.sharedMaterials[1].mainTexture).mipMapBias = -0.8f;
				(node[i].iconPrimary.renderer.material).SetTexture("_MainTex",((gun_behaviour)avatarBank.getAvatarWeapon(avatarID,0).GetComponent(typeof(gun_behaviour))).weaponIcon);
				(node[i].iconSecondary.renderer.material).SetTexture("_MainTex",((gun_behaviour)avatarBank.getAvatarWeapon(avatarID,1).GetComponent(typeof(gun_behaviour))).weaponIcon);
			}else{
				node[i].node.gameObject.SetActive(false);
			}
			
			// Reset with rank 0 and level 0, which empties the rank meter, hides the rank backing
			// and sets the level offset to 0.999.
			SetRank(i,0f,0);
			
					
		}
		
		
		//Camera
		
		aspect = -0.8f;
		
		// A z of -0.8 is the hidden camera position that DisplayHUD(false) also tweens to;
		// DisplayHUD(true) brings it to 0.
		xPos = cameraNode.position;
		xPos.z = aspect;
		
		cameraNode.position = xPos;
		
		m_hudVisible = false;
		
		//DialogueBox
		
		var dialogueMulti = Mathf.Lerp(0.5f,1f,Mathf.InverseLerp(1.25f,1.7777778f,Camera.main.camera.aspect)) ;
		// The dialogue box x is scaled from 0.5 at aspect 1.25 up to 1 at 16:9 (about 0.58 at
		// 4:3), and DialogueSetup later mirrors this stored value by side; the name tag position
		// is stored unscaled.
		m_dialogueNodePos = m_dialogueNode.transform.localPosition.x*dialogueMulti;
		m_dialogueNodeNamePos = m_dialogueNodeName.transform.localPosition.x;
		
		// Putting the rotate clip on layer 10 means Play("target_fade_in"), which stops only clips
		// on its own layer, leaves the rotation running.
		m_mouseAim.animation["target_base_rotate"].layer = 10;
		
	}
	
	public virtual void Update () {
		
		//Score rolling numbers
		if(m_scoreCurrent!=scoreTarget){
			// Moves by scoreChange per second; for example, going from 0 to 500 adds 500 *
			// deltaTime each frame and reaches 500 after about a second.
			m_scoreCurrent += scoreChange*Time.deltaTime*1f;
			// Clamps any overshoot to the target in the direction of travel, so the inequality
			// check above ends once the target is reached.
			if((scoreChange>0 && m_scoreCurrent>scoreTarget) || (scoreChange<0 && m_scoreCurrent<scoreTarget)) m_scoreCurrent = scoreTarget;
			
			scoreCounter.text = m_scoreCurrent.ToString("n0");
		}
		
		if(batteryCurrent!=batteryTarget){
			
			// The meter only fills upward at 4 units per second; a lower target is applied at once
			// by the following line.
			if(batteryCurrent<batteryTarget) batteryCurrent += Time.deltaTime*4f;
			if(batteryCurrent>batteryTarget) batteryCurrent = batteryTarget;
		
			// Maps the value to a mask offset with a squared curve: 60 gives 0, 30 gives 0.25 *
			// 27.5 = 6.875, and 0 gives 27.5.
			var batteryOffset = 1f-batteryCurrent/60f;
			batteryOffset *=batteryOffset;
			batteryOffset *=27.5f;
			batteryMeter.renderer.material.SetTextureOffset("_MaskTex",new Vector2(batteryOffset,0f));
		
		}
		
		
		if(m_stageClear && m_stageClearScorePercent!=0f){
			// Counts down at 0.2 per second, so the whole count-up lasts five seconds.
			m_stageClearScorePercent = Mathf.Max(0f,m_stageClearScorePercent-Time.deltaTime*0.2f);
			// An ease-out curve; at a remaining fraction of 0.5 the display already shows 1 - 0.25
			// = 75% of the final score.
			var percent = 1f-m_stageClearScorePercent*m_stageClearScorePercent;
			var newValue = (int)Mathf.Lerp(0f,m_stageClearScoreTarget,percent);
			scoreNumber.text = (newValue).ToString("N0");
		
			// Once the count passes a positive previous highscore, the highscore animation plays
			// once and the highscore label then follows the rising count.
			if(m_stageClearHighscoreNew){
				m_stageClearHighscoreNumber.text = (newValue).ToString("N0");
			}else if(m_stageClearHighscore>0 && newValue>m_stageClearHighscore){
				//Play new highscore animation
				m_stageClearHighscoreHolder.animation.Play();
				m_stageClearHighscoreNew = true;
			}
		
			var previousRank = m_stageClearScoreRank;
			m_stageClearScoreRank = Mathf.Lerp(0,m_stageClearScoreRankTarget,percent);
			// An exact rank of 5 fills the ring completely, because Repeat(5, 1) would return 0
			// and empty it.
			if(m_stageClearScoreRank==5){
				m_stageClearRing.fillAmount = 1f;
			}else{
				m_stageClearRing.fillAmount = Mathf.Repeat(m_stageClearScoreRank,1f);
			}
			
			// A new letter is reached when the whole part of the rank goes up between frames; for
			// example, 1.98 to 2.03 moves from C to B.
			if(Mathf.FloorToInt(m_stageClearScoreRank)>Mathf.FloorToInt(previousRank)){
				
				// If a bounce is still running, it is stopped and the new one is deferred through
				// delayBounce; otherwise the holder is reset to scale 2 and punched at once.
				if(iTween.Count(m_stageClearRankHolder)!=0){
					iTween.Stop(m_stageClearRankHolder);
					StartCoroutine(delayBounce());
				}else{
					m_stageClearRankHolder.transform.localScale = new Vector3(2f,2f,2f);
					iTween.PunchScale(m_stageClearRankHolder,new Vector3(2.5f,2.5f,2.5f),0.8f);
				}
				
				switch(Mathf.FloorToInt(m_stageClearScoreRank)){
					case 1:
						m_stageClearRank.text = "C";
						m_stageClearRankAnim.Stop();
						m_stageClearRankAnim.Play("hud_clear_rank_change");
						break;
					case 2:
						m_stageClearRank.text = "B";
						m_stageClearRankAnim.Stop();
						m_stageClearRankAnim.Play("hud_clear_rank_change");
						break;
					case 3:
						m_stageClearRank.text = "A";
						m_stageClearRankAnim.Stop();
						m_stageClearRankAnim.Play("hud_clear_rank_change");
						break;
					case 4:
						m_stageClearRank.text = "S";
						m_stageClearRankAnim.Play("hud_clear_rank_s");
						break;
					case 5:
						m_stageClearRankAnim.Play("hud_clear_rank_plus");
						break;
				}
			}
		
			// When the count-up ends, ranks 1 to 3 and rank 4 each get a settle clip; rank 0 and
			// rank 5 get none.
			if(m_stageClearScorePercent==0f){
				switch(Mathf.FloorToInt(m_stageClearScoreRank)){
					case 1:
					case 2:
					case 3:
						m_stageClearRankAnim.Play("hud_clear_rank_settle");
						break;
					case 4:
						m_stageClearRankAnim.Play("hud_clear_rank_settle_s");
						break;
				}
			}
		}
		
		
		if(m_mouseAimActive){
			if(m_mouseAimFade!=m_mouseAimFadeGoal){
				// Fades at 2 alpha units per second, so a full fade in or out takes half a second;
				// this only runs while the mouse aim is active.
				m_mouseAimFade = Mathf.MoveTowards(m_mouseAimFade,m_mouseAimFadeGoal,Time.deltaTime*2f);
				var tempColor = m_mouseAimMesh.material.GetColor("_TintColor");
				tempColor.a = m_mouseAimFade;
				m_mouseAimMesh.material.SetColor("_TintColor",tempColor);
			}
		}
		
		// Each non-zero bucket spawns one floating text from its prefab that shows the summed
		// amount.
		if(m_addScoreBucket!=0){
			Transform addScoreText;
			addScoreText = (Transform)Object.Instantiate(addScorePrefab);
			
			((TextMesh)addScoreText.GetComponent(typeof(TextMesh))).text = m_addScoreBucket.ToString("n0");
			m_addScoreBucket = 0;
		}
		
		if(m_subScoreBucket!=0){
			Transform subScoreText;
			subScoreText = (Transform)Object.Instantiate(subScorePrefab);
			
			((TextMesh)subScoreText.GetComponent(typeof(TextMesh))).text = m_subScoreBucket.ToString("n0");
			m_subScoreBucket = 0;
		}
		
	}
	
	/// <summary>
	/// Resets the holder's scale and starts a new punch after the yield, so it happens later than
	/// the iTween.Stop call made in Update.
	/// </summary>
	private IEnumerator delayBounce () {
		yield return typeof(WaitForEndOfFrame);
		m_stageClearRankHolder.transform.localScale = new Vector3(2f,2f,2f);
		iTween.PunchScale(m_stageClearRankHolder,new Vector3(2.5f,2.5f,2.5f),0.8f);
	}
	
	
	//All major ui animations
	public virtual IEnumerator DisplayHUD(bool value){
		
		if(value){
			
			m_hudVisible = true;
			
			// Stops any camera tween still running and waits for the end of the frame before
			// starting a new MoveTo, so the slide-in and slide-out never run together.
			if(iTween.Count(cameraNode.gameObject)>0){
				iTween.Stop(cameraNode.gameObject);
				yield return new WaitForEndOfFrame();
			}
			iTween.MoveTo(cameraNode.gameObject,iTween.Hash("z",0f,"time",2f,"islocal",true,"transition","easeOutExpo"));
			m_mouseAimFadeGoal = 1f;
			
			if(m_mouseAimActive) m_mouseAim.animation.Play("target_fade_in");
		}else{
			
			m_hudVisible = false;
			
			if(iTween.Count(cameraNode.gameObject)>0){
				iTween.Stop(cameraNode.gameObject);
				yield return new WaitForEndOfFrame();
			}
			iTween.MoveTo(cameraNode.gameObject,iTween.Hash("z",-0.8f,"time",2f,"islocal",true,"transition","easeInExpo"));
			
			// Hiding the HUD also fades every player's combo counter; each node is expected to
			// have one.
			foreach(var n in node){
				n.comboCounter.TriggerComboFade();
			}
			m_mouseAimFadeGoal = 0f;
		}
		
	}
	
	/// <summary>
	/// State 2 hides the secondary weapon icons, and any state other than 0 hides every renderer
	/// under topNode, while state 0 shows them all.
	/// </summary>
	public virtual void setTutorialState(int state){
		for(var i = 0;i<node.Length;i++){
			if(state!=2){
				node[i].iconSecondary.renderer.enabled = true;
			}else{
				node[i].iconSecondary.renderer.enabled = false;
			}
		}
		
		var renderers = (topNode).gameObject.GetComponentsInChildren(typeof(Renderer));
		
		foreach (Renderer childRenderer in renderers) {
     		if(state==0){
     			childRenderer.enabled = true;
     		}else{
     			childRenderer.enabled = false;
     		}
		}
	}
	
	public virtual void setClearStatsVisibility(bool _value){
		m_stageClearStats.gameObject.SetActive(_value);
	}
	public virtual void setScoreVisibility(bool value){
		scoreCounter.gameObject.SetActive(value);
	}
	
	/// <summary>
	/// A value above 10 plays the normal indicate clip and one below 10 crossfades to red; exactly
	/// 10 matches neither branch and changes no animation.
	/// </summary>
	public virtual void SetTime(float timerTime){
		
		batteryTarget = timerTime;
		
		if(timerTime>10f){
			//Time out of danger, standard indicate
			if(batteryAvailable && !topNode.animation.IsPlaying("hudBatteryIndicate")) topNode.animation.Play("hudBatteryIndicate");
						
		}else if(timerTime<10f){
		//danger zone
			//flash red to white
			if(batteryAvailable){
				if(!topNode.animation.IsPlaying("hudBatteryRedIndicate")) topNode.animation.CrossFade("hudBatteryRedIndicate",0.5f);
			}else{
				if(!topNode.animation.IsPlaying("hudBatteryRedFlash")) topNode.animation.CrossFade("hudBatteryRedFlash",0.5f);
			}
		}

	}
	
	/// <summary>
	/// Negative values are ignored; otherwise the frame is tinted with its alpha scaled by 1.1 -
	/// 0.1 * value, so value 1 keeps full alpha and value 5 keeps 60%.
	/// </summary>
	public virtual void PulseTime(int value){
		
		if(value<0) return;
			
		iTween.PunchPosition(topNode.gameObject,new Vector3(0,0.25f,1f),0.5f);
	
		statusFrame.renderer.enabled = true;
		statusFrame.animation.Stop();
		
		var tempColor = statusColour[0];
		float alphaFactor = value;
		alphaFactor = 1.1f - (alphaFactor*0.1f);
		tempColor.a *= alphaFactor;
		statusFrame.renderer.material.SetColor("_TintColor",tempColor);
		statusFrame.animation.Play("hudStatusPulseOut");
	}
	
	//Trigger for gameover
	public virtual IEnumerator PulseHold(){
		
		// Game over turns off the battery indicators, holds the status pulse, slides the HUD out,
		// and after three seconds plays the time-out panel, which stays unresponsive for the
		// length of its clip before the hardware cursor is shown.
		batteryAvailable = false;
		
		statusFrame.renderer.enabled = true;
		statusFrame.animation.Stop();
		statusFrame.renderer.material.SetColor("_TintColor",statusColour[0]);
		
		statusFrame.animation.Play("hudStatusPulseOutHold");
		
		StartCoroutine(DisplayHUD(false));
		
		yield return new WaitForSeconds(3f);

		timeOutNode.gameObject.SetActive(true);
		timeOutNode.animation.Play();
		timeOutNode.SendMessage("SetResponding",false);
		
		yield return new WaitForSeconds(timeOutNode.animation.clip.length);
		
		timeOutNode.SendMessage("SetResponding",true);
		setHardwareCursorVisible();
	}
	
	//Trigger for successes
	public virtual void TriggerTimeExtend(){
		
		// Stopping the pulse first lets a repeat trigger restart the clip from the beginning.
		batteryAvailable = false;
		if(topNode.animation.IsPlaying("hudBatteryPulse")) topNode.animation.Stop();
		topNode.animation.Play("hudBatteryPulse");
		
		timerExtend.Play("hudTimeExtend");
		
		SetStatusPulse(1);
	}
	
	/// <summary>
	/// Queues the difference into the add or subtract bucket for Update's floating text and resets
	/// the roll rate to the full remaining gap.
	/// </summary>
	public virtual void SetScore(int score){
		
		// A change of zero falls into the subtract branch and adds nothing.
		if(score-scoreTarget>0) m_addScoreBucket = m_addScoreBucket + (score-scoreTarget); else m_subScoreBucket = m_subScoreBucket + (score-scoreTarget);
		scoreTarget = score;
		scoreChange = (int)(scoreTarget-m_scoreCurrent);
		
	}
	
	/// <summary>
	/// A health of 1 gives mask offset 0 and full green; 0.25 gives offset 0.75 and a tint three
	/// quarters of the way to red; any negative health clamps the offset to 1 and uses a fixed dark
	/// red.
	/// </summary>
	public virtual void SetHealth(int playerID,float health){ //0 >1 <0
		
		if(playerID<node.Length){
			var percent = 1f-health;
			if(percent>1f) percent = 1f;
			
			node[playerID].meterHealth.renderer.material.SetTextureOffset("_MaskTex",new Vector2(percent,0f));
		
			if(health>=0f){
				node[playerID].meterHealth.renderer.material.SetColor("_TintColor",Color.Lerp(new Color(0.25f,1f,0.33f,0.5f),new Color(1f,0.15f,0.15f,0.5f),percent));
			}else{
				node[playerID].meterHealth.renderer.material.SetColor("_TintColor",new Color(0.35f,0.15f,0.15f,0.5f));
			}
		}

	}
	
	
	
	public virtual void SwitchWeapon(int playerID,bool mode){ //0>1 <0
	//mode is a bool for if you are switching TO primary or not. eg, mode(False)=1, mode(True)=0
		if(playerID<node.Length){
			if(mode==true){
				node[playerID].node.animation.Play("secondary_to_primary");
			}else{
				node[playerID].node.animation.Play("primary_to_secondary");
			}
		}

	}
	
	/// <summary>
	/// Rank is clamped to the 0-1 fill range, and the level picks one third of the level meter:
	/// level 0 gives offset 0.999 and level 3 gives 0.
	/// </summary>
	public virtual void SetRank(int playerID,float rank, int level){
		var percent = Mathf.Clamp((1f-rank),0f,1f);
		
		if(playerID<node.Length){
			node[playerID].meterRank.renderer.material.SetTextureOffset("_MaskTex",new Vector2(percent,0f));
			// At level 0 the backing meter is hidden; at higher levels it is shown with the same
			// fill as the front meter.
			if(level==0){
				node[playerID].meterRankBack.renderer.enabled = false;
			}else{
				node[playerID].meterRankBack.renderer.enabled = true;
				node[playerID].meterRankBack.renderer.material.SetTextureOffset("_MaskTex",new Vector2(percent,0f));
			}
			
			percent = (3f-level)*0.333f;
			node[playerID].meterLevel.renderer.material.SetTextureOffset("_MaskTex",new Vector2(percent,0f));
		}
		
	}
	
	/// <summary>
	/// This and the next two combo methods index node without a range check, so playerID must be a
	/// valid node index; they skip nodes that have no combo counter.
	/// </summary>
	public virtual void SetCombo(int playerID, int value, int multiplier, bool redCombo){
		if(node[playerID].comboCounter != null){
			node[playerID].comboCounter.comboUpdate(value,multiplier,redCombo);
		}
	}
	
	public virtual void SetComboRing(int _playerID, float _fill){
		if(node[_playerID].comboCounter != null){
			node[_playerID].comboCounter.SetComboRing(_fill);
		}
	}
	
	public virtual void TriggerComboFade(int _playerID){
		if(node[_playerID].comboCounter != null){
			node[_playerID].comboCounter.TriggerComboFade();
		}
	}
	
	/// <summary>
	/// Ignored in boss mode. The first call activates the counter with a pulse-in, and each enemy
	/// is a tenth of the bar: 3 enemies give mask offset 0.7 and 10 or more fill it.
	/// </summary>
	public virtual void SetEnemiesRemaining(int value){
		
		if(!bossMode){
		
			if(!enemyCounter.gameObject.activeInHierarchy){
				enemyCounter.gameObject.SetActive(true);
				enemyCounter.animation.Play("hudEnemyPulseIn");
			}
			if(value==0) enemyCounter.animation.Play("hudEnemyPulseOut");
			
			float percent = value;
			percent *= 0.1f;
			
			enemyCounter.renderer.materials[0].SetTextureOffset("_MaskTex",new Vector2(1-percent,0f));
		
		}
	}
	
	/// <summary>
	/// Runs once. It copies the boss material properties into both counter materials, shows a full
	/// bar and pulses the counter in, after which SetEnemiesRemaining has no effect.
	/// </summary>
	public virtual void SetBossMode(){
	
		if(!bossMode){
			bossMode = true;
			enemyCounter.renderer.materials[0].CopyPropertiesFromMaterial(bossHealthMaterial);
			enemyCounter.renderer.materials[0].SetTextureOffset("_MaskTex",new Vector2(0f,0f));
			
			enemyCounter.renderer.materials[1].CopyPropertiesFromMaterial(bossHealthTextMaterial);
			
			enemyCounter.gameObject.SetActive(true);
			enemyCounter.animation.Play("hudEnemyPulseIn");
		}
	}
	
	/// <summary>
	/// Expects a value from 1 (full) to 0; a value of 0 or below pulses the counter out.
	/// </summary>
	public virtual void SetBossHealth(float value){
		
		if(bossMode){
			enemyCounter.renderer.materials[0].SetTextureOffset("_MaskTex",new Vector2(1-value,0f));
			if(value<=0f) enemyCounter.animation.Play("hudEnemyPulseOut");
		}
	}
	
	/// <summary>
	/// The value indexes statusColour; indices below 3 pulse in and 3 or more pulse out.
	/// </summary>
	public virtual void SetStatusPulse(int value){
		statusFrame.renderer.enabled = true;
		statusFrame.animation.Stop();
		statusFrame.renderer.material.SetColor("_TintColor",statusColour[value]);
		
		if(value < 3){
			statusFrame.animation.Play("hudStatusPulseIn");
		}else{
			statusFrame.animation.Play("hudStatusPulseOut");
		}

	}
	
	/// <summary>
	/// Wraps text in an NGUI colour tag, where [-] closes the colour.
	/// </summary>
	private string highlightString(string _text, bool _result){
		if(_result) return "[ff6d41]"+_text+"[-]";
		return _text;
	}
	
	/// <summary>
	/// Fills the results panel after a delay. Each per-player array must hold at least as many
	/// entries as scoreSeperateValue, which sets the number of rows, and scoreSeperate needs five
	/// labels for names, score, combo, kills and deaths.
	/// </summary>
	public virtual IEnumerator SetClearScore(int _totalScore, int[] scoreSeperateValue, int[] chainValue, int[] killsValue, int[] deathsValue, float timeValue, int timeBonus, float _rank, int _highscore){
		
		yield return new WaitForSeconds(2.75f);
		
		m_stageClearNode.gameObject.SetActive(true);
		m_stageClearNode.animation.Play();
		
		//Time
		var minutes = Mathf.FloorToInt(timeValue/60f);
		// Formats as minutes and two-digit seconds, so 125.7 seconds shows as 2:05; the time and
		// bonus are highlighted only when a bonus was given.
		var seconds = (int)(timeValue%60);
		scoreTimeNumber.text = highlightString(minutes+":"+seconds.ToString("d2"),timeBonus!=0)+"\n"+highlightString(timeBonus.ToString("n0"),timeBonus!=0);
		
				
		if(_highscore>0){
			m_stageClearHighscore = _highscore;
			m_stageClearHighscoreNumber.text = _highscore.ToString("N0");
			// Scores of a million or more shrink the label to scale 80 so the longer number still
			// fits.
			if(_highscore>=1000000 || _totalScore>=1000000) m_stageClearHighscoreNumber.transform.localScale = new Vector3(80f,80f,1f);
		}else{
			m_stageClearHighscoreHolder.SetActive(false);
		}
		
		m_stageClearScorePercent = 1.0f;
		m_stageClearScoreTarget = _totalScore;
		scoreNumber.text = "0";
		if(_totalScore>=1000000) scoreNumber.transform.localScale = new Vector3(80f,80f,1f);
		
		m_stageClearScoreRank = 0f;
		m_stageClearScoreRankTarget = _rank;
		m_stageClearRing.fillAmount = 0f;
		
		// Icons move from y 250 with one player to y 450 with four; two players give about 316.7.
		var iconPosition = Mathf.Lerp(m_stageClearIconsLower,m_stageClearIconsUpper,Mathf.InverseLerp(1f,4f,scoreSeperateValue.Length));
		foreach(Transform icon in m_stageClearIcons){
			var iconLocalPosition = icon.localPosition;
			iconLocalPosition.y = iconPosition;
			icon.localPosition = iconLocalPosition;
		}
		
		
		//These increment in seperation from the general settlement, as many clears will
		//not get to this stage before the player begins quitting to advance
		
		//Score seperators
		string tempString = null;
		
		int player;
		int highest;
		
		var avatarBank = (weaponList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(weaponList));
		var LevelManagerObject = (LevelManager)GameObject.Find("LevelManager").GetComponent(typeof(LevelManager));
		tempString = avatarBank.getAvatarName(LevelManagerObject.GetPlayerAvatar(0)).ToUpper();
		for(player = 1;player < scoreSeperateValue.Length; player++) tempString += "\n"+avatarBank.getAvatarName(LevelManagerObject.GetPlayerAvatar(player)).ToUpper();
		scoreSeperate[0].text = tempString;
		
		//score
		highest = -1;
		// In each column, every player who ties the best value is highlighted, but the first row
		// is highlighted only when there is more than one player.
		foreach(int playerScore in scoreSeperateValue) if(playerScore>highest) highest = playerScore;
		tempString = highlightString(scoreSeperateValue[0].ToString("n0"),scoreSeperateValue[0]==highest && scoreSeperateValue.Length > 1); 
		for(player = 1;player < scoreSeperateValue.Length; player++) tempString += "\n"+highlightString(scoreSeperateValue[player].ToString("n0"),scoreSeperateValue[player]==highest); 
		scoreSeperate[1].text = tempString;
		
		//combo
		highest = -1;
		foreach(int playerCombo in chainValue) if(playerCombo>highest) highest = playerCombo;
		// A combo of 1 or less is shown as a dash.
		if(chainValue[0]>1){ 
			tempString = highlightString(chainValue[0].ToString(),chainValue[0]==highest && scoreSeperateValue.Length > 1);
		}else{
			tempString = "-";
		}
		for(player = 1;player < scoreSeperateValue.Length; player++) {
			if(chainValue[player]>1){
				tempString += "\n"+highlightString(chainValue[player].ToString(),chainValue[player]==highest);
			}else{
				tempString += "\n-";
			}
		}
		scoreSeperate[2].text = tempString;
		
		//kills
		highest = -1;
		foreach(int playerKills in killsValue) if(playerKills>highest) highest = playerKills;
		if(killsValue[0]==highest && scoreSeperateValue.Length > 1){ 
			tempString = highlightString(killsValue[0].ToString(),true);
		}else{
			tempString = killsValue[0].ToString();
		}
		for(player = 1;player < scoreSeperateValue.Length; player++) {
			if(killsValue[player]==highest){
				tempString = tempString + "\n"+highlightString(killsValue[player].ToString(),true);
			}else{
				tempString = tempString + "\n"+killsValue[player].ToString();
			}
		}
		scoreSeperate[3].text = tempString;
		
		//deaths
		highest = 1000;
		// For deaths the lowest count wins, starting from 1000. Zero deaths shows a dash, which is
		// highlighted when it is also the lowest value.
		foreach(int playerDeaths in deathsValue) if(playerDeaths<highest) highest = playerDeaths;
		if(deathsValue[0]>0){ 
			if(highest==deathsValue[0] && scoreSeperateValue.Length > 1){
				tempString = highlightString(deathsValue[0].ToString(),true);
			}else{
				tempString = deathsValue[0].ToString();
			}
		}else{
			if(highest==deathsValue[0] && scoreSeperateValue.Length > 1){
				tempString = "[ff6d41]-[-]";
			}else{
				tempString = "-";
			}
		}
		for(player = 1;player < scoreSeperateValue.Length; player++) {
			if(deathsValue[player]>0){
				if(highest==deathsValue[player]){
					tempString = tempString + "\n"+highlightString(deathsValue[player].ToString(),true);
				}else{
					tempString = tempString + "\n"+deathsValue[player].ToString();
				}
			}else{
				if(highest==deathsValue[player]){
					tempString = tempString + "\n[ff6d41]-[-]";
				}else{
					tempString = tempString + "\n-";
				}
				
			}
		}
		scoreSeperate[4].text = tempString;
		

		//text
		string nextLevel = ((levelList)GameObject.Find("GameManager(Clone)").GetComponent(typeof(levelList))).getNextLevelName(Application.loadedLevelName);
		// Upper-casing happens before the menu-name comparison below, so the match works whatever
		// case the level list returns.
		nextLevel = nextLevel.ToUpper();
		m_stageClearNext.text = nextLevel;
		
				
		// When the next entry is a menu rather than a level, the level select objects are hidden.
		if(nextLevel == "LEVEL SELECT" || nextLevel == "ANDROID SELECT" || nextLevel == "CONTINUE"){
			foreach(GameObject tempNext in m_stageClearLevelSelect) tempNext.SetActive(false);
		}
		
		// The panel ignores input until its intro clip has nearly finished; the count-up starts
		// one second in.
		m_stageClearNode.SendMessage("SetResponding",false);
		
		yield return new WaitForSeconds(1f);
		
		m_stageClear = true;
		setHardwareCursorVisible();
		
		// The second wait makes up the rest of the clip length after the one second already spent.
		yield return new WaitForSeconds(m_stageClearNode.animation.clip.length-1f);
		
		m_stageClearNode.SendMessage("SetResponding",true);
		
	}
	
	//Dialogue
	public virtual void DisplayDialogue(bool _value){
		
		// Entering dialogue hides the HUD, and leaving it shows the HUD again; the text is cleared
		// either way.
		m_dialogueMode = _value;
		m_dialogueText.text = "";
		
		if(_value){
			
			StartCoroutine(DisplayHUD(false));
			m_dialogueNode.SetActive(true);
		}else{
			StartCoroutine(DisplayHUD(true));
			m_dialogueNode.SetActive(false);
		}
	}
	
	public virtual void DialogueSetup(int _side, string _name, int _color){
		
		// A side of -1 mirrors the box and name tag about the centre, and 1 keeps their stored
		// positions.
		var nodeX = m_dialogueNodePos*_side;
		var nodePosition = m_dialogueNode.transform.localPosition;
		nodePosition.x = nodeX;
		m_dialogueNode.transform.localPosition = nodePosition;
	
		var nameX = m_dialogueNodeNamePos*_side;
		var namePosition = m_dialogueNodeName.transform.localPosition;
		namePosition.x = nameX;
		m_dialogueNodeName.transform.localPosition = namePosition;
		
		foreach(UISprite i in m_dialoguePanels) i.color = m_dialogueColor[_color];
		
		m_dialogueAudio.clip = m_dialogueSound[_color];
		m_dialogueAudio.loop = true;
		m_dialogueAudio.Play();
		
		m_dialogueTextName.color = m_dialogueColor[_color];
		
		m_dialogueTextName.text = _name.ToUpper();
		
		// Longer names get a narrower x scale: 9 characters give 26, 8 give 30, 7 give 33, and any
		// other length gives 38.
		var length = _name.Length;
		if(length==9){
			var scaleX = 26;
			var nameScale = m_dialogueTextName.transform.localScale;
			nameScale.x = scaleX;
			m_dialogueTextName.transform.localScale = nameScale;
		}else if(length==8){
			var scaleX = 30;
			var nameScale = m_dialogueTextName.transform.localScale;
			nameScale.x = scaleX;
			m_dialogueTextName.transform.localScale = nameScale;
		}else if(length==7){
			var scaleX = 33;
			var nameScale = m_dialogueTextName.transform.localScale;
			nameScale.x = scaleX;
			m_dialogueTextName.transform.localScale = nameScale;
		}else{
			var scaleX = 38;
			var nameScale = m_dialogueTextName.transform.localScale;
			nameScale.x = scaleX;
			m_dialogueTextName.transform.localScale = nameScale;
		}
		
		// An empty name hides the name tag.
		if(_name!="") m_dialogueNodeName.SetActive(true); else m_dialogueNodeName.SetActive(false);
	}
	
	public virtual void DialogueAdd(string _value,float _pitch){
		
		m_dialogueText.text = _value;
		// A pitch of 0 stops the looping blip so the current clip plays out; any other value
		// changes the pitch and keeps it looping.
		if(_pitch==0){
			m_dialogueAudio.loop = false;
		}else{
			m_dialogueAudio.pitch = _pitch;
		}
	}
	
	public virtual void DialogueSetCamera(Transform _camera){
		
		// A given transform carries the dialogue camera at its origin; null returns the camera
		// under the dialogue node and hides it, which the pause toggle checks when it resumes.
		if(_camera != null){
		
			m_dialogueCamera.parent = _camera;
			m_dialogueCamera.localPosition = Vector3.zero;
			m_dialogueCamera.localRotation = Quaternion.identity;
			m_dialogueCamera.gameObject.SetActive(true);
		}else{
			m_dialogueCamera.parent = m_dialogueNode.transform;
			m_dialogueCamera.gameObject.SetActive(false);
		}
	}
	
	public virtual void SetBatteryAvailable(bool value){
		batteryAvailable = value;
	}
	
	public virtual void togglePauseMenu(inputType _input){
		
		if (!m_pauseMenuActive)
		{
			// Remembers whether time was already stopped so that closing the menu restores 0
			// instead of 1.
			m_pauseMenuWasPaused = Time.timeScale == 0;
			m_pauseMenuActive = true;
			m_pauseInput = _input;
			
			if(m_mouseAimActive) m_mouseAimMesh.enabled = false;
			
			
			// The system cursor is shown only for keyboard inputs; other inputs leave it as it is.
			if(_input == inputType.key_and_joypad || _input == inputType.keyboard) { 
				Screen.showCursor = true;
			}
			
			GameManager.Script().clipCursor(false);
			
			Time.timeScale = 0;
			iTween.Pause(cameraNode.gameObject);
			// Pushes the camera back a further 0.8 while paused, and the resume branch adds the
			// same 0.8 back.
			var pausedZ = cameraNode.position.z-0.8f;
			var cameraPosition = cameraNode.position;
			cameraPosition.z = pausedZ;
			cameraNode.position = cameraPosition;
			
			pauseBackground.pixelInset = new Rect(0, 0, Screen.width, Screen.height);
			
			pauseNode.gameObject.SetActive(true);
			
			pauseNode.SendMessage("SetInput",m_pauseInput);
			
			// The player-one-only options are shown only when the pausing input matches player 0's
			// input.
			var playerOneControl = _input == GameManager.Script().getPlayerInput(0);
			foreach(GameObject go in m_pausePlayerOneOptions) go.SetActive(playerOneControl);
			
			if(m_dialogueMode){
				m_dialogueNode.SetActive(false);
				m_dialogueCamera.gameObject.SetActive(false);
			}
			
			foreach(var n in node){
				n.comboCounter.showCounter(false);
			}
			
		}else if(m_pauseMenuActive)
		{
			m_pauseMenuActive = false;
			
			// Restores the time scale recorded when the menu opened.
			Time.timeScale = m_pauseMenuWasPaused ? 0 : 1f;
			iTween.Resume(cameraNode.gameObject);
			var resumedZ = cameraNode.position.z+0.8f;
			var cameraPosition = cameraNode.position;
			cameraPosition.z = resumedZ;
			cameraNode.position = cameraPosition;
			
			if(m_mouseAimActive) m_mouseAimMesh.enabled = true;
			
			Screen.showCursor = false;
			GameManager.Script().clipCursor(true);
			pauseNode.gameObject.SetActive(false);
			
			if(m_dialogueMode){
				m_dialogueNode.SetActive(true);
				// The dialogue camera is re-shown only when it is still attached to a scene
				// transform by DialogueSetCamera.
				if(m_dialogueCamera.parent!=m_dialogueNode.transform) m_dialogueCamera.gameObject.SetActive(true);
			}
			
			foreach(var n in node){
				n.comboCounter.showCounter(true);
			}
		}
	
		((LevelManager)GameObject.Find("LevelManager").GetComponent(typeof(LevelManager))).PauseMusic(m_pauseMenuActive);
		
	}
	
	public virtual bool getPauseState(){
		return m_pauseMenuActive;
	}
	
	public virtual void attachBossName(Transform bossName){
		bossName.parent = cameraNode;
		bossName.localPosition = Vector3.zero;
		bossName.localRotation = Quaternion.identity;
	}
	
	#region MOUSE AIM
	public virtual void mouseAimSetColor(Color _color){//set color of the mouse crosshair procedurally
		// The colour is brightened by 1.3 with alpha 0, and Update's fade then raises the alpha
		// toward its goal.
		var tempColor = _color*1.3f;
		tempColor.a = 0f;
		m_mouseAimMesh.material.SetColor("_TintColor",tempColor);
	}
	
	public virtual void mouseAimEnable(){
		if(!m_mouseAimActive){
			
			m_mouseAimActive = true;
			
			m_mouseAim.gameObject.SetActive(true);
			// Enabling happens only once; later calls do nothing while the aim is active.
			m_mouseAim.animation.Play("target_fade_in");
		}
	}
	
	public virtual void mouseAimSetPosition (Vector3 _pos){
		
		// LookAt uses the camera's up direction so the crosshair stays upright as well as facing
		// the camera.
		m_mouseAim.position = _pos;
		
		//Make the crosshair face the camera no matter the angle
		m_mouseAim.LookAt(Camera.main.transform,Camera.main.transform.TransformDirection(Vector3.up));
	}
	
	public virtual void mouseAimVisible(bool _value){
		if(m_mouseAimActive) m_mouseAimMesh.enabled = _value;
	}
	#endregion
	
	/// <summary>
	/// Hides the in-world crosshair, flags the hardware cursor as visible and asks GameManager to
	/// evaluate the cursor.
	/// </summary>
	public virtual void setHardwareCursorVisible(){
		m_mouseAim.gameObject.SetActive(false);
		m_hardwareCursorVisible = true;
		GameManager.Script().evaluateCursor(0);
	}
	
	public virtual bool getHardwareCursorVisible(){
		// Reports the hardware cursor as visible while the pause menu is open, even when the flag
		// is false.
		return (m_hardwareCursorVisible || m_pauseMenuActive);
	}
}
