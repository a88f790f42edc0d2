// Stand-in for Unity 4's UnityEngine.Physics/RaycastHit (engine not available here): real ray, line, sphere-cast and overlap queries against the scene's colliders, the physics step (rigidbodies, OnTrigger*) and OnMouse* dispatch.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        internal Collider m_Collider;

        public Vector3 point { get => m_Point; set => m_Point = value; }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Collider collider => m_Collider;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        // ---- queries (Unity 4: raycasts hit triggers; a ray that starts inside a collider does not report it) ----

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, distance, 0f, layerMask, out _, null);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, distance, 0f, layerMask, out hitInfo, null);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray.origin, ray.direction, distance, 0f, layerMask, out hitInfo, null);

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
            => Cast(start, end - start, (end - start).magnitude, 0f, layerMask, out _, null);

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
            => Cast(start, end - start, (end - start).magnitude, 0f, layerMask, out hitInfo, null);

        public static bool SphereCast(Ray ray, float radius, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(ray.origin, ray.direction, distance, radius, layerMask, out _, null);

        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
        {
            Shape ball = new Shape { kind = 0, a = position, r = radius };
            foreach (Collider c in Active(layerMask))
                if (c.GetShape(out Shape s) && ball.AabbOverlap(s) && Shape.Overlap(ball, s)) return true;
            return false;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            Shape ball = new Shape { kind = 0, a = position, r = radius };
            var found = new List<Collider>();
            foreach (Collider c in Active(layerMask))
                if (c.GetShape(out Shape s) && ball.AabbOverlap(s) && Shape.Overlap(ball, s)) found.Add(c);
            return found.ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            // Unlike Unity, where the ignore setting is lost once either collider is deactivated,
            // a pair stays ignored here until it is turned off again or ResetState runs; the key
            // comes from both instance IDs in either order.
            long key = Key(collider1, collider2);
            if (ignore) s_Ignored.Add(key); else s_Ignored.Remove(key);
        }

        // ---- internals ----

        static readonly HashSet<long> s_Ignored = new HashSet<long>();
        static Dictionary<long, (Collider a, Collider b)> s_Touching = new Dictionary<long, (Collider, Collider)>();
        static GameObject s_LastHover, s_MouseDownOn;

        internal static void ResetState()
        {
            s_Ignored.Clear();
            s_Touching = new Dictionary<long, (Collider, Collider)>();
            s_LastHover = s_MouseDownOn = null;
            gravity = new Vector3(0f, -9.81f, 0f);
        }

        static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y) (x, y) = (y, x);
            return ((long)x << 32) | (uint)y;
        }

        internal static bool Ignored(Collider a, Collider b) => s_Ignored.Count > 0 && s_Ignored.Contains(Key(a, b));

        static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        // Enabled colliders on active scene objects whose layer is in the mask.
        internal static List<Collider> Active(int layerMask)
        {
            var list = new List<Collider>();
            foreach (Collider c in Host.SceneComponents<Collider>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) list.Add(c);
            return list;
        }

        // Nearest hit of a ray (or a sphere of `radius` swept along it) within `distance`.
        internal static bool Cast(Vector3 origin, Vector3 direction, float distance, float radius, int layerMask,
                                  out RaycastHit hit, Func<Collider, bool> skip)
        {
            hit = default(RaycastHit);
            float len = direction.magnitude;
            if (len < 1e-9f || distance < 0f) return false;
            Vector3 d = direction / len;
            float best = float.PositiveInfinity;
            foreach (Collider c in Active(layerMask))
            {
                if (skip != null && skip(c)) continue;
                if (!c.GetShape(out Shape s)) continue;
                if (Shape.RayShape(s, origin, d, Math.Min(distance, best), radius, out float t, out Vector3 n) && t < best)
                {
                    best = t;
                    hit = new RaycastHit { m_Point = origin + d * t - n * radius, m_Normal = n, m_Distance = t, m_Collider = c };
                }
            }
            return best < float.PositiveInfinity;
        }

        // Called by the frame loop after each FixedUpdate step: moves rigidbodies, then sends OnTriggerEnter/Stay/Exit.
        internal static void Step(float dt)
        {
            List<Collider> all = Active(AllLayers);
            foreach (Rigidbody body in Host.SceneComponents<Rigidbody>().ToArray())
                if (body != null) body.Integrate(dt, all);

            int n = all.Count;
            var shapes = new Shape[n];
            var has = new bool[n];
            var bodies = new Rigidbody[n];
            for (int i = 0; i < n; i++) { has[i] = all[i].GetShape(out shapes[i]); bodies[i] = all[i].attachedRigidbody; }

            var now = new Dictionary<long, (Collider a, Collider b)>();
            for (int i = 0; i < n; i++)
            {
                if (!all[i].isTrigger || !has[i]) continue;
                for (int j = 0; j < n; j++)
                {
                    if (j == i || !has[j] || (all[j].isTrigger && j < i)) continue;
                    if (bodies[i] == null && bodies[j] == null) continue;
                    if (bodies[i] != null && (object)bodies[i] == bodies[j]) continue;
                    if (!shapes[i].AabbOverlap(shapes[j]) || !Shape.Overlap(shapes[i], shapes[j])) continue;
                    if (Ignored(all[i], all[j])) continue;
                    now[Key(all[i], all[j])] = (all[i], all[j]);
                }
            }

            var events = new List<(string msg, Collider a, Collider b)>();
            foreach (var kv in now)
                events.Add((s_Touching.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter", kv.Value.a, kv.Value.b));
            foreach (var kv in s_Touching)
                // As in Unity, a pair that ends because a collider was disabled, deactivated or destroyed sends no Exit.
                if (!now.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b))
                    events.Add(("OnTriggerExit", kv.Value.a, kv.Value.b));
            s_Touching = now;

            foreach (var e in events)
            {
                SendTrigger(e.msg, e.a, e.b);
                SendTrigger(e.msg, e.b, e.a);
            }
        }

        // The collider's object gets the message, and the object of its rigidbody when that is another one.
        static void SendTrigger(string msg, Collider to, Collider other)
        {
            if (to == null || other == null) return;
            GameObject go = to.gameObject;
            Host.Send(go, msg, other);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != go && to != null && other != null) Host.Send(rb.gameObject, msg, other);
        }

        // Called by the frame loop each frame before Update: OnMouse* from Input.mousePosition through Camera.main, mouse button 0.
        internal static void MouseStep()
        {
            GameObject over = null;
            Camera cam = Camera.main;
            if (cam != null)
            {
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                if (Cast(ray.origin, ray.direction, float.PositiveInfinity, 0f, DefaultRaycastLayers, out RaycastHit hit, null))
                    over = hit.collider.gameObject;
            }
            bool pressed = Input.GetMouseButton(0), down = Input.GetMouseButtonDown(0);

            if (down)
            {
                if (over != null) { s_MouseDownOn = over; Host.Send(over, "OnMouseDown", null); }
            }
            else if (!pressed)
            {
                // Only OnMouseUp goes out on release, whereas Unity also sends OnMouseUpAsButton
                // when the button comes up over the object it went down on, which this stub never
                // sends.
                if (s_MouseDownOn != null) Host.Send(s_MouseDownOn, "OnMouseUp", null);
                s_MouseDownOn = null;
            }
            else if (s_MouseDownOn != null) Host.Send(s_MouseDownOn, "OnMouseDrag", null);

            if (over != null && (object)over == s_LastHover) Host.Send(over, "OnMouseOver", null);
            else if ((object)over != s_LastHover)
            {
                if (s_LastHover != null) Host.Send(s_LastHover, "OnMouseExit", null);
                if (over != null) { Host.Send(over, "OnMouseEnter", null); Host.Send(over, "OnMouseOver", null); }
            }
            s_LastHover = over;
        }
    }
}
