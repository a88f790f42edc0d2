// Stand-in for Unity 4's legacy Animation, AnimationState (TrackedReference), AnimationClip (with AnimationEvents) and their enums (engine not available here): named states whose time, weight and fades advance each frame, clip events sent as their time passes; no pose is applied.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public class AnimationClip : Object
    {
        float m_Length = 1f;
        public AnimationClip() { }
        /// <summary>Stand-in convenience for scene builders (Unity clips come from imported art).</summary>
        public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default) { this.name = name; m_Length = length; this.wrapMode = wrapMode; }
        public float length { get { return m_Length; } set { m_Length = value; } }
        public WrapMode wrapMode;
        internal List<AnimationEvent> events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent evt) { events.Add(evt); }
    }

    /// <summary>A call the clip makes to its object's scripts when its time passes `time` (a function taking no argument).</summary>
    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    /// <summary>Unity's base of AnimationState: tests as true when it exists.</summary>
    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference exists) { return exists != null; }
    }

    public class AnimationState : TrackedReference
    {
        internal Animation owner;
        internal float fadeTarget = -1f, fadeRate;   // fadeTarget < 0: no fade running
        internal bool stopWhenFaded;
        bool m_Enabled;
        public string name;
        public AnimationClip clip;
        public float time;
        public float speed = 1f;
        public float weight;
        public int layer;
        public WrapMode wrapMode;
        public AnimationBlendMode blendMode;
        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; if (!value) { fadeTarget = -1f; stopWhenFaded = false; } }
        }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public float normalizedTime { get { float l = length; return l > 0f ? time / l : 0f; } set { time = value * length; } }

        internal void StopAndRewind() { enabled = false; time = 0f; weight = 0f; }
        internal void FadeTo(float target, float fadeLength, bool stopAtZero)
        {
            if (fadeLength <= 0f) { weight = target; fadeTarget = -1f; if (stopAtZero && target <= 0f) StopAndRewind(); return; }
            fadeTarget = target; fadeRate = Mathf.Abs(target - weight) / fadeLength; stopWhenFaded = stopAtZero;
            if (fadeRate <= 0f) { fadeTarget = -1f; if (stopAtZero && target <= 0f) StopAndRewind(); }
        }

        internal void Step(float dt)
        {
            if (!m_Enabled) return;
            if (fadeTarget >= 0f)
            {
                weight = Mathf.MoveTowards(weight, fadeTarget, fadeRate * dt);
                if (weight == fadeTarget)
                {
                    bool stop = stopWhenFaded && fadeTarget <= 0f;
                    fadeTarget = -1f; stopWhenFaded = false;
                    if (stop) { StopAndRewind(); return; }
                }
            }
            float from = time;
            time += speed * dt;
            WrapMode w = wrapMode == WrapMode.Default ? owner.wrapMode : wrapMode;
            if (clip != null && clip.events.Count > 0 && speed > 0f) FireEvents(from, w);
            if (w == WrapMode.Default || w == WrapMode.Once)
            {
                float l = length;
                if ((speed > 0f && time >= l) || (speed < 0f && time <= 0f)) StopAndRewind();
            }
            // Loop, PingPong and ClampForever keep playing; time runs on as in Unity.
        }

        // Sends the clip's events whose time lies in (from, time], within each pass of a looping clip
        void FireEvents(float from, WrapMode w)
        {
            float l = length;
            bool loop = (w == WrapMode.Loop || w == WrapMode.PingPong) && l > 0f;
            foreach (AnimationEvent e in clip.events.ToArray())
            {
                bool hit = false;
                if (!loop) hit = (e.time > from && e.time <= time) || (e.time == 0f && from == 0f);
                else for (float pass = Mathf.Floor(from / l) * l; pass <= time && !hit; pass += l) hit = pass + e.time > from && pass + e.time <= time;
                if (hit && owner && owner.gameObject) Host.Send(owner.gameObject, e.functionName, null);
            }
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        AnimationClip m_Clip;
        WrapMode m_WrapMode;
        bool m_AutoDone;
        List<AnimationState> m_States = new List<AnimationState>();
        List<Queued> m_Queue = new List<Queued>();
        class Queued { public AnimationState state; public float fade; public PlayMode mode; }

        public bool playAutomatically = true;

        /// <summary>The default clip; a blank 1 s placeholder when the scene gave none (missing art).</summary>
        public AnimationClip clip
        {
            get { if (m_Clip == null) { m_Clip = new AnimationClip("default", 1f); AddClip(m_Clip, m_Clip.name); } return m_Clip; }
            set { m_Clip = value; if (value != null && FindState(value.name) == null) AddClip(value, value.name); }
        }

        public WrapMode wrapMode
        {
            get { return m_WrapMode; }
            set { m_WrapMode = value; foreach (var s in m_States) s.wrapMode = value; }
        }

        /// <summary>
        /// An unknown name creates a new state with a blank 1 s clip in this stub, so this indexer
        /// never gives null; Unity's indexer gives null for a name that has no state.
        /// </summary>
        public AnimationState this[string name] { get { return State(name); } }

        public bool isPlaying { get { Auto(); foreach (var s in m_States) if (s.enabled) return true; return false; } }

        public IEnumerator GetEnumerator() { Auto(); return new List<AnimationState>(m_States).GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            var s = FindState(newName);
            if (s == null) { s = new AnimationState { owner = this, name = newName }; m_States.Add(s); }
            s.clip = clip;
            s.wrapMode = clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_WrapMode;
        }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return Play(clip.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        /// <summary>
        /// This stub always returns true, and an unknown name plays a blank 1 s clip; Unity returns
        /// false when the animation cannot be played.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            Auto();
            var st = State(animation);
            foreach (var s in m_States)
                if (s != st && (mode == PlayMode.StopAll || s.layer == st.layer)) s.StopAndRewind();
            RemoveQueued(st);
            st.enabled = true; st.weight = 1f; st.fadeTarget = -1f; st.stopWhenFaded = false;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            Auto();
            var st = State(animation);
            foreach (var s in m_States)
                if (s != st && s.enabled && (mode == PlayMode.StopAll || s.layer == st.layer)) s.FadeTo(0f, fadeLength, true);
            RemoveQueued(st);
            st.enabled = true;
            st.FadeTo(1f, fadeLength, false);
        }

        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            Auto();
            var st = State(animation);
            st.enabled = true;
            st.FadeTo(targetWeight, fadeLength, false);
        }

        public AnimationState PlayQueued(string animation) { return Enqueue(animation, 0f, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
        public AnimationState CrossFadeQueued(string animation) { return Enqueue(animation, 0.3f, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return Enqueue(animation, fadeLength, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }

        public void Stop() { Auto(); m_Queue.Clear(); foreach (var s in m_States) s.StopAndRewind(); }
        public void Stop(string name) { Auto(); var s = State(name); RemoveQueued(s); s.StopAndRewind(); }
        public void Rewind() { foreach (var s in m_States) s.time = 0f; }
        public void Rewind(string name) { State(name).time = 0f; }
        /// <summary>
        /// This stub does nothing here; Unity's Sample evaluates the enabled states at their
        /// current time right away.
        /// </summary>
        public void Sample() { }
        public bool IsPlaying(string name) { Auto(); var s = FindState(name); return s != null && s.enabled; }

        // ---- stand-in machinery ----
        AnimationState FindState(string name)
        {
            foreach (var s in m_States) if (s.name == name) return s;
            return null;
        }

        AnimationState State(string name)
        {
            var s = FindState(name);
            if (s == null) { AddClip(new AnimationClip(name, 1f), name); s = FindState(name); }   // missing art: blank 1 s clip
            return s;
        }

        /// <summary>
        /// Unity starts the default clip of a playAutomatically component when that component
        /// starts up. In this stub that happens once, at the first public call or frame step that
        /// reaches this method, and only if the object is active at that moment.
        /// </summary>
        void Auto()
        {
            if (m_AutoDone) return;
            m_AutoDone = true;
            if (playAutomatically && m_Clip != null && enabled && gameObject != null && gameObject.activeInHierarchy)
            {
                var st = State(m_Clip.name); st.enabled = true; st.weight = 1f;
            }
        }

        /// <summary>
        /// A queued play reuses the named state itself in this stub, and queuing the same name
        /// again replaces its earlier entry. Unity's PlayQueued and CrossFadeQueued instead return
        /// a separate copy of the state for each queued play.
        /// </summary>
        AnimationState Enqueue(string animation, float fade, QueueMode queue, PlayMode mode)
        {
            Auto();
            var st = State(animation);
            if (queue == QueueMode.PlayNow || !AnyPlaying(st.layer, mode)) { Start(st, fade, mode); return st; }
            RemoveQueued(st);
            m_Queue.Add(new Queued { state = st, fade = fade, mode = mode });
            return st;
        }

        bool AnyPlaying(int layer, PlayMode mode)
        {
            foreach (var s in m_States) if (s.enabled && (mode == PlayMode.StopAll || s.layer == layer)) return true;
            return false;
        }

        void Start(AnimationState st, float fade, PlayMode mode)
        {
            if (fade > 0f) CrossFade(st.name, fade, mode); else Play(st.name, mode);
        }

        void RemoveQueued(AnimationState st) { m_Queue.RemoveAll(q => q.state == st); }

        void Step(float dt)
        {
            Auto();
            foreach (var s in m_States.ToArray()) s.Step(dt);
            for (int i = 0; i < m_Queue.Count; i++)
            {
                var q = m_Queue[i];
                if (AnyPlaying(q.state.layer, q.mode)) continue;
                m_Queue.RemoveAt(i);
                Start(q.state, q.fade, q.mode);
                break;
            }
        }

        internal override void OnCloned(Component source)
        {
            // A copy gets fresh states for the same clips, as Unity's Instantiate does.
            var old = m_States;
            m_States = new List<AnimationState>();
            m_Queue = new List<Queued>();
            m_AutoDone = false;
            foreach (var s in old) AddClip(s.clip, s.name);
        }

        /// <summary>Called by the frame loop after Update: advances every enabled Animation of the scene.</summary>
        internal static void StepAll(float dt)
        {
            foreach (var a in Host.SceneComponents<Animation>())
                if (a && a.enabled) a.Step(dt);
        }
    }
}
