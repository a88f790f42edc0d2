/*
 * Makes sure a gamemanager-tagged object exists when the scene wakes, instantiating the prefab if
 * none is found. It runs GameManager.applySettings, passing true only when it has just created the
 * object.
 */
using System;
using UnityEngine;

[Serializable]
public class MainGameObjectLoader : MonoBehaviour
{
	public GameObject gameManagerObject;

	public virtual void Awake()
	{
		if (GameObject.FindWithTag("gamemanager") == null)
		{
			UnityEngine.Object.Instantiate(gameManagerObject);
			StartCoroutine(GameManager.applySettings(true));
		}
		else
		{
			StartCoroutine(GameManager.applySettings(false));
		}
	}

}
