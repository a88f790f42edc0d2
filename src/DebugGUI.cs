/*
 * Draws a debug overlay that the back-quote key toggles. It flips FPS display, whitebox levels,
 * slow motion, unlock flags in PlayerPrefs, the AI count and camera framing settings. It also
 * chooses normal, first-person or over-the-shoulder play by reloading the current scene. Other
 * code reads the chosen settings through the getters at the end. The framing offsets are rounded
 * from sliders and pushed to the object named "Main Camera Mover" only when they change.
 */
using UnityEngine;

public class DebugGUI : MonoBehaviour {
	
	public bool displayDebugScreen;
	
	private bool displayFPS = false;
	private bool pausedDebug = false;
	private bool slowmoDebug = false;
	
	private cameraModeType m_debugFrameMode=cameraModeType.normal;
	private float m_debugFrameOffset=0f;
	private float m_debugRotationOffset=0f;

	private int fpsMode=0;
	private bool fpsAxis = false;
	public Transform fpsPlayer;
	public Transform shoulderPlayer;
	
	void OnGUI(){
		if(displayDebugScreen){
			drawDebugScreen();
		}
	}

	void Update(){
		if(Input.GetKeyDown(KeyCode.BackQuote)){
			displayDebugScreen=!displayDebugScreen;
			// Hiding the overlay returns cursor control to GameManager, or hides the cursor when a
			// HUD exists that reports no hardware cursor.
			if(displayDebugScreen)Screen.showCursor=true;
			else{
				GameObject hud=GameObject.FindWithTag("hud");
				//this is like flag to see if there is any event throughout the game
				if(hud){
					if(((HUDBehaviour)hud.GetComponent(typeof(HUDBehaviour))).getHardwareCursorVisible())GameManager.Script().evaluateCursor(0);
					else Screen.showCursor=false;	
				}
				else GameManager.Script().evaluateCursor(0);			
			}
		}
	}	
	
