// Stand-in for Unity 4's UnityEngine.Camera (engine not available here): a real perspective/orthographic projection from the camera's transform (position and rotation); nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TransparencySortMode { Default = 0, Perspective = 1, Orthographic = 2 }

    public class Camera : Behaviour
    {
        float m_Aspect = -1f;   // < 0: from the pixel rect
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public TransparencySortMode transparencySortMode;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object of the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in Host.SceneComponents<Camera>())
                    if (c && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }

        public float aspect
        {
            get { if (m_Aspect > 0f) return m_Aspect; Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
            set { m_Aspect = value; }
        }

        // ---- projection (camera space: x right, y up, z forward = distance in front of the camera) ----
        Vector3 ToCamera(Vector3 world)
        {
            Transform t = transform;
            return Quaternion.Inverse(t.rotation) * (world - t.position);
        }
        Vector3 FromCamera(Vector3 local)
        {
            Transform t = transform;
            return t.position + t.rotation * local;
        }
        // half-extents of the view at camera-space depth z
        void HalfSize(float z, out float hw, out float hh)
        {
            hh = orthographic ? orthographicSize : z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            hw = hh * aspect;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = ToCamera(position);
            float hw, hh;
            HalfSize(1f, out hw, out hh);
            if (orthographic) return new Vector3(0.5f + 0.5f * c.x / hw, 0.5f + 0.5f * c.y / hh, c.z);
            if (c.z == 0f) return new Vector3(0.5f, 0.5f, 0f);
            return new Vector3(0.5f + 0.5f * c.x / (hw * c.z), 0.5f + 0.5f * c.y / (hh * c.z), c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hw, hh;
            HalfSize(position.z, out hw, out hh);
            return FromCamera(new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            Vector3 dir = orthographic ? transform.rotation * Vector3.forward : (origin - transform.position).normalized;
            return new Ray(origin, dir);
        }

        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        /// <summary>Called by the frame loop before OnGUI: OnPreRender to the enabled scripts on each enabled camera's object, in scene order.</summary>
        internal static void PreRenderAll()
        {
            foreach (Camera cam in Host.SceneComponents<Camera>().FindAll(c => c.enabled))
                foreach (Component c in cam.gameObject.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Started && mb.m_EnableSent) Host.CallMessage(mb, "OnPreRender", Host.NoArg);
        }

        /// <summary>
        /// Host helper, not Unity API: true when the point is in front of the camera and within the
        /// 0..1 viewport on both axes.
        /// </summary>
        internal bool InView(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return v.z > 0f && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f;
        }
    }
}
