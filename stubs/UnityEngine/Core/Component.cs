// Stand-in for Unity 4's UnityEngine.Component and UnityEngine.Behaviour (engine not available here): parts attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Pending;   // added while a scene is being built: messages wait for the end of the build

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }
        public override string name { get { return m_GameObject == null ? base.name : m_GameObject.name; } set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

        // Called on each engine component of a copy made by Instantiate, after its fields were copied from source.
        internal virtual void OnCloned(Component source) { }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public Component[] GetComponentsInChildren(Type type) { return m_GameObject.GetComponentsInChildren(type, false); }

        public Rigidbody rigidbody { get { return m_GameObject.rigidbody; } }
        public Renderer renderer { get { return m_GameObject.renderer; } }
        public Collider collider { get { return m_GameObject.collider; } }
        public Animation animation { get { return m_GameObject.animation; } }
        public AudioSource audio { get { return m_GameObject.audio; } }
        public Camera camera { get { return m_GameObject.camera; } }
        public Light light { get { return m_GameObject.light; } }
        public ParticleEmitter particleEmitter { get { return m_GameObject.particleEmitter; } }
        public GUITexture guiTexture { get { return m_GameObject.guiTexture; } }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;

        // Setting it sends OnEnable/OnDisable to a MonoBehaviour on an active scene object.
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Host.UpdateState(mb); }
        }
    }
}
