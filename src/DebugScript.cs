/*
 * Draws a fixed debug menu whose buttons set the time scale to normal, quarter speed, paused or
 * double speed, and load scene index 1. Other buttons run StageClear on the cactus_behaviour of
 * the object tagged "player" and flip the camera named "Camera". The last three switch that
 * player's weapon to one of the three assigned weapon transforms.
 */
using System;
using UnityEngine;

public class DebugScript : MonoBehaviour {
	public Transform weaponAssault;
	public Transform weaponShotgun;
	public Transform weaponSpreadshot;
	
	void OnGUI(){
		GUI.Box(new Rect(10,10,100,260),"Debug Menu");
		
		if(GUI.Button(new Rect(20,30,80,20), "Normal")){				
							Time.timeScale = 1;
		}
		
		if(GUI.Button(new Rect(20,50,80,20), "Slow Mo")){			
							Time.timeScale = 0.25f;			
		}
		
		
		if(GUI.Button(new Rect(20,70,80,20), "Paused")){
			// A time scale of 0 stops scaled time; unlike DebugGUI, no button here changes the
			// physics step.
			Time.timeScale = 0;
			
		}	
		
		if(GUI.Button(new Rect(20,90,80,20), "Benny Hill")){
			Time.timeScale = 2f;			
		}
		
		
		if(GUI.Button(new Rect(20,120,80,20), "Menu")){
			Application.LoadLevel(1);
		
		}
		
		if(GUI.Button(new Rect(20,140,80,20), "Stage Clear")){
			// Starts the coroutine and then raises the tracking height of the main camera to 1.5.
			StartCoroutine(((cactus_behaviour)GameObject.FindWithTag("player").GetComponent(typeof(cactus_behaviour))).StageClear());

			((CameraCactusTrack)(GameObject.Find("Main Camera").GetComponent(typeof(CameraCactusTrack)))).height = 1.5f;
			
		}
		
		if(GUI.Button(new Rect(20,170,80,20), "Cactus Cam")){
			// Each click inverts whether the camera named "Camera" is enabled.
			if(GameObject.Find("Camera").camera.enabled)	GameObject.Find("Camera").camera.enabled = false;
			else GameObject.Find("Camera").camera.enabled = true;	
		}

		
		if(GUI.Button(new Rect(20,200,80,20), "Assault")){
			// Calls debugWeaponSwitch by name at run time, passing the weapon transform as its
			// only argument.
			UnityScript.Lang.UnityRuntimeServices.Invoke(((cactus_behaviour)GameObject.FindWithTag("player").GetComponent(typeof(cactus_behaviour))), "debugWeaponSwitch", new object[] {weaponAssault}, typeof(MonoBehaviour));
		}
		
		if(GUI.Button(new Rect(20,220,80,20), "Shotgun")){
			UnityScript.Lang.UnityRuntimeServices.Invoke(((cactus_behaviour)GameObject.FindWithTag("player").GetComponent(typeof(cactus_behaviour))), "debugWeaponSwitch", new object[] {weaponShotgun}, typeof(MonoBehaviour));
		}
		
		if(GUI.Button(new Rect(20,240,80,20), "Spreadshot")){			
			UnityScript.Lang.UnityRuntimeServices.Invoke(((cactus_behaviour)GameObject.FindWithTag("player").GetComponent(typeof(cactus_behaviour))), "debugWeaponSwitch", new object[] {weaponSpreadshot}, typeof(MonoBehaviour));
		}
	}
}
