/*
 * Keeps the GameObject carrying this component alive across scene loads.
 */
using UnityEngine;

public class DontDestroyObject : MonoBehaviour {
	
	void Awake(){
		DontDestroyOnLoad(this);
	}
}
