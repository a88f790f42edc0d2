/*
 * Plays the death clip once on the assigned source, after stopping this component's coroutines.
 */
using UnityEngine;

[System.Serializable]
public class damageSoundBehaviour : MonoBehaviour {
	
	public AudioSource source;
	public AudioClip deathSound;
	
	#region MonoBehaviour
	
	
    public virtual void playDeath()
	{
        StopAllCoroutines();
		source.PlayOneShot(deathSound);
	}

    #endregion
}
