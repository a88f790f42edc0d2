// Stand-in for Unity 4's object instantiation (engine not available here): copies a GameObject hierarchy with its components and fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly object Skip = new object();

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.m_GameObject;
            if (srcRoot == null)
            {
                // Every field down to Object is copied here, serialized or not, and Object
                // references are not remapped; Unity copies a script-defined asset such as a
                // ScriptableObject through its serialized fields only.
                Object copy = original.ShallowCopy();
                foreach (Type t in Chain(original.GetType(), typeof(Object)))
                    foreach (FieldInfo f in t.GetFields(Fields)) f.SetValue(copy, CopyEngineValue(f.GetValue(original), null));
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Transform> tree = srcRoot.m_Transform.Subtree();
            foreach (Transform st in tree)
            {
                GameObject s = st.m_GameObject, g = new GameObject(s.name);
                g.m_ActiveSelf = s.m_ActiveSelf; g.layer = s.layer; g.tag = s.tag;
                Transform gt = g.m_Transform;
                gt.m_LocalPosition = st.m_LocalPosition; gt.m_LocalRotation = st.m_LocalRotation; gt.m_LocalScale = st.m_LocalScale;
                if (st != srcRoot.m_Transform) { gt.m_Parent = (Transform)map[st.m_Parent]; gt.m_Parent.m_Children.Add(gt); }
                map[s] = g; map[st] = gt;
            }
            GameObject root = (GameObject)map[srcRoot];
            root.name = srcRoot.name + "(Clone)";
            root.m_Transform.m_LocalPosition = position ?? srcRoot.m_Transform.position;
            root.m_Transform.m_LocalRotation = rotation ?? srcRoot.m_Transform.rotation;

            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            foreach (Transform st in tree)
            {
                GameObject g = (GameObject)map[st.m_GameObject];
                foreach (Component c in st.m_GameObject.m_Components)
                {
                    if (c is Transform || c.m_Destroyed) continue;
                    Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.m_GameObject = g; nc.m_Pending = true;
                    g.m_Components.Add(nc);
                    if (nc is MonoBehaviour nmb) Host.s_Behaviours.Add(nmb);
                    map[c] = nc;
                    pairs.Add(new KeyValuePair<Component, Component>(c, nc));
                }
            }
            foreach (var p in pairs)
            {
                if (p.Key is MonoBehaviour)
                {
                    ((Behaviour)p.Value).m_Enabled = ((Behaviour)p.Key).m_Enabled;
                    foreach (Type t in Chain(p.Key.GetType(), typeof(MonoBehaviour))) CopySerialized(t, p.Key, p.Value, map, 0);
                }
                else
                    foreach (Type t in Chain(p.Key.GetType(), typeof(Component)))
                        foreach (FieldInfo f in t.GetFields(Fields)) f.SetValue(p.Value, CopyEngineValue(f.GetValue(p.Key), map));
            }
            foreach (var p in pairs) if (!(p.Key is MonoBehaviour)) p.Value.OnCloned(p.Key);

            bool defer = Host.s_BuildDepth > 0 && !root.m_Asset;
            foreach (var p in pairs)
                if (p.Value is MonoBehaviour mb) { if (defer) Host.s_PendingAwake.Add(mb); else mb.m_Pending = false; }
            foreach (var p in pairs) if (!defer && p.Value is MonoBehaviour mb) Host.UpdateState(mb);
            return map[original];
        }

        // The class chain from type up to (not including) stop.
        static IEnumerable<Type> Chain(Type type, Type stop)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType) yield return t;
        }

        static bool IsSerializedField(FieldInfo f)
        {
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral
                && IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Object).Assembly) return !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t);
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !t.IsGenericType && !typeof(ICollection).IsAssignableFrom(t)
                && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
        }
        static bool IsElementType(Type t)
        {
            return !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t);
        }

        static void CopySerialized(Type t, object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in t.GetFields(Fields))
            {
                if (!IsSerializedField(f)) continue;
                object v = CopySerializedValue(f.GetValue(from), map, depth);
                if (v != Skip) f.SetValue(to, v);
            }
        }

        // Unity serialization's copy: Objects remapped into the copy, containers and plain serializable data copied.
        static object CopySerializedValue(object v, Dictionary<Object, Object> map, int depth)
        {
            // A null field of a plain serializable class stays null in this copy, whereas Unity's
            // serializer gives the copy a new default instance of that class.
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (depth > 7) return Skip;
            if (t.IsArray)
            {
                Array a = (Array)v, r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e = CopySerializedValue(a.GetValue(i), map, depth + 1); r.SetValue(e == Skip ? null : e, i); }
                return r;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object e in list) { object c = CopySerializedValue(e, map, depth + 1); r.Add(c == Skip ? null : c); }
                return r;
            }
            if (t.Assembly == typeof(Object).Assembly) return t.IsValueType ? v : s_MemberwiseClone.Invoke(v, null);
            if (!IsSerializableType(t)) return Skip;
            object copy = t.IsValueType ? Activator.CreateInstance(t) : NewInstance(t);
            foreach (Type bt in Chain(t, typeof(object))) CopySerialized(bt, v, copy, map, depth + 1);
            return copy;
        }

        static object NewInstance(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        // Engine components: fields copied as they are, with arrays and collections copied and Objects remapped.
        static object CopyEngineValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out Object m) ? m : o;
            Type t = v.GetType();
            if (t.IsArray)
            {
                Array a = (Array)((Array)v).Clone();
                if (a.Rank == 1) for (int i = 0; i < a.Length; i++) if (a.GetValue(i) is Object e) a.SetValue(CopyEngineValue(e, map), i);
                return a;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList r = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) r.Add(CopyEngineValue(e, map));
                return r;
            }
            if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>)))
            {
                try { return Activator.CreateInstance(t, v); } catch (Exception) { return v; }
            }
            return v;
        }
    }
}