	public void drawDebugScreen(){
		string fpsScreenName= (!displayFPS)? "FPS Disable" : "FPS Enable";
		GUI.Box(new Rect(10,Screen.height/2f-50,120,375),"Debug Menu");
		
		if(GUI.Button(new Rect(20,Screen.height/2f-30,100,20), fpsScreenName)){
			displayFPS=!displayFPS;
			// Expects an FPSCounter on this same GameObject.
			FPSCounter fpsScript=(FPSCounter)gameObject.GetComponent(typeof(FPSCounter));
			fpsScript.enabled = displayFPS;
		}

		// Expects a levelList on this same GameObject; an open level select menu is rebuilt so it
		// reflects the new whitebox setting.
		bool allowWhitebox=((levelList)gameObject.GetComponent(typeof(levelList))).m_allowWhitebox;
		string whiteBoxName= (!allowWhitebox)? "Whitebox Off" : "Whitebox On";
		if(GUI.Button(new Rect(20,Screen.height/2f-5,100,20), whiteBoxName)){
			((levelList)gameObject.GetComponent(typeof(levelList))).m_allowWhitebox=!allowWhitebox;
			
			levelSelectTextTemp levelSelect=(levelSelectTextTemp)FindObjectOfType(typeof(levelSelectTextTemp));
			if(levelSelect)StartCoroutine(levelSelect.RecreateLevelSelectMenu());
		}
		
		string slowMoName= (!slowmoDebug)? "Slow Mo Off" : "Slow Mo On";
		if(GUI.Button(new Rect(20,Screen.height/2f+20,100,20), slowMoName)){
			Time.timeScale=(!slowmoDebug)? 0.25f : 1f;
			// The physics step is scaled with the time scale; because the change is relative,
			// strict alternation restores it, e.g. 0.02 becomes 0.005 and then 0.02 again.
			Time.fixedDeltaTime=(!slowmoDebug)? Time.fixedDeltaTime*0.25f : Time.fixedDeltaTime*4f;
			slowmoDebug = !slowmoDebug;
		}
		
		if(GUI.Button(new Rect(20,Screen.height/2f+45,100,20), "main menu")){	
			Application.LoadLevel("MainMenu");			
		}		
		
		if(GUI.Button(new Rect(20,Screen.height/2f+70,100,20), "unlock")){	
			PlayerPrefs.SetInt("unlockCharacterPending",1);
			characterSelectManagerScript characterSelect=(characterSelectManagerScript)FindObjectOfType(typeof(characterSelectManagerScript));
			if(characterSelect)StartCoroutine(characterSelect.EvaluateUnlock());
			PlayerPrefs.SetInt("tutorialPlayed",1);
		}
		
		if(GUI.Button(new Rect(20,Screen.height/2f+95,100,20), "lock")){	
			PlayerPrefs.SetInt("unlockCharacterPending",0);
			PlayerPrefs.SetInt("unlockCharacter",0);
			PlayerPrefs.SetInt("tutorialPlayed",0);
		}				
		
		if(GUI.Button(new Rect(20,Screen.height/2f+150,100,20), PlayerPrefs.GetInt("aiCount")+" AI")){	
			int aiCount=PlayerPrefs.GetInt("aiCount")+1;
			// Cycles 0 to 4, then back to 0.
			if(aiCount>4) aiCount=0;
			PlayerPrefs.SetInt("aiCount",aiCount);			
		}					

		// The toggle's state is written back to PlayerPrefs on every OnGUI call.
		PlayerPrefs.SetInt("aiOnly",GUI.Toggle(new Rect(20,Screen.height/2f+175,100,20),(PlayerPrefs.GetInt("aiOnly",0)==1),"  AI only") ? 1 : 0);
		
		string frameButton=null;
	
		switch(m_debugFrameMode){
			case cameraModeType.normal:
				frameButton = "normal framing";
				break;        
			case cameraModeType.hudless:
				frameButton = "no hud";
				break;        
			case cameraModeType.closeIn: 
				frameButton = "close framing";
				break;        
			case cameraModeType.isometric: 
				frameButton = "isometric";
				break;               
		}
		if(GUI.Button(new Rect(20,Screen.height/2f+200,100,20), frameButton)){
			// Steps through the first four integer values of cameraModeType and wraps to normal.
			m_debugFrameMode = (cameraModeType)(((int)m_debugFrameMode +1)%4);
		}		
		
		GameObject cameraMover=null;
		switch(m_debugFrameMode){
			case cameraModeType.closeIn:
				float previousFrameOffset=m_debugFrameOffset;
				// Rounds to steps of 0.1, e.g. 1.237 becomes 12.37, then 12, then 1.2.
				m_debugFrameOffset = Mathf.Round(GUI.HorizontalSlider(new Rect(130,Screen.height/2f+200,200,20),m_debugFrameOffset,-4,4)*10)*0.1f;
				
				if(m_debugFrameOffset!=previousFrameOffset){
					cameraMover = GameObject.Find("Main Camera Mover");
						
					if(cameraMover)((cameraMoverBehaviour)cameraMover.GetComponent(typeof(cameraMoverBehaviour))).SetFrameOffset(m_debugFrameOffset);									
				}								
				break;        
			case cameraModeType.isometric: 
				float previousRotationOffset=m_debugRotationOffset;
				// Rounds to steps of 0.2, e.g. 45.33 becomes 226.65, then 227, then 45.4.
				m_debugRotationOffset = Mathf.Round(GUI.HorizontalSlider(new Rect(130,Screen.height/2f+200,200,20),m_debugRotationOffset,-180,180)*5)/5;
				
				if(m_debugRotationOffset!=previousRotationOffset){
					cameraMover = GameObject.Find("Main Camera Mover");
						
					if(cameraMover)((cameraMoverBehaviour)cameraMover.GetComponent(typeof(cameraMoverBehaviour))).SetRotationOffset(m_debugRotationOffset);									
				}	
				break;               
		}		
		
		if(GUI.Button(new Rect(20,Screen.height/2f+225,100,20), "normal mode")){
			fpsMode=0;
			// The mode is stored first and the current scene is reloaded, except on the level
			// select and main menu scenes.
			if(Application.loadedLevelName!="LevelSelect"&&Application.loadedLevelName!="MainMenu")
			Application.LoadLevel(Application.loadedLevel);
		}		
		
		if(GUI.Button(new Rect(20,Screen.height/2f+250,100,20), "fps mode")){
			fpsMode=1;
			if(Application.loadedLevelName!="LevelSelect"&&Application.loadedLevelName!="MainMenu")
			Application.LoadLevel(Application.loadedLevel);
		}	
		if(GUI.Button(new Rect(20,Screen.height/2f+275,100,20), "shoulder mode")){
			fpsMode=2;	
			if(Application.loadedLevelName!="LevelSelect"&&Application.loadedLevelName!="MainMenu")		
			Application.LoadLevel(Application.loadedLevel);
		}
		
		if(GUI.Button(new Rect(20,Screen.height/2f+300,100,20), (!fpsAxis)? "invert Y axis" : "normal Y axis")){
					fpsAxis=!fpsAxis;
		}
	}
	
	public bool getFpsMode(){
		return (fpsMode!=0);
	}
		
	public Transform getFpsPlayer(){
		// Mode 1 gives the first-person player; modes 0 and 2 both give the shoulder player.
		return (fpsMode==1)?fpsPlayer : shoulderPlayer;
	}
	
	public bool getFpsAxis(){
		return fpsAxis;
	}

	public cameraModeType getFrameMode()
	{
		return m_debugFrameMode;
	}
	
	public float getFrameOffset()
	{
		return m_debugFrameOffset;
	}
	
	public float getRotationOffset()
	{
		return m_debugRotationOffset;
	}
}
