// Stand-in for Unity 4's UnityEngine.LayerMask (engine not available here): 32-bit layer mask and the layer-name table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;

        // Layer names by index (Unity's builtin layers; the host or core may fill in the project's user layers 8..31).
        public static readonly string[] LayerNames = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? (LayerNames[layer] ?? "") : ""; }
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++) if (LayerNames[i] == layerName) return i;
            return -1;
        }

        public override string ToString() { return m_Mask.ToString(); }
    }
}
