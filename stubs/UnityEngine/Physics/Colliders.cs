// Stand-in for Unity 4's UnityEngine.Collider/SphereCollider/BoxCollider/CapsuleCollider (engine not available here): plain world-space shapes from the transform, with real raycast and overlap tests.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent(typeof(Rigidbody)) as Rigidbody;
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = default(RaycastHit);
            if (!GetShape(out Shape s)) return false;
            Vector3 d = ray.direction.normalized;
            if (!Shape.RayShape(s, ray.origin, d, distance, 0f, out float t, out Vector3 n)) return false;
            hitInfo = new RaycastHit { m_Point = ray.origin + d * t, m_Normal = n, m_Distance = t, m_Collider = this };
            return true;
        }

        // The collider's shape in world space; false when it has none.
        internal virtual bool GetShape(out Shape s) { s = default(Shape); return false; }

        internal static float MaxAbs(float a, float b) => Math.Max(Math.Abs(a), Math.Abs(b));
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public Vector3 center { get; set; } = Vector3.zero;

        internal override bool GetShape(out Shape s)
        {
            Vector3 sc = transform.lossyScale;
            s = new Shape { kind = 0, a = transform.TransformPoint(center), r = radius * MaxAbs(MaxAbs(sc.x, sc.y), sc.z) };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
        public Vector3 center { get; set; } = Vector3.zero;

        internal override bool GetShape(out Shape s)
        {
            Vector3 sc = transform.lossyScale;
            s = new Shape
            {
                kind = 2, a = transform.TransformPoint(center), rot = transform.rotation,
                half = new Vector3(Math.Abs(size.x * sc.x), Math.Abs(size.y * sc.y), Math.Abs(size.z * sc.z)) * 0.5f
            };
            return true;
        }
    }

    // A convex core (point, segment or oriented box) grown by a radius.
    internal struct Shape
    {
        internal int kind;           // 0 = sphere (point core a), 1 = capsule (segment a-b), 2 = box (centre a, rot, half)
        internal Vector3 a, b, half;
        internal Quaternion rot;
        internal float r;

        internal Vector3 Centre => kind == 1 ? (a + b) * 0.5f : a;

        internal Vector3 Axis(int i) => rot * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);

        internal static float Comp(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        // Bounding-sphere radius around Centre.
        internal float Reach => kind == 0 ? r : kind == 1 ? (b - a).magnitude * 0.5f + r : half.magnitude + r;

        // Half size of the world axis-aligned bounds.
        internal Vector3 Extents
        {
            get
            {
                if (kind == 0) return new Vector3(r, r, r);
                if (kind == 1) { Vector3 h = (b - a) * 0.5f; return new Vector3(Math.Abs(h.x) + r, Math.Abs(h.y) + r, Math.Abs(h.z) + r); }
                Vector3 e = new Vector3(r, r, r);
                for (int i = 0; i < 3; i++)
                {
                    Vector3 ax = Axis(i) * Comp(half, i);
                    e += new Vector3(Math.Abs(ax.x), Math.Abs(ax.y), Math.Abs(ax.z));
                }
                return e;
            }
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = Vector3.Dot(ab, ab);
            if (len2 < 1e-12f) return a;
            float t = Math.Clamp(Vector3.Dot(p - a, ab) / len2, 0f, 1f);
            return a + ab * t;
        }

        internal Vector3 CoreClosest(Vector3 p)
        {
            if (kind == 0) return a;
            if (kind == 1) return ClosestOnSegment(a, b, p);
            Vector3 l = Quaternion.Inverse(rot) * (p - a);
            l = new Vector3(Math.Clamp(l.x, -half.x, half.x), Math.Clamp(l.y, -half.y, half.y), Math.Clamp(l.z, -half.z, half.z));
            return a + rot * l;
        }

        // Signed-ish distance from p to the surface (<= 0 inside).
        internal float Distance(Vector3 p) => (p - CoreClosest(p)).magnitude - r;

        internal bool AabbOverlap(Shape o)
        {
            Vector3 d = Centre - o.Centre, e = Extents + o.Extents;
            return Math.Abs(d.x) <= e.x && Math.Abs(d.y) <= e.y && Math.Abs(d.z) <= e.z;
        }

        internal static bool Overlap(Shape s, Shape t)
        {
            if (s.kind == 2 && t.kind == 2) return BoxesOverlap(s, t);
            // Alternating projection between the two convex cores converges to their closest points.
            Vector3 q = t.CoreClosest(s.Centre), p = s.CoreClosest(q);
            for (int i = 0; i < 40; i++)
            {
                Vector3 q2 = t.CoreClosest(p), p2 = s.CoreClosest(q2);
                bool done = (p2 - p).sqrMagnitude < 1e-12f && (q2 - q).sqrMagnitude < 1e-12f;
                p = p2; q = q2;
                if (done) break;
            }
            return (p - q).magnitude <= s.r + t.r + 1e-4f;
        }

        // Separating-axis test for two oriented boxes (with their radii).
        static bool BoxesOverlap(Shape s, Shape t)
        {
            Vector3 d = t.a - s.a;
            Vector3[] axes = new Vector3[15];
            for (int i = 0; i < 3; i++) { axes[i] = s.Axis(i); axes[i + 3] = t.Axis(i); }
            for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) axes[6 + i * 3 + j] = Vector3.Cross(axes[i], axes[3 + j]);
            foreach (Vector3 raw in axes)
            {
                float m = raw.magnitude;
                if (m < 1e-6f) continue;
                Vector3 L = raw / m;
                float ps = s.r, pt = t.r;
                for (int i = 0; i < 3; i++)
                {
                    ps += Math.Abs(Vector3.Dot(s.Axis(i), L)) * Comp(s.half, i);
                    pt += Math.Abs(Vector3.Dot(t.Axis(i), L)) * Comp(t.half, i);
                }
                if (Math.Abs(Vector3.Dot(d, L)) > ps + pt) return false;
            }
            return true;
        }

        // Ray (unit direction d) against the shape grown by `inflate`; a ray starting inside reports nothing (as in Unity).
        internal static bool RayShape(Shape s, Vector3 o, Vector3 d, float max, float inflate, out float t, out Vector3 n)
        {
            t = 0f; n = Vector3.zero;
            s.r += inflate;
            Vector3 c = s.Centre;
            float reach = s.Reach, tc = Math.Clamp(Vector3.Dot(c - o, d), 0f, max);
            if ((o + d * tc - c).sqrMagnitude > reach * reach) return false;
            if (s.Distance(o) <= 0f) return false;
            float best = float.PositiveInfinity;
            bool flat = s.kind == 2 && s.r <= 0f;
            if (s.kind == 0) best = RaySphere(o, d, s.a, s.r);
            else if (s.kind == 1) best = RayCapsule(o, d, s.a, s.b, s.r);
            else if (flat) best = RayBox(o, d, s.a, s.rot, s.half, out n);
            else
            {
                // Rounded box = three slab boxes plus twelve edge capsules.
                for (int i = 0; i < 3; i++)
                {
                    Vector3 h = s.half + (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward) * s.r;
                    best = Math.Min(best, RayBox(o, d, s.a, s.rot, h, out _));
                    for (int k = 0; k < 4; k++)
                    {
                        float u = (k & 1) == 0 ? -1f : 1f, v = (k & 2) == 0 ? -1f : 1f;
                        Vector3 p0 = Local(i, -1f, u, v, s.half), p1 = Local(i, 1f, u, v, s.half);
                        best = Math.Min(best, RayCapsule(o, d, s.a + s.rot * p0, s.a + s.rot * p1, s.r));
                    }
                }
            }
            if (!(best >= 0f && best <= max)) return false;
            t = best;
            if (!flat) { Vector3 p = o + d * t; n = (p - s.CoreClosest(p)).normalized; }
            return true;
        }

        // Local corner-edge point: axis i gets sign si, the other two axes get u and v.
        static Vector3 Local(int i, float si, float u, float v, Vector3 h)
        {
            if (i == 0) return new Vector3(si * h.x, u * h.y, v * h.z);
            if (i == 1) return new Vector3(u * h.x, si * h.y, v * h.z);
            return new Vector3(u * h.x, v * h.y, si * h.z);
        }

        static float RaySphere(Vector3 o, Vector3 d, Vector3 c, float r)
        {
            Vector3 oc = o - c;
            float b = Vector3.Dot(oc, d), k = Vector3.Dot(oc, oc) - r * r, h = b * b - k;
            if (h < 0f) return float.PositiveInfinity;
            float t = -b - (float)Math.Sqrt(h);
            return t >= 0f ? t : float.PositiveInfinity;
        }

        static float RayCapsule(Vector3 o, Vector3 d, Vector3 pa, Vector3 pb, float r)
        {
            Vector3 ba = pb - pa, oa = o - pa;
            float baba = Vector3.Dot(ba, ba), bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa);
            float qa = baba - bard * bard;
            float best = Math.Min(RaySphere(o, d, pa, r), RaySphere(o, d, pb, r));
            if (baba < 1e-12f || qa < 1e-9f) return best;
            float qb = baba * Vector3.Dot(d, oa) - baoa * bard;
            float qc = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
            float h = qb * qb - qa * qc;
            if (h < 0f) return best;
            float t = (-qb - (float)Math.Sqrt(h)) / qa, y = baoa + t * bard;
            if (t >= 0f && y > 0f && y < baba) best = Math.Min(best, t);
            return best;
        }

        static float RayBox(Vector3 o, Vector3 d, Vector3 c, Quaternion rot, Vector3 half, out Vector3 n)
        {
            n = Vector3.zero;
            Quaternion inv = Quaternion.Inverse(rot);
            Vector3 lo = inv * (o - c), ld = inv * d;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0f;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                float p = Comp(lo, i), v = Comp(ld, i), h = Comp(half, i);
                if (Math.Abs(v) < 1e-12f) { if (Math.Abs(p) > h) return float.PositiveInfinity; continue; }
                float t1 = (-h - p) / v, t2 = (h - p) / v;
                float enter = Math.Min(t1, t2), exit = Math.Max(t1, t2);
                if (enter > tmin) { tmin = enter; axis = i; sign = v > 0f ? -1f : 1f; }
                tmax = Math.Min(tmax, exit);
            }
            if (axis < 0 || tmin > tmax || tmin < 0f) return float.PositiveInfinity;
            n = rot * (axis == 0 ? Vector3.right : axis == 1 ? Vector3.up : Vector3.forward) * sign;
            return tmin;
        }
    }
}
