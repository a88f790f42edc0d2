/*
 * One level tile switches between the states High, Low, Ground and Island, plus the mesh variants
 * Simple and HighSimple, and each state has its own collider and spawner set. changeBlockState
 * switches the colliders and spawners at once. After the delay, it hides the current mesh, shows
 * mesh 0 while the from-to clip plays, and then shows the target mesh. m_fromState names the next
 * clip, and m_dynamic, cleared by getMesh and set by showMesh, decides whether the mesh reappears
 * after a clip. Register stores the owning blocksScript.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class blockScript : MonoBehaviour
{
    blocksScript m_blocksScript;

    /// <summary>
    /// meshIndex maps 1 High, 2 Ground or Island, 3 Low, 4 Simple, 5 HighSimple; 0 is the mesh
    /// shown during clips. The tile starts on 2, matching m_fromState "Ground".
    /// </summary>
    int m_meshIndex = 2;
    public Animation m_anim;
    public Renderer[] m_meshes;
    string m_fromState = "Ground";
    bool m_underPlayer;

    public Transform m_groundCollision;
    public Transform m_invisCollision;
    public Transform m_pillarCollision;
    public Transform m_islandCollision;

    public Transform m_groundSpawners;
    public Transform m_holeSpawners;
    public Transform m_islandSpawners;

    public Transform m_pathNode;

    bool m_dynamic = true;

    public void Start()
    {
        // Integer Random.Range excludes its upper bound, so the tile turns 0, 90, 180 or 270
        // degrees.
        float randAngle = Random.Range(0, 4) * 90f;
        Vector3 angle = transform.localEulerAngles;
        angle.y = randAngle;
        transform.localEulerAngles = angle;
        m_meshes[m_meshIndex].enabled = true;
        m_meshes[0].enabled = false;       
    }

    public void Register(blocksScript _script)
    {
        m_blocksScript = _script;
    }

    public void showMesh()
    {
        m_meshes[m_meshIndex].enabled = true;
        m_dynamic = true;
    }

    /// <summary>
    /// Only indexes 1/5 and 2/4 change: with an edge they become 1 or 2, without one 5 or 4; any
    /// other index, such as 3 for Low, is re-shown unchanged.
    /// </summary>
    public void evaluateEdge(bool _hasEdge)
    {
        m_meshes[m_meshIndex].enabled = false;
        switch (m_meshIndex)
        {
            case 1:
            case 5:
            {
                m_meshIndex = (!_hasEdge) ? 5 : 1;
                break;
            }
            case 2:
            case 4:
            {
                m_meshIndex = (!_hasEdge) ? 4 : 2;
                break;
            }
        }
        m_meshes[m_meshIndex].enabled = true;
    }

    /// <summary>
    /// Hides the current mesh and clears m_dynamic so a running changeBlockState will not show it
    /// again; showMesh undoes both.
    /// </summary>
    public Transform getMesh()
    {
        m_meshes[m_meshIndex].enabled = false;
        m_dynamic = false;
        return m_meshes[m_meshIndex].transform;
    }

    public IEnumerator changeBlockState(string _toState, float _delay)
    {
        string animName = null;
        var fromIndex = m_meshIndex;
        // The index changes before the delay, so evaluateEdge or getMesh called meanwhile act on
        // the target mesh while fromIndex is still on screen.
        m_meshIndex = meshIndex(_toState);
        switch (_toState)
        {
            case "High":
            case "HighSimple":
            {
                // The clip name joins the previous and target states, so Ground to High plays
                // "GroundToHigh"; m_fromState only ever holds High, Low or Ground, so HighSimple
                // and Simple record High and Ground.
                animName = m_fromState + "ToHigh";
                m_fromState = "High";
                m_groundCollision.gameObject.SetActive(false);
                m_invisCollision.gameObject.SetActive(false);
                m_islandCollision.gameObject.SetActive(false);
                m_pillarCollision.gameObject.SetActive(true);
                m_groundSpawners.gameObject.SetActive(false);
                m_holeSpawners.gameObject.SetActive(false);
                m_islandSpawners.gameObject.SetActive(false);
                break;
            }
            case "Low":
            {
                animName = m_fromState + "ToLow";
                m_fromState = "Low";
                m_groundCollision.gameObject.SetActive(false);
                m_pillarCollision.gameObject.SetActive(false);
                m_islandCollision.gameObject.SetActive(false);
                m_invisCollision.gameObject.SetActive(true);
                m_groundSpawners.gameObject.SetActive(false);
                m_holeSpawners.gameObject.SetActive(true);
                m_islandSpawners.gameObject.SetActive(false);
                break;
            }
            case "Ground":
            case "Simple":
            {
                animName = m_fromState + "ToGround";
                m_fromState = "Ground";
                m_pillarCollision.gameObject.SetActive(false);
                m_invisCollision.gameObject.SetActive(false);
                m_islandCollision.gameObject.SetActive(false);
                m_groundCollision.gameObject.SetActive(true);
                m_groundSpawners.gameObject.SetActive(true);
                m_holeSpawners.gameObject.SetActive(false);
                m_islandSpawners.gameObject.SetActive(false);
                break;
            }
            case "Island":
            {
                // Island reuses the Ground clip, mesh and recorded state; only the active collider
                // and spawner set differ.
                animName = m_fromState + "ToGround";
                m_fromState = "Ground";
                m_pillarCollision.gameObject.SetActive(false);
                m_invisCollision.gameObject.SetActive(false);
                m_groundCollision.gameObject.SetActive(false);
                m_islandCollision.gameObject.SetActive(true);
                m_groundSpawners.gameObject.SetActive(false);
                m_holeSpawners.gameObject.SetActive(false);
                m_islandSpawners.gameObject.SetActive(true);
                break;
            }
        }
        
        // Repeating Low skips the wait and clip entirely; any other repeat still waits and plays
        // its clip.
        if (animName != "LowToLow")
        {
            yield return new WaitForSeconds(_delay);
            m_meshes[fromIndex].enabled = false;
            m_meshes[0].enabled = true;
            m_anim.Play(animName); 
            // Waits the clip's own length, looked up by name in m_anim.
            yield return new WaitForSeconds(m_anim[animName].length);
            if (m_dynamic)
                m_meshes[m_meshIndex].enabled = true;
            m_meshes[0].enabled = false;    
        }
    }

    private int meshIndex(string _state)
    {
        // Unknown states fall through to 0, the clip mesh.
        int result = 0;
        switch (_state)
        {
            case "High":
            {
                result = 1;
                break;
            }
            case "Ground":
            case "Island":
            {
                result = 2;
                break;
            }
            case "Low":
            {
                result = 3;
                break;
            }
            case "Simple":
            {
                result = 4;
                break;
            }
            case "HighSimple":
            {
                result = 5;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the last recorded state: Ground, High or Low.
    /// </summary>
    public string getState()
    {
        return m_fromState;
    }

    public void disableSpawners()
    {
        m_groundSpawners.gameObject.SetActive(false);
        m_holeSpawners.gameObject.SetActive(false);
        m_islandSpawners.gameObject.SetActive(false);
    }

    public void changePathNode(bool _state)
    {
        m_pathNode.gameObject.SetActive(_state);
    }
}
