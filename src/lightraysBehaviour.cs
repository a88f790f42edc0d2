/*
 * Fades this object's light in over fadeIn seconds, then out over fadeOut, and then destroys the
 * object.
 */
using UnityEngine;

[System.Serializable]
public class lightraysBehaviour : MonoBehaviour {
	
	public float fadeIn = 0.5f;
	public float fadeOut = 1.0f;
	private int fadeDir = 0;
	
	private float timeLeft;
	public void Start () {
		timeLeft = fadeIn;
	}

	public void Update() {
		timeLeft = timeLeft - Time.deltaTime;
		
		if(timeLeft < 0 && fadeDir == 0) {
			timeLeft = fadeOut;
			fadeDir = 1;
		}
		else if(timeLeft < 0 && fadeDir == 1) {
			Destroy(gameObject);
		}
		
		// timeLeft/fadeIn runs from 1 to 0, so intensity climbs to 1; the second phase mirrors it
		// back down to 0.
		if(!(timeLeft <= 0)) {
			if(fadeDir == 0) light.intensity = Mathf.Lerp(1,0,timeLeft/fadeIn);
			else if(fadeDir == 1) light.intensity = Mathf.Lerp(0,1,timeLeft/fadeOut);
		}
	}
	
}
