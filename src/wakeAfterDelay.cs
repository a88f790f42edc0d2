/*
 * Start runs as a coroutine that waits delay seconds (2 by default) and then activates the
 * sleeping object.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class wakeAfterDelay : MonoBehaviour
{
	public float delay;
	public Transform sleeping;
	public wakeAfterDelay()
	{
		delay = 2f;
	}

	public virtual IEnumerator Start()
	{
		yield return new WaitForSeconds(delay);
		sleeping.gameObject.SetActive(true);
	}

	public virtual void Update()
	{
	}
}
