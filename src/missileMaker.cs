/*
 * Every spawnTime seconds (default 1), spawns a copy of prefab at this object's position, pointed
 * roughly upward.
 */
using System;
using UnityEngine;
public class missileMaker : MonoBehaviour
{
    public Transform prefab;
    public float spawnTime;
    private float spawnTimeCounter;
    public missileMaker ()
    {
        this.spawnTime = 1f;
    }

    public void Update ()
    {
        this.spawnTimeCounter = this.spawnTimeCounter + Time.deltaTime;
        if(this.spawnTimeCounter > this.spawnTime)
        {
        this.spawnTimeCounter = this.spawnTimeCounter - this.spawnTime;
        // Forward is a random unit-ball offset plus 3.5 up, so it tilts at most about 17 degrees
        // from vertical.
        Instantiate(this.prefab, this.transform.position, Quaternion.LookRotation(UnityEngine.Random.insideUnitSphere + (Vector3.up * 3.5f)));
        }
    }

    public void Main () {}
}
