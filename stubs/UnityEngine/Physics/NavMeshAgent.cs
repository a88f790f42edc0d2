// Stand-in for Unity 4's UnityEngine.NavMeshAgent (engine not available here): holds the destination the scripts set; no navigation mesh exists, so nothing moves.
namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        public Vector3 destination { get; set; }
    }
}
