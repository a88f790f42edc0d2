/*
 * Fades a black GUITexture band in over duration seconds, holds it opaque, fades it out, then
 * loads scene 1; state advances by one each time fadeTime passes duration.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class fadeUp : MonoBehaviour
{
	private int state = 0;
	public float duration = 1f;
	private float fadeTime = 0.0f;
	
	public virtual void Start()
	{
		guiTexture.pixelInset = new Rect(0, Screen.width * -0.125f, Screen.width, Screen.width * 0.25f);
		guiTexture.color = new Color(0, 0, 0, 0);
	}
	
	public virtual void Update()
	{
		fadeTime = fadeTime + Time.deltaTime;
		
		if(fadeTime > duration)
		{
			state++;
			fadeTime = 0;
		}
		
		if(state == 0)
		{
			guiTexture.color = Color.Lerp(new Color(0, 0, 0, 0), new Color(0, 0, 0, 1), fadeTime / duration);
		}
		else if(state == 1)
		{
			guiTexture.color = new Color(0, 0, 0, 1);
		}
		else if(state == 3)
		{
			guiTexture.color = Color.Lerp(new Color(0, 0, 0, 1), new Color(0, 0, 0, 0), fadeTime / duration);
		}
		else if(state == 4)
		{
			Application.LoadLevel(1);
		}
	}

	public virtual void Main()
	{
	}
}
