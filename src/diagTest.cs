/*
 * After a physics step and a three-second wait, queues four dialogue lines on the object tagged
 * "levelmanager", each attributed to one of the objects tagged "player".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class diagTest : MonoBehaviour
{
    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so the yields below delay the dialogue
    /// without blocking the frame.
    /// </summary>
    public IEnumerator Start ()
    {
        yield return new WaitForFixedUpdate();
        yield return new WaitForSeconds(3f);
        // Needs at least one player, since index 0 is read; with one player every line uses it,
        // and Clamp(2, …) picks the third player when there are three or more, otherwise the last.
        GameObject[] players = GameObject.FindGameObjectsWithTag("player");
        ((LevelManager) GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).dialogueAdd("Oh, hey! Was starting to wonder when the\nderanged killer robot were going to show up!", string.Empty, players[0], 180f, 1, 0);
        ((LevelManager) GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).dialogueAdd("So realistically speaking, I should have about\nthree lines of dialogue maybe? I dunno, I guess\nI'll have to test it, it's hard to figure out the lines.", string.Empty, players[(players.Length - 1)], 100f, 1, 0);
        ((LevelManager) GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).dialogueAdd("Gee, didn't think of that...", string.Empty, players[0], -1f, 1, 0);
        ((LevelManager) GameObject.FindWithTag("levelmanager").GetComponent(typeof(LevelManager))).dialogueAdd("Hey guys, what's over there? Also does anyone\nhave some spare ammo? Cheers.", string.Empty, players[Mathf.Clamp(2, 0, (players.Length - 1))], 0f, 1, 0);
    }

    public void Main () {}
}
