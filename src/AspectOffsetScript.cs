/*
 * Runs once at start: blends two designer-set values by the main camera's aspect ratio and applies
 * the result as an x-position offset, a uniform or x-only scale factor, or the camera's field of
 * view.
 */
using UnityEngine;

[System.Serializable]
public class AspectOffsetScript : MonoBehaviour {
	public	aspectOffsetType m_mode = aspectOffsetType.horizontalPosition;
	public	float m_5_4RatioPosition;
	public	float m_16_9RatioPosition;
	
	public virtual void Start (){
		if (Camera.main)
		{
			// Aspect 1.25 gives the 5:4 value and 16/9 gives the 16:9 value, and InverseLerp
			// clamps, so any other screen gets the nearer end. Aspect 1.5 gives t ≈ 0.47, so
			// values 0 and 10 yield about 4.7.
			float aspectOffsetValue = Mathf.Lerp(m_5_4RatioPosition, m_16_9RatioPosition, Mathf.InverseLerp(1.25f, 16f/9f, Camera.main.camera.aspect));
			switch (m_mode)
			{
				case aspectOffsetType.horizontalPosition:
					float wantedPos = transform.localPosition.x + aspectOffsetValue;
					Vector3 newPos = transform.localPosition;
					newPos.x = wantedPos;
					transform.localPosition = newPos;
					break;
					
				case aspectOffsetType.scale:
					// Both scale modes multiply the current scale, so the value acts as a factor,
					// not an offset.
					transform.localScale = transform.localScale * aspectOffsetValue;
					break;
					
				case aspectOffsetType.xScale:
					float wantedScale = transform.localScale.x * aspectOffsetValue;
					Vector3 newScale = transform.localScale;
					newScale.x = wantedScale;
					transform.localScale = newScale;
					break;
					
				case aspectOffsetType.FOV:
					transform.camera.fieldOfView = aspectOffsetValue;
					break;
			}
		}
	}
}
