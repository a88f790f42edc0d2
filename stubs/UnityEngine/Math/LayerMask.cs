// Stand-in for Unity 4's UnityEngine.LayerMask (engine not available here): 32-bit layer mask and the layer-name table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public override string ToString() { return m_Mask.ToString(); }
    }
}
