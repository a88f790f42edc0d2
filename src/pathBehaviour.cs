/*
 * Ranks every object tagged "path" by how close it is to seeing a targetable player, so that
 * callers can ask for a goal point. Start caches the players and fills m_paths. After that, each
 * physics step recomputes line of sight for the single entry at m_nextPathCheck, stores a level
 * and a squared distance on it, and re-sorts the whole array. Level 0 means a player is directly
 * visible, level n+1 means the entry sees another entry of level n, and level 10 means neither.
 * GetGoal and GetGoalVision walk the sorted array and return the first ranked point that has a
 * clear line to the caller's position.
 */
using System;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class pathBehaviour : MonoBehaviour
{
    /// <summary>
    /// Slot that the next calculateLOS call updates; it wraps to 0 after the last slot. Because
    /// sortPaths reorders the array after every update, this counts slots, not particular path
    /// points.
    /// </summary>
    private int m_nextPathCheck;
    /// <summary>
    /// Players are gathered only once, in Start, so players that appear later are never considered.
    /// </summary>
    private GameObject[] m_playerTargets;
    private pathType[] m_paths;

    public virtual void Start()
    {
        m_playerTargets = GameObject.FindGameObjectsWithTag("player");
        RefreshPaths();
    }

    public virtual void RefreshPaths()
    {
        GameObject[] pathObjects =
            GameObject.FindGameObjectsWithTag("path");
        // Every new entry starts at level 10, the unranked value set by the pathType constructor.
        m_paths = new pathType[pathObjects.Length];
        for (int i = 0; i < pathObjects.Length; i++)
        {
            m_paths[i] = new pathType();
        }
        for (int j = 0; j < pathObjects.Length; j++)
        {
            m_paths[j].position = pathObjects[j].transform.position;
        }
        m_nextPathCheck = 0;
        // Runs one update per entry to give the levels a first pass before physics steps begin.
        // With no path objects, the loop body never runs, so calculateLOS is not reached with an
        // empty array.
        for (int k = 0; k < m_paths.Length; k++)
        {
            calculateLOS();
        }
    }

    public virtual void FixedUpdate()
    {
        // Guards the empty case, because calculateLOS indexes m_paths without checking its length.
        if (m_paths.Length != 0)
        {
            calculateLOS();
        }
    }

    public virtual void calculateLOS()
    {
        // Starts at infinity so that the first visible player or neighbour always replaces it; an
        // entry that sees nothing keeps infinity as its distance.
        float closestSqrDistance = float.PositiveInfinity;
        float sqrDistance = default(float);
        int layerMask = 3584;
        RaycastHit hit = new RaycastHit();
        // Reset before testing, so an entry that lost sight this step falls back to level 10
        // instead of keeping a stale level.
        m_paths[m_nextPathCheck].los = false;
        m_paths[m_nextPathCheck].losLevel = 10;
        for (int i = 0; i < m_playerTargets.Length; i++)
        {
            // Linecast returns true when a collider on the mask blocks the segment, so the
            // negation means a clear view. Both ends are raised 0.25 units. Only players whose
            // cactus_behaviour reports them as targetable count.
            if (((cactus_behaviour)m_playerTargets[i].GetComponent(typeof(cactus_behaviour))).getCharacterTargetable() &&
                !Physics.Linecast(
                     m_paths[m_nextPathCheck].position + new Vector3(0f, 0.25f, 0f),
                     m_playerTargets[i].transform.position + new Vector3(0f, 0.25f, 0f),
                     out hit,
                     layerMask))
            {
                m_paths[m_nextPathCheck].los = true;
                m_paths[m_nextPathCheck].losLevel = 0;
                sqrDistance = (m_playerTargets[i].transform.position - 
                         m_paths[m_nextPathCheck].position).sqrMagnitude;
                // With several visible players, the nearest one's squared distance is kept; for
                // example, players 3 and 4 units away leave 9.
                if (sqrDistance < closestSqrDistance)
                {
                    closestSqrDistance = sqrDistance;
                }
            }
        }
        // Only entries that see no player look for a neighbouring path that leads toward one.
        if (m_paths[m_nextPathCheck].losLevel == 10)
        {
            for (int j = 0; j < m_paths.Length; j++)
            {
                // A neighbour counts only if it is a different entry (compared through the runtime
                // equality helper), is ranked below this entry's current level, and is in clear
                // view.
                if (!RuntimeServices.EqualityOperator(
                        m_paths[j],
                        m_paths[m_nextPathCheck]) && m_paths[j].losLevel < 
                    m_paths[m_nextPathCheck].losLevel &&
                    !Physics.Linecast(
                        m_paths[m_nextPathCheck].position + new Vector3(0f, 0.25f, 0f),
                        m_paths[j].position + new Vector3(0f, 0.25f, 0f),
                        out hit,
                        layerMask))
                {
                    sqrDistance = (m_paths[j].position - 
                            m_paths[m_nextPathCheck].position).sqrMagnitude;
                    // A neighbour exactly one level below the current level only competes on
                    // distance. A lower neighbour lifts this entry to that neighbour's level plus
                    // one and resets the distance. For example, at level 10, meeting a level-2
                    // neighbour gives level 3; a later level-2 neighbour then competes by
                    // distance, and a level-0 neighbour would give level 1.
                    if (m_paths[j].losLevel == m_paths[m_nextPathCheck].losLevel - 1)
                    {
                        if (sqrDistance < closestSqrDistance)
                        {
                            closestSqrDistance = sqrDistance;
                        }
                    }
                    else
                    {
                        m_paths[m_nextPathCheck].losLevel = m_paths[j].losLevel + 1;
                        closestSqrDistance = sqrDistance;
                    }
                }
            }
        }
        // The stored value is the squared distance to the nearest player when one is visible,
        // otherwise to the chosen neighbour path; it is not a full route length.
        m_paths[m_nextPathCheck].sqrDistance = closestSqrDistance;
        // Sorting after every single update keeps the array ordered, but the entry just updated
        // may move away from m_nextPathCheck.
        sortPaths();
        m_nextPathCheck++;
        if (m_nextPathCheck >= 
            m_paths.Length)
        {
            m_nextPathCheck = 0;
        }
    }

    /// <summary>
    /// Insertion sort, ascending by losLevel, with ties broken by the smaller sqrDistance. Elements
    /// shift only when strictly greater, so equal keys keep their order. After a single-entry
    /// change the input is nearly sorted, and the sort runs close to linear.
    /// </summary>
    public virtual void sortPaths()
    {
        pathType insertPath = null;
        int insertIndex = default(int);
        int j = default(int);
        bool placed = default(bool);
        insertIndex = 1;
        while (insertIndex < m_paths.Length)
        {
            insertPath = m_paths[insertIndex];
            j = insertIndex - 1;
            placed = false;
            while (!placed)
            {
                if (m_paths[j].losLevel > insertPath.losLevel ||
                    (m_paths[j].losLevel == insertPath.losLevel && 
                    m_paths[j].sqrDistance > insertPath.sqrDistance))
                {
                    m_paths[j + 1] = m_paths[j];
                    j--;
                    // When the element at index 0 was shifted, j becomes -1 and the held entry is
                    // written to slot 0.
                    if (j < 0)
                    {
                        placed = true;
                    }
                }
                else
                {
                    placed = true;
                }
            }
            m_paths[j + 1] = insertPath;
            insertIndex++;
        }
    }

    /// <summary>
    /// Scans in rank order and returns the first path point with a clear line to currentPosition.
    /// It stops at the first level-10 entry, because the ascending sort puts all remaining entries
    /// at level 10 too.
    /// </summary>
    public virtual Vector3 GetGoal(Vector3 currentPosition)
    {
        int i = 0;
        int layerMask = 3584;
        RaycastHit hit = new RaycastHit();
        while (i < m_paths.Length && 
            m_paths[i].losLevel < 10)
        {
            if (!Physics.Linecast(
                m_paths[i].position + new Vector3(0f, 0.25f, 0f),
                currentPosition + new Vector3(0f, 0.25f, 0f),
                out hit,
                layerMask))
            {
                return m_paths[i].position;
            }
            i++;
        }
        // (0, -1, 0) is the not-found result, so callers must compare against this value.
        return new Vector3(0f, -1f, 0f);
    }

    public virtual Vector3 GetGoalVision(Vector3 currentPosition)
    {
        int i = 0;
        // Same search as GetGoal, but with a different layer mask, so a different set of colliders
        // blocks the line.
        int layerMask = 2560;
        RaycastHit hit = new RaycastHit();
        while (i < m_paths.Length && 
            m_paths[i].losLevel < 10)
        {
            if (!Physics.Linecast(
                m_paths[i].position + new Vector3(0f, 0.25f, 0f),
                currentPosition + new Vector3(0f, 0.25f, 0f),
                out hit,
                layerMask))
            {
                return m_paths[i].position;
            }
            i++;
        }
        return new Vector3(0f, -1f, 0f);
    }
}
