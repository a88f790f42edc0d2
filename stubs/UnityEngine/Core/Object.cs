// Stand-in for Unity 4's UnityEngine.Object (engine not available here): base of engine objects; destroyed objects equal null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool m_Destroyed;
        string m_Name = "";
        int m_Id = ++Host.s_NextId;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public int GetInstanceID() { return m_Id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        // Same object, or null for a destroyed one (reference-based otherwise, so engine lists stay exact).
        public override bool Equals(object o) { return o == null ? m_Destroyed : ReferenceEquals(this, o); }
        public override int GetHashCode() { return m_Id; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = (object)a == null || a.m_Destroyed, bn = (object)b == null || b.m_Destroyed;
            if (an || bn) return an && bn;
            return (object)a == (object)b;
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !((object)o == null || o.m_Destroyed); }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Host.s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, (float)Time.s_Time + t)); }
        public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj, true); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component c ? c.gameObject : null);
            if (go) go.m_DontDestroy = true;   // only root objects are kept, as in Unity 4
        }

        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

        // Components (or GameObjects) of that type on active scene objects (not prefabs, not destroyed). As in Unity,
        // the array is made of the type asked for, so `FindObjectsOfType(typeof(Light)) as Light[]` works.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> r = new List<Object>();
            foreach (GameObject go in Host.s_Objects.ToArray())
            {
                if (!go.InScene || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) r.Add(go);
                foreach (Component c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
            }
            if (!typeof(Object).IsAssignableFrom(type)) return r.ToArray();
            Object[] typed = (Object[])Array.CreateInstance(type, r.Count);
            r.CopyTo(typed);
            return typed;
        }

        internal Object ShallowCopy() { Object o = (Object)MemberwiseClone(); o.m_Id = ++Host.s_NextId; return o; }
    }
}
