/*
 * Tags a bullet with the player who fired it, passes that tag on to other objects, and credits
 * that player's kills through the level manager.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class bullet_id_behaviour : MonoBehaviour
{
    private int playerID;

    [NonSerialized]
    private static LevelManager s_levelManager;
    public bullet_id_behaviour()
    {
        playerID = -1;
    }

    public void registerPlayerID(int newID)
    {
        playerID = newID;
        // The manager is looked up once by object name and cached statically for every bullet.
        if (!s_levelManager)
            s_levelManager = (LevelManager)GameObject.Find("LevelManager").GetComponent(typeof(LevelManager));
    }

    public int getPlayerID()
    {
        return playerID;
    }

    public void passOnPlayerID(GameObject other)
    {
        other.SendMessage("registerPlayerID", playerID);
    }

    public void notifyKill(object enemyScript)
    {
        // A playerID of -1 means no player was registered, so no kill is credited. The points come
        // from the enemy script's GetPoints method.
        if (playerID != -1)
            s_levelManager.addPlayerKill(playerID, Boo.Lang.Runtime.RuntimeServices.UnboxInt32(UnityRuntimeServices.Invoke(enemyScript, "GetPoints", new object[] { }, typeof(MonoBehaviour))));
    }
}
