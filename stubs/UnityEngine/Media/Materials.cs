// Stand-in for Unity 4's Material, Shader, Texture, Texture2D, Mesh, MeshFilter and CombineInstance (engine not available here): plain values the scripts set and read back; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
    }

    public class Material : Object
    {
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        [NonSerialized] internal Renderer owner;   // the renderer whose own instance this is (Renderer.material)
        public Shader shader;
        /// <summary>
        /// Starts at 2000 whatever the shader. In Unity the default queue comes from the shader,
        /// for example 3000 for transparent shaders.
        /// </summary>
        public int renderQueue = 2000;

        public Material() { }
        public Material(Material source)
        {
            name = source.name; shader = source.shader; renderQueue = source.renderQueue;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            m_Textures = new Dictionary<string, Texture>(source.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(source.m_Scales);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        // Unset colours read as the usual shader defaults: grey half-alpha for particle tints, white otherwise.
        public Color GetColor(string propertyName)
        {
            Color c;
            if (m_Colors.TryGetValue(propertyName, out c)) return c;
            return propertyName == "_TintColor" ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color.white;
        }
        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_Offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f); }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_Scales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f); }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Colors = new Dictionary<string, Color>(mat.m_Colors); m_Floats = new Dictionary<string, float>(mat.m_Floats);
            m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(mat.m_Offsets); m_Scales = new Dictionary<string, Vector2>(mat.m_Scales);
        }
    }

    public class Texture : Object
    {
        protected int m_Width, m_Height;
        public float mipMapBias;
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        public Texture2D(int width, int height) { m_Width = Math.Max(0, width); m_Height = Math.Max(0, height); m_Pixels = new Color32[m_Width * m_Height]; }
        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
    }

    /// <summary>Only bounds are kept (no vertices): enough for Renderer.bounds and CombineMeshes.</summary>
    public class Mesh : Object
    {
        /// <summary>Local bounds; settable (as in Unity) so a scene can give a mesh its size.</summary>
        public Bounds bounds;
        /// <summary>
        /// Does nothing here. Unity reorders the mesh's vertices and triangles for rendering, and
        /// this mesh keeps only bounds.
        /// </summary>
        public void Optimize() { }
        public void Clear() { bounds = new Bounds(Vector3.zero, Vector3.zero); }

        /// <summary>
        /// Unity merges the vertices and takes the bounds from them. Here the result is only the
        /// box around each mesh's eight transformed bounds corners, which can be larger for rotated
        /// meshes.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            bool any = false;
            Bounds b = new Bounds(Vector3.zero, Vector3.zero);
            foreach (var ci in combine)
            {
                if (ci.mesh == null) continue;
                Vector3 c = ci.mesh.bounds.center, e = ci.mesh.bounds.extents;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 p = ci.transform.MultiplyPoint3x4(new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z)));
                    if (!any) { b = new Bounds(p, Vector3.zero); any = true; } else b.Encapsulate(p);
                }
            }
            bounds = b;
        }

        internal Mesh Copy() { var m = new Mesh(); m.name = name + " Instance"; m.bounds = bounds; return m; }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        Mesh m_Shared, m_Owned;
        public Mesh sharedMesh { get { return m_Shared; } set { m_Shared = value; m_Owned = null; } }
        /// <summary>This filter's own copy of its mesh, made on first access (a new empty mesh when it has none).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Owned != null && m_Owned == m_Shared) return m_Owned;
                m_Owned = m_Shared != null ? m_Shared.Copy() : new Mesh();
                m_Shared = m_Owned;
                return m_Owned;
            }
            set { m_Shared = value; m_Owned = value; }
        }
        internal override void OnCloned(Component source) { m_Owned = null; }
    }
}
