// Stand-in for Unity 4's UnityEngine.MonoBehaviour and yield instructions (engine not available here): scripts, coroutines and Invoke timers.
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_EnableSent, m_StartQueued;

        public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Host.StartCoroutine(this, routine, null); }
        public void StopAllCoroutines() { Host.StopCoroutines(this, c => true); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.s_Invokes.Add(new Host.InvokeEntry { owner = this, name = methodName, due = Time.s_Time + time, repeat = true, rate = repeatRate });
        }
        public void CancelInvoke(string methodName) { Host.s_Invokes.RemoveAll(e => e.owner == (object)this && e.name == methodName); }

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
