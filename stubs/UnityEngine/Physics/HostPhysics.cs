// Stand-in for Unity 4's physics world state (engine not available here): Host.Reset's hook that clears what Physics remembers.
namespace UnityEngine
{
    public static partial class Host
    {
        static partial void ResetPhysics() { Physics.ResetState(); }
    }
}
