/*
 * An escalator tile has two states, 0 low with hole collider and spawners and 1 high with pillar
 * collider and spawners, and can keep toggling on a timer. changeState waits out any transition
 * flagged by m_changing, applies the requested state if it differs, then, when _switching is set,
 * loops: wait, flip, and refresh the spawn manager's emitter list. Each call takes a number in
 * m_changeCall, so a newer call ends an older call's loop. Before rising, the tile waits until no
 * enemy stands within 0.5 units of its centre on x and z.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class blockScriptEscalator : MonoBehaviour
{
    public Animation m_anim;
    public Transform m_holeCollision;
    public Transform m_pillarCollision;
    public Transform m_holeSpawners;
    public Transform m_pillarSpawners;

    /// <summary>
    /// Starts at -1 so the first changeState always applies its state.
    /// </summary>
    int m_state = -1;
    bool m_switching;
    bool m_changing;
    bool m_enemyAbove = true;
    int m_changeCall; // the latest changeState call: an older call's switching loop stops

    float m_switchOffset;

    public void Start()
    {
        float randAngle = Random.Range(0, 4) * 90f;
        Vector3 angle = transform.localEulerAngles;
        angle.y = randAngle;
        transform.localEulerAngles = angle; 
    }

    public IEnumerator changeState(object _initDelay, float _switchDelay, float _state, bool _switching)
    {
        // Taking a new number and clearing m_switching first stops any older loop at its next
        // check.
        int call = ++m_changeCall;
        m_switching = false;
        while (m_changing)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // _state is a float; any value other than 1 selects the low state.
        if (m_state != _state)
        {
            if (_state == 1)
            { 
                m_holeCollision.gameObject.SetActive(false);
                m_holeSpawners.gameObject.SetActive(false);
                m_pillarCollision.gameObject.SetActive(true);
                m_pillarSpawners.gameObject.SetActive(true);
                (GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager)) as EnemySpawnManager).refreshSpawnEmitterList();
                m_anim.Play("LowToHigh");
                m_state = 1;
                m_changing = true;
                yield return new WaitForSeconds(0.25f);
                m_changing = false;
            }
            else
            {
                m_holeCollision.gameObject.SetActive(true);
                m_holeSpawners.gameObject.SetActive(true);
                m_pillarCollision.gameObject.SetActive(false);
                m_pillarSpawners.gameObject.SetActive(false);
                m_anim.Play("HighToLow");
                m_state = 0;
                m_changing = true;
                (GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager)) as EnemySpawnManager).refreshSpawnEmitterList();
                yield return new WaitForSeconds(0.25f);
                m_changing = false;
            }
        }
        m_switching = _switching;
        // _initDelay is converted with Convert.ToSingle, so a boxed int or float both work.
        yield return new WaitForSeconds(System.Convert.ToSingle(_initDelay));

        while (m_switching && call == m_changeCall)
        {
            m_enemyAbove = true;
            if (m_state == 0)
                yield return new WaitForSeconds(_switchDelay - 1);
            else
                yield return new WaitForSeconds(_switchDelay);
            if (m_switching && call == m_changeCall)
            {
                if (m_state == 0)
                {
                    m_changing = true;
                    m_holeSpawners.gameObject.SetActive(false);
                    m_pillarSpawners.gameObject.SetActive(true);
                    (GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager)) as EnemySpawnManager).refreshSpawnEmitterList();
                    yield return new WaitForSeconds(1);
                    // Rescans every 0.1 s while any enemy is inside the 1 by 1 square around the
                    // tile; the flag is cleared each pass, and the break ends a scan at the first
                    // hit.
                    while (m_enemyAbove)
                    {
                        m_enemyAbove = false;
                        GameObject[] enemies = GameObject.FindGameObjectsWithTag("enemy");
                        foreach (GameObject enemy in enemies)
                        {
                            if (enemy.transform.position.x > transform.position.x - 0.5f)
                            {
                                if (enemy.transform.position.x < transform.position.x + 0.5f)
                                {
                                    if (enemy.transform.position.z > transform.position.z - 0.5f)
                                    {
                                        if (enemy.transform.position.z < transform.position.z + 0.5f)
                                        {
                                            m_enemyAbove = true;
                                            yield return new WaitForSeconds(0.1f);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Colliders and clip change only once the square is clear.
                    m_holeCollision.gameObject.SetActive(false);
                    m_pillarCollision.gameObject.SetActive(true);
                    m_anim.Play("LowToHigh");
                    m_state = 1;
                    yield return new WaitForSeconds(0.25f);
                    m_changing = false;
                }
                else
                {
                    // Lowering does not check for enemies, and m_state becomes 0 only after the
                    // 0.25 s wait and the emitter refresh.
                    m_changing = true;
                    m_holeCollision.gameObject.SetActive(true);
                    m_holeSpawners.gameObject.SetActive(true);
                    m_pillarCollision.gameObject.SetActive(false);
                    m_pillarSpawners.gameObject.SetActive(false);
                    m_anim.Play("HighToLow");
                    yield return new WaitForSeconds(0.25f);
                    m_changing = false;
                    (GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager)) as EnemySpawnManager).refreshSpawnEmitterList();
                    m_state = 0;
                }
            }
        }
    }
}
