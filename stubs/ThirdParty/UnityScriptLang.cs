// Stand-in for UnityScript.Lang (not available here): UnityScript's dynamic Array, Extensions.get_length and UnityRuntimeServices' late-bound Invoke/GetProperty by plain .NET reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityScript.Lang
{
    /// <summary>UnityScript's growable untyped array.</summary>
    public class Array : IList
    {
        readonly List<object> items = new List<object>();

        public Array() { }
        public Array(params object[] items) { if (items != null) this.items.AddRange(items); }
        public Array(IEnumerable items) { if (items != null) foreach (object o in items) this.items.Add(o); }

        public int length { get { return items.Count; } set { while (items.Count > value) items.RemoveAt(items.Count - 1); while (items.Count < value) items.Add(null); } }
        public object this[int index] { get { return items[index]; } set { items[index] = value; } }

        public int Add(object value) { items.Add(value); return items.Count - 1; }
        public object Pop() { if (items.Count == 0) return null; object o = items[items.Count - 1]; items.RemoveAt(items.Count - 1); return o; }
        public void RemoveAt(int index) { items.RemoveAt(index); }
        public void Clear() { items.Clear(); }

        /// <summary>A typed System.Array of the elements (converted to type where they are not already of it).</summary>
        public System.Array ToBuiltin(Type type)
        {
            System.Array r = System.Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++)
                r.SetValue(Boo.Lang.Runtime.RuntimeServices.Coerce(items[i], type), i);
            return r;
        }

        // IList plumbing
        public int Count { get { return items.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }
        public bool IsSynchronized { get { return false; } }
        public object SyncRoot { get { return this; } }
        public bool Contains(object value) { return items.Contains(value); }
        public int IndexOf(object value) { return items.IndexOf(value); }
        public void Insert(int index, object value) { items.Insert(index, value); }
        public void Remove(object value) { items.Remove(value); }
        public void CopyTo(System.Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override string ToString() { return string.Join(",", items); }
    }

    public static class Extensions
    {
        public static int get_length(System.Array a) { return a.Length; }
    }

    public static class UnityRuntimeServices
    {
        /// <summary>Late-bound call; a coroutine method called on a script (scriptBaseType) is started, as UnityScript does.</summary>
        public static object Invoke(object target, string name, object[] args, Type scriptBaseType)
        {
            object result = Boo.Lang.Runtime.RuntimeServices.Invoke(target, name, args);
            if (result is IEnumerator e && !(target is Type) && scriptBaseType != null && scriptBaseType.IsInstanceOfType(target)
                && target is MonoBehaviour mb)
                return mb.StartCoroutine(e);
            return result;
        }

        public static object GetProperty(object target, string name)
        {
            return Boo.Lang.Runtime.RuntimeServices.GetProperty(target, name);
        }
    }
}
