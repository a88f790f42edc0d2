// Stand-in for Unity 4's UnityEngine.GameObject (engine not available here): a named, tagged, activatable holder of a Transform and components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true, m_Asset, m_DontDestroy;
        public int layer;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Asset = Host.s_PrefabDepth > 0;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Host.s_Objects.Add(this);
            foreach (Type t in components) AddComponent(t);
        }

        internal bool InScene { get { return !m_Asset && !m_Destroyed; } }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here as a tag; Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && !m_Destroyed && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // On a destroyed object this silently does nothing, whereas Unity throws a
            // MissingReferenceException.
            if (m_Destroyed || value == m_ActiveSelf) return;
            m_ActiveSelf = value;
            Host.RefreshTree(this);
        }

        // ---- components
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null) AddComponent(req);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Host.Attach(this, c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                    if (!c.m_Destroyed && t.Name == type) return c;
            return null;
        }
        public Component[] GetComponents(Type type)
        {
            List<Component> r = new List<Component>();
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) r.Add(c);
            return r.ToArray();
        }

        public Component GetComponentInChildren(Type type)
        {
            foreach (Transform t in m_Transform.Subtree())
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> r = new List<Component>();
            foreach (Transform t in m_Transform.Subtree())
                if (includeInactive || t.m_GameObject.activeInHierarchy) r.AddRange(t.m_GameObject.GetComponents(type));
            return r.ToArray();
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }

        // ---- obsolete Unity 4 shortcuts
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }

        // ---- messages
        public void SendMessage(string methodName) { Host.SendMessage(this, methodName, Host.NoArg, SendMessageOptions.RequireReceiver, 0); }
        public void SendMessage(string methodName, object value) { Host.SendMessage(this, methodName, value, SendMessageOptions.RequireReceiver, 0); }
        public void SendMessage(string methodName, SendMessageOptions options) { Host.SendMessage(this, methodName, Host.NoArg, options, 0); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { Host.SendMessage(this, methodName, value, options, 0); }
        public void BroadcastMessage(string methodName) { Host.SendMessage(this, methodName, Host.NoArg, SendMessageOptions.RequireReceiver, 1); }
        public void BroadcastMessage(string methodName, object parameter) { Host.SendMessage(this, methodName, parameter, SendMessageOptions.RequireReceiver, 1); }

        // Legacy animation sampling: nothing is animated here (clips carry no curves), so it changes nothing.
        public void SampleAnimation(AnimationClip animation, float time) { }

        // ---- finding scene objects (active, not prefabs)
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (GameObject go in Host.s_Objects)
                    if (go.InScene && go.name == parts[0] && go.activeInHierarchy && (!rooted || go.m_Transform.m_Parent == null))
                    {
                        Transform t = parts.Length > 1 ? go.m_Transform.Find(parts[1]) : go.m_Transform;
                        if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
                    }
                return null;
            }
            foreach (GameObject go in Host.s_Objects) if (go.InScene && go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        /// <summary>
        /// A tag that is not defined simply finds nothing here, in this method and in
        /// FindGameObjectsWithTag; Unity throws a UnityException for it.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Host.s_Objects) if (go.InScene && go.m_Tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> r = new List<GameObject>();
            foreach (GameObject go in Host.s_Objects) if (go.InScene && go.m_Tag == tag && go.activeInHierarchy) r.Add(go);
            return r.ToArray();
        }
    }
}
