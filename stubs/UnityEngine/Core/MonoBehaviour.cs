// Stand-in for Unity 4's UnityEngine.MonoBehaviour and yield instructions (engine not available here): scripts, coroutines and Invoke timers.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnableSent, m_StartQueued;

        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, Host.NoArg); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = Host.CallMethod(this, methodName, value, out bool found);
            if (!found) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            return r is IEnumerator e ? Host.StartCoroutine(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) { Host.StopCoroutines(this, c => c.m_Name == methodName); }
        public void StopCoroutine(IEnumerator routine) { Host.StopCoroutines(this, c => c.m_Routine == routine); }
        public void StopCoroutine(Coroutine routine) { Host.StopCoroutines(this, c => c == routine); }
        public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

        public void Invoke(string methodName, float time) { Host.s_Invokes.Add(new Host.InvokeEntry { owner = this, name = methodName, due = Time.s_Time + time }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.s_Invokes.Add(new Host.InvokeEntry { owner = this, name = methodName, due = Time.s_Time + time, repeat = true, rate = repeatRate });
        }
        public void CancelInvoke() { Host.s_Invokes.RemoveAll(e => e.owner == (object)this); }
        public void CancelInvoke(string methodName) { Host.s_Invokes.RemoveAll(e => e.owner == (object)this && e.name == methodName); }
        public bool IsInvoking() { return Host.s_Invokes.Exists(e => e.owner == (object)this); }
        public bool IsInvoking(string methodName) { return Host.s_Invokes.Exists(e => e.owner == (object)this && e.name == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A running coroutine; yield it from another coroutine to wait for it to finish.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Child }
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_Name;
        internal bool m_Done;
        internal Wait m_Wait;
        internal int m_Frame;
        internal double m_Until;
        internal Coroutine m_Child;
    }
}
