// Stand-in for Unity 4's UnityEngine.Transform (engine not available here): parent/child hierarchy with local and world position, rotation and scale.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        // ---- local
        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = Norm(value); } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        // ---- world
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = Norm(m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value); }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? m : m_Parent.localToWorldMatrix * m;
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 q = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? q : m_Parent.TransformPoint(q);
        }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return Div(Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition), m_LocalScale);
        }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 TransformDirection(float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        static Vector3 Div(Vector3 a, Vector3 s)
        {
            return new Vector3(s.x == 0f ? 0f : a.x / s.x, s.y == 0f ? 0f : a.y / s.y, s.z == 0f ? 0f : a.z / s.z);
        }
        static Quaternion Norm(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-12f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        // ---- moving
        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation; else position += TransformDirection(translation);
        }

        public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
        public void Rotate(Vector3 eulerAngles, Space relativeTo)
        {
            Quaternion e = Quaternion.Euler(eulerAngles);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * e;
            else rotation = e * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
        public void LookAt(Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
        }

        // ---- hierarchy
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == this || (p != null && p.IsChildOf(this)) || (object)p == m_Parent) return;
            Vector3 pos = position, scale = lossyScale; Quaternion rot = rotation;
            bool wasActive = m_GameObject.activeInHierarchy;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                m_LocalScale = p == null ? scale : Div(scale, p.lossyScale);
            }
            if (wasActive != m_GameObject.activeInHierarchy) Host.RefreshTree(m_GameObject);
        }
        public int childCount { get { return m_Children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException in this stub,
        /// whereas Unity throws its own exception for a child index out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return m_Children[index]; }
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == p) return true; return false; }

        // A direct child by name, or a path of names "a/b/c".
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children) if (!c.m_Destroyed && c.m_GameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        // This transform and all below it, depth first (parents before children).
        internal List<Transform> Subtree()
        {
            List<Transform> r = new List<Transform>();
            Stack<Transform> s = new Stack<Transform>();
            s.Push(this);
            while (s.Count > 0)
            {
                Transform t = s.Pop();
                r.Add(t);
                for (int i = t.m_Children.Count - 1; i >= 0; i--) s.Push(t.m_Children[i]);
            }
            return r;
        }
    }
}
