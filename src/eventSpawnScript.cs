/*
 * Exposes a damage-particles target and death sound and voice clips to the Inspector; Start runs
 * as a coroutine that waits 2.5 seconds before ending.
 */
using System.Collections;
using UnityEngine;
public class eventSpawnScript : MonoBehaviour
{
    public damageParticlesBehaviour m_target;
    public AudioClip m_deathSound;
    public AudioClip m_deathVoice;
    public IEnumerator Start ()
    {
        yield return new WaitForSeconds(2.5f);
        int i = 0;
        while(i < 50)
        i++;
        yield break;
    }

    public void Update () {}
    public void Main () {}
}
