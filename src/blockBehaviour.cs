/*
 * A single floor block counts trigger entries and, when asked, drops or rises. It moves only if at
 * least three of its four diagonal neighbours are found on layer 11 and nothing on layers 16 or 18
 * is near its top. Start hides the invisible collider and links the block to any object tagged
 * "spawnemitter" within 0.5 units. A successful dropBlock swaps colliders, disables that emitter,
 * asks the spawn manager to refresh, and starts animationDelay, which removes powerups standing on
 * the block and plays the fall or rise clip.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class blockBehaviour : MonoBehaviour
{
    public Transform visualMesh;
    public Transform groundCollision;
    public Transform invisCollision;
    /// <summary>
    /// Set in Start to an emitter within 0.5 units of the block; if several qualify, the last one
    /// found wins.
    /// </summary>
    private Transform spawnEmitter;

    private bool dropped;
    /// <summary>
    /// Number of OnTriggerEnter calls so far; it is never reset.
    /// </summary>
    int enterCount;

    public void Start()
    {
        invisCollision.gameObject.SetActive(false);

        GameObject[] emitters = GameObject.FindGameObjectsWithTag("spawnemitter");

        foreach (GameObject emitter in emitters)
        {
            if (Vector3.Distance(emitter.transform.position, transform.position) < 0.5f)
            {
                spawnEmitter = emitter.transform;
            }
        }
    }

    public void OnTriggerEnter()
    {
        enterCount++;
    }

    /// <summary>
    /// Returns the entry count while the block is in place and -1 once dropBlock has succeeded, so
    /// blockManager's sort puts moved blocks last and its scan stops at them.
    /// </summary>
    public int checkBlock()
    {
        if (!dropped)
            return enterCount;
        else
            return -1;
    }

	public bool dropBlock(int value, float delay)
    {
        // Counts the diagonal cells one unit away in x and z that hold a layer 11 collider within
        // 0.5 units; three hits give weight 3 and pass, two hits leave the block where it is.
        int layerMask = 1 << 11;
        int weight = 0;
        if (Physics.CheckSphere(transform.position + new Vector3(1, 0, 1), 0.5f, layerMask))
            weight += 1;
        if (Physics.CheckSphere(transform.position + new Vector3(-1, 0, 1), 0.5f, layerMask))
            weight += 1;
        if (Physics.CheckSphere(transform.position + new Vector3(-1, 0, -1), 0.5f, layerMask))
            weight += 1;
        if (Physics.CheckSphere(transform.position + new Vector3(1, 0, -1), 0.5f, layerMask))
            weight += 1;

        if (weight < 3)
        {
            return false;
        }

        layerMask = (1 << 18) | (1 << 16);
        // A block moves only once, and only if no layer 16 or 18 collider lies within 1.5 units of
        // a point half a unit above its centre.
        if (!dropped && !Physics.CheckSphere(transform.position + new Vector3(0, 0.5f, 0), 1.5f, layerMask))
        {
            invisCollision.gameObject.SetActive(true);
            if (value == 1)
            {
                // For value 1 the invisible collider is untagged and moved to layer 9.
                invisCollision.gameObject.tag = "Untagged";
                invisCollision.gameObject.layer = 9;
            }
            groundCollision.gameObject.SetActive(false);
            StartCoroutine(animationDelay(value, delay));
            // Set before returning true so checkBlock reports -1 from now on.
            dropped = true;
            if (spawnEmitter != null)
            {
                spawnEmitter.gameObject.SetActive(false);
                (GameObject.FindWithTag("spawnmanager").GetComponent(typeof(EnemySpawnManager)) as EnemySpawnManager).refreshSpawnEmitterList();
            }
            return true;
        }

        return false;
    }

    public IEnumerator animationDelay (int value, float delay)
    {
        yield return new WaitForSeconds(delay);

        GameObject[] powerups = GameObject.FindGameObjectsWithTag("powerup");
        foreach (GameObject powerup in powerups)
        {
            // Any powerup within 0.5 units on both x and z is removed through its own Remove
            // coroutine.
            if (Mathf.Abs(transform.position.x - powerup.transform.position.x) < 0.5f)
                if (Mathf.Abs(transform.position.z - powerup.transform.position.z) < 0.5f)
                    StartCoroutine((powerup.GetComponent(typeof(powerupBehaviour)) as powerupBehaviour).Remove());
        }

        if (value == 0)
            animation.Play("whitebox_blocks_fall");
        else
        {
            // For a rise, a copy of the visual mesh is left at its current pose before the block
            // animation plays.
            Instantiate(visualMesh.gameObject, visualMesh.position, visualMesh.rotation);

            animation.Play("whitebox_blocks_rise");
        }
    }

    public void turnInvisible()
    {
        visualMesh.renderer.enabled = false;
    }
}
