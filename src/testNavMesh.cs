/*
 * Each frame sends this object's NavMeshAgent toward the first object tagged "player".
 */
using UnityEngine;
public class testNavMesh : MonoBehaviour
{
    public void Update () => ((NavMeshAgent) this.GetComponent(typeof(NavMeshAgent))).destination = GameObject.FindWithTag("player").transform.position;
    public void Main () {}
}
