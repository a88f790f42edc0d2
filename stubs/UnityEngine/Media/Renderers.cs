// Stand-in for Unity 4's Renderer, MeshRenderer, LineRenderer, TrailRenderer, TextMesh, Light, Projector and RenderSettings (engine not available here): plain values the scripts set; bounds and visibility from the transform and Camera.main.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        public bool enabled = true;

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        /// <summary>This renderer's own instance of its first material, made on first access (a blank material when it has none: missing art).</summary>
        public Material material
        {
            get { if (m_Materials.Length == 0) m_Materials = new Material[1]; return Instance(0); }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { var r = new Material[m_Materials.Length]; for (int i = 0; i < r.Length; i++) r[i] = Instance(i); return r; }
            set { sharedMaterials = value; }
        }

        Material Instance(int i)
        {
            Material m = m_Materials[i];
            if (m != null && m.owner == this) return m;
            Material inst = m != null ? new Material(m) : new Material();
            inst.name = (m != null ? m.name : "Default-Diffuse") + " (Instance)";
            inst.owner = this;
            m_Materials[i] = inst;
            return inst;
        }

        /// <summary>World-space box: the MeshFilter's mesh bounds (else a unit box) placed by the transform.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 c = Vector3.zero, e = new Vector3(0.5f, 0.5f, 0.5f);
                var mf = GetComponent(typeof(MeshFilter)) as MeshFilter;
                if (mf != null && mf.sharedMesh != null) { c = mf.sharedMesh.bounds.center; e = mf.sharedMesh.bounds.extents; }
                Vector3 s = t.lossyScale;
                Quaternion r = t.rotation;
                Vector3 ax = r * new Vector3(s.x * e.x, 0f, 0f), ay = r * new Vector3(0f, s.y * e.y, 0f), az = r * new Vector3(0f, 0f, s.z * e.z);
                Vector3 we = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(t.TransformPoint(c), we * 2f);
            }
        }

        /// <summary>True when enabled on an active object and the bounds' centre lies in Camera.main's viewport, in front of it.</summary>
        public bool isVisible
        {
            get
            {
                // Unity instead reports visible when any camera, the editor's scene view included,
                // may draw any part of the bounds, so an object can count as visible there yet be
                // false here.
                if (!enabled || !gameObject.activeInHierarchy) return false;
                Camera cam = Camera.main;
                return cam != null && cam.InView(bounds.center);
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3>();
        public Color startColor = Color.white, endColor = Color.white;
        public int positionCount { get { return m_Positions.Count; } }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }

        public void SetVertexCount(int count)
        {
            count = Math.Max(0, count);
            while (m_Positions.Count > count) m_Positions.RemoveAt(m_Positions.Count - 1);
            while (m_Positions.Count < count) m_Positions.Add(Vector3.zero);
        }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class TrailRenderer : Renderer
    {
        public float startWidth = 1f;
        public float endWidth = 1f;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
        public float range = 10f;
        public float spotAngle = 30f;
    }

    public class Projector : Behaviour
    {
        public Material material;
        public float orthographicSize = 2f;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogStartDistance = 0f;
        public static float fogEndDistance = 300f;
        public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);

        internal static void ResetStatics() { fog = false; fogStartDistance = 0f; fogEndDistance = 300f; ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f); }
    }
}
