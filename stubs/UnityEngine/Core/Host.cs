// Stand-in for Unity 4's player loop (engine not available here): the host's control of the scene, frames, messages and input.
//
// How a host (play/ or a test) drives it:
//   Host.Reset();                                   // fresh world; call first in every test
//   Host.RegisterScene("Level1", () => { ... });    // builder: new GameObject(...), AddComponent, set fields
//   Host.LoadScene("Level1");                       // or Host.Build(() => { ... }) into the current scene
//   GameObject p = Host.Prefab(() => { var g = new GameObject("Bullet"); g.AddComponent<Bullet>(); return g; });
//                                                   // an asset: not in the scene, no messages, not found by Find
//                                                   // (or Host.BeginPrefab(); ...; Host.EndPrefab();)
//   Host.SetKey(KeyCode.Space, true); Host.Frame(); Host.Frames(60);
// Objects made inside Build (and scene builders) get Main, Awake, OnEnable only when the build ends; objects made
// at any other time get them at once (AddComponent, Instantiate). Start runs before a behaviour's first Update.
// Messages go to MonoBehaviours of active scene objects; SendMessage and Host.Send reach disabled scripts too, as
// in Unity; frame messages (Update, ...) only enabled, started ones. Exceptions thrown by scripts are logged and
// kept in Host.Exceptions (set Host.ThrowExceptions to rethrow them instead).
// Input set with SetKey/SetButton is held until released; its Down/Up is seen during the next Frame() only.
// The world is static: tests that use Host must not run in parallel (put them in one xunit collection or turn
// parallelization off); every test starts with Host.Reset(), which leaves no state behind (it also restores Log,
// Step, PrefsWritten = null, ThrowExceptions = false and forgets registered scenes). Static fields of the game's own
// classes are not reset here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        internal static readonly object NoArg = new object();
        internal static int s_NextId;
        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> s_PendingAwake = new List<MonoBehaviour>();
        internal static List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        internal static List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static int s_BuildDepth, s_PrefabDepth;
        static Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static List<string> s_SceneOrder = new List<string>();
        internal static string s_PendingLevel;
        static bool s_EndOfFramePhase;

        internal class InvokeEntry { public MonoBehaviour owner; public string name; public double due; public bool repeat; public float rate; }

        static readonly Action<string> DefaultLog = s => Console.Error.WriteLine(s);
        /// <summary>Where Debug.Log, print, warnings, errors and caught exceptions go (default: standard error).</summary>
        public static Action<string> Log = DefaultLog;
        /// <summary>Seconds per frame (unscaled), 1/60 by default.</summary>
        public static float Step = 1f / 60f;
        /// <summary>Exceptions thrown by scripts (and engine hooks) during messages, coroutines and invokes.</summary>
        public static List<Exception> Exceptions = new List<Exception>();
        /// <summary>When true, a script exception is rethrown out of Frame() instead of only logged.</summary>
        public static bool ThrowExceptions;
        /// <summary>True once Application.Quit was called.</summary>
        public static bool QuitRequested { get { return Application.s_Quit; } }

        static partial void ResetPhysics();
        /// <summary>Called at the end of every Reset(): the other stand-ins (stubs/ThirdParty) clear their state here.</summary>
        public static event Action Resetting;

        // ---------------------------------------------------------------- world
        public static void Reset()
        {
            foreach (GameObject go in s_Objects) { go.m_Destroyed = true; foreach (Component c in go.m_Components) c.m_Destroyed = true; }
            s_NextId = 0;
            s_Objects = new List<GameObject>(); s_Behaviours = new List<MonoBehaviour>();
            s_PendingAwake = new List<MonoBehaviour>(); s_StartQueue = new List<MonoBehaviour>();
            s_PendingDestroys = new List<KeyValuePair<Object, float>>();
            s_Coroutines = new List<Coroutine>(); s_Invokes = new List<InvokeEntry>();
            s_BuildDepth = s_PrefabDepth = 0;
            s_Scenes = new Dictionary<string, Action>(); s_SceneOrder = new List<string>();
            s_PendingLevel = null; s_EndOfFramePhase = false;
            Log = DefaultLog; Step = 1f / 60f; Exceptions = new List<Exception>(); ThrowExceptions = false;
            s_Methods.Clear();
            Time.ResetStatics(); Input.ResetStatics(); PlayerPrefs.ResetStatics(); Application.ResetStatics();
            Screen.ResetStatics(); QualitySettings.ResetStatics(); Cursor.ResetStatics(); Random.ResetStatics();
            ResetMedia();
            ResetPhysics();
            if (Resetting != null) Resetting();
        }

        /// <summary>Registers the builder of a scene; its index (Application.loadedLevel) is the registration order.</summary>
        public static void RegisterScene(string name, Action build)
        {
            if (!s_Scenes.ContainsKey(name)) s_SceneOrder.Add(name);
            s_Scenes[name] = build;
        }
        internal static string SceneName(int index) { return index >= 0 && index < s_SceneOrder.Count ? s_SceneOrder[index] : null; }

        /// <summary>Loads a scene now: destroys scene objects not kept by DontDestroyOnLoad, then builds the scene.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in s_Objects.ToArray())
                if (go.InScene && go.m_Transform.m_Parent == null && !go.m_DontDestroy) DestroyNow(go, true);
            foreach (var p in s_PendingDestroys.ToArray()) if (!p.Key) s_PendingDestroys.Remove(p);
            Compact();
            Application.s_LoadedLevel = s_SceneOrder.IndexOf(name);
            Application.s_LoadedLevelName = name;
            Time.s_LevelLoadTime = Time.s_Time;
            if (s_Scenes.TryGetValue(name, out Action build)) Build(build);
            else Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                if (mb && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) CallMessage(mb, "OnLevelWasLoaded", Application.s_LoadedLevel);
        }

        /// <summary>Runs build, whose new objects join the current scene; then Main, Awake, OnEnable for them.</summary>
        public static void Build(Action build)
        {
            s_BuildDepth++;
            try { build(); }
            finally { s_BuildDepth--; }
            if (s_BuildDepth > 0) return;
            MonoBehaviour[] list = s_PendingAwake.ToArray();
            s_PendingAwake.Clear();
            foreach (MonoBehaviour mb in list) mb.m_Pending = false;
            foreach (MonoBehaviour mb in list) UpdateState(mb);
        }

        /// <summary>Runs build, whose objects are assets (prefabs): outside the scene, no messages. Returns its result.</summary>
        public static T Prefab<T>(Func<T> build) { BeginPrefab(); try { return build(); } finally { EndPrefab(); } }
        public static void BeginPrefab() { s_PrefabDepth++; }
        public static void EndPrefab() { if (s_PrefabDepth > 0) s_PrefabDepth--; }

        /// <summary>Components of T on scene objects that are active in the hierarchy (not prefabs, not destroyed).</summary>
        internal static List<T> SceneComponents<T>() where T : Component
        {
            List<T> r = new List<T>();
            foreach (GameObject go in s_Objects)
            {
                if (!go.InScene || !go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components) if (c is T t && !c.m_Destroyed) r.Add(t);
            }
            return r;
        }

        /// <summary>All root objects of the scene (for inspection by hosts).</summary>
        public static GameObject[] SceneRoots()
        {
            return s_Objects.FindAll(g => g.InScene && g.m_Transform.m_Parent == null).ToArray();
        }

        // ---------------------------------------------------------------- frame loop
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        public static void Frame()
        {
            Time.BeginFrame(Step);
            float dt = Time.s_DeltaTime;
            RunStarts();
            float fdt = Time.fixedDeltaTime;
            while (fdt > 0f && Time.s_FixedTime + fdt <= Time.s_Time + 1e-5)
            {
                Time.s_FixedTime += fdt;
                Time.s_InFixed = true;
                try
                {
                    CallAll("FixedUpdate");
                    Guard(() => Physics.Step(fdt));
                    RunCoroutines(Coroutine.Wait.Fixed);
                }
                finally { Time.s_InFixed = false; }
            }
            Guard(() => Physics.MouseStep());
            RunStarts();
            CallAll("Update");
            RunCoroutines(Coroutine.Wait.Frame);
            RunInvokes();
            Guard(() => ParticleEmitter.StepAll(dt));
            Guard(() => Animation.StepAll(dt));
            Guard(() => AudioSource.StepAll(dt));
            CallAll("LateUpdate");
            Guard(() => Camera.PreRenderAll());
            Guard(() => GUI.BeginFrame());
            CallAll("OnGUI");
            Guard(() => GUI.EndFrame());
            s_EndOfFramePhase = true;
            try { RunCoroutines(Coroutine.Wait.EndOfFrame); } finally { s_EndOfFramePhase = false; }
            RunDestroys();
            if (s_PendingLevel != null) { string l = s_PendingLevel; s_PendingLevel = null; LoadScene(l); }
            Input.EndFrame();
            Compact();
        }

        static void Compact()
        {
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_Invokes.RemoveAll(e => e.owner.m_Destroyed);
        }

        static void RunStarts()
        {
            bool progress = true;
            while (progress)
            {
                progress = false;
                foreach (MonoBehaviour mb in s_StartQueue.ToArray())
                {
                    if (mb.m_Destroyed) { s_StartQueue.Remove(mb); mb.m_StartQueued = false; continue; }
                    if (!mb.m_EnableSent) continue;
                    s_StartQueue.Remove(mb); mb.m_StartQueued = false;
                    mb.m_Started = true;
                    CallMessage(mb, "Start", NoArg);
                    progress = true;
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnableSent) continue;
                MethodInfo m = FindMethod(mb.GetType(), message, NoArg);
                if (m != null) Invoke(mb, m, NoArg);
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (Time.s_Time < e.due - 1e-5) continue;
                if (!s_Invokes.Contains(e)) continue;   // cancelled by an earlier call
                if (e.repeat && e.rate > 0f) e.due += e.rate; else s_Invokes.Remove(e);
                CallMethod(e.owner, e.name, NoArg, out bool found);
                if (!found) Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
            }
        }

        static void RunDestroys()
        {
            foreach (var p in s_PendingDestroys.ToArray())
            {
                if (Time.s_Time < p.Value - 1e-5 && p.Key) continue;
                s_PendingDestroys.Remove(p);
                DestroyNow(p.Key, false);
            }
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Exceptions.Add(e);
            Log(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            if (ThrowExceptions) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
        }

        // ---------------------------------------------------------------- life cycle
        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
                if (s_BuildDepth > 0 && !go.m_Asset) { mb.m_Pending = true; s_PendingAwake.Add(mb); }
                else UpdateState(mb);
            }
        }

        // Brings a behaviour's messages in line with its state: Main+Awake once when first active, OnEnable/OnDisable.
        internal static void UpdateState(MonoBehaviour mb)
        {
            GameObject go = mb.m_GameObject;
            if (mb.m_Pending || mb.m_Destroyed || go == null || go.m_Asset) return;
            if (!go.activeInHierarchy)
            {
                if (mb.m_EnableSent) { mb.m_EnableSent = false; CallMessage(mb, "OnDisable", NoArg); }
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                CallMessage(mb, "Main", NoArg);
                CallMessage(mb, "Awake", NoArg);
                if (mb.m_Destroyed || !go.activeInHierarchy) return;
            }
            if (mb.m_Enabled && !mb.m_EnableSent)
            {
                mb.m_EnableSent = true;
                if (!mb.m_Started && !mb.m_StartQueued) { mb.m_StartQueued = true; s_StartQueue.Add(mb); }
                CallMessage(mb, "OnEnable", NoArg);
            }
            else if (!mb.m_Enabled && mb.m_EnableSent)
            {
                mb.m_EnableSent = false;
                CallMessage(mb, "OnDisable", NoArg);
            }
        }

        // After activeSelf or parent changed somewhere in go's tree.
        internal static void RefreshTree(GameObject go)
        {
            foreach (Transform t in go.m_Transform.Subtree())
            {
                bool active = t.m_GameObject.activeInHierarchy;
                foreach (Component c in t.m_GameObject.m_Components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (!active) StopCoroutines(mb, x => true);
                    UpdateState(mb);
                }
            }
        }

        internal static void DestroyNow(Object obj, bool immediate)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                List<Transform> tree = go.m_Transform.Subtree();
                foreach (Transform t in tree)
                    foreach (Component c in t.m_GameObject.m_Components.ToArray()) if (c is MonoBehaviour mb) Retire(mb);
                foreach (Transform t in tree)
                {
                    t.m_GameObject.m_Destroyed = true;
                    foreach (Component c in t.m_GameObject.m_Components) c.m_Destroyed = true;
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Retire(mb);
                c.m_Destroyed = true;
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void Retire(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            StopCoroutines(mb, x => true);
            s_Invokes.RemoveAll(e => e.owner == (object)mb);
            if (mb.m_EnableSent) { mb.m_EnableSent = false; CallMessage(mb, "OnDisable", NoArg); }
            if (mb.m_Awoken) CallMessage(mb, "OnDestroy", NoArg);
        }

        // ---------------------------------------------------------------- messages
        static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();

        // The most-derived method of that name (any access level) callable with arg (NoArg = none): one parameter
        // accepting arg preferred, else no parameters. Null when there is none.
        internal static MethodInfo FindMethod(Type type, string name, object arg)
        {
            Type argType = arg == NoArg ? typeof(void) : arg == null ? typeof(object) : arg.GetType();
            var key = (type, name, argType);
            if (s_Methods.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo zero = null, one = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && zero == null) zero = m;
                    else if (ps.Length == 1 && one == null && arg != NoArg && Convert(arg, ps[0].ParameterType, out _)) one = m;
                }
                if (zero != null || one != null) break;
            }
            found = one ?? zero;
            s_Methods[key] = found;
            return found;
        }

        static bool Convert(object arg, Type to, out object result)
        {
            result = arg;
            if (arg == null) return !to.IsValueType || Nullable.GetUnderlyingType(to) != null;
            if (to.IsInstanceOfType(arg)) return true;
            try
            {
                if (to.IsEnum && (arg is int || arg is long || arg is short || arg is byte)) { result = Enum.ToObject(to, arg); return true; }
                if (to.IsPrimitive && arg is IConvertible && arg.GetType().IsPrimitive) { result = System.Convert.ChangeType(arg, to); return true; }
            }
            catch (Exception) { }
            return false;
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            object result;
            try
            {
                object[] args = null;
                if (m.GetParameters().Length == 1) { Convert(arg, m.GetParameters()[0].ParameterType, out object a); args = new[] { a }; }
                result = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e) { Report(e); return null; }
            if (result is IEnumerator co) { StartCoroutine(mb, co, null); return null; }
            return result;
        }

        // Calls one method by name on mb (for Invoke and StartCoroutine(string)); an IEnumerator result is returned, not started.
        internal static object CallMethod(MonoBehaviour mb, string name, object arg, out bool found)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, arg);
            found = m != null;
            if (m == null) return null;
            try
            {
                object[] args = null;
                if (m.GetParameters().Length == 1) { Convert(arg == NoArg ? null : arg, m.GetParameters()[0].ParameterType, out object a); args = new[] { a }; }
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e) { Report(e); return null; }
        }

        internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, arg);
            if (m == null) return false;
            Invoke(mb, m, arg);
            return true;
        }

        // dir: 0 = this object, 1 = it and all below (BroadcastMessage), -1 = it and its parents (SendMessageUpwards).
        internal static void SendMessage(GameObject go, string name, object arg, SendMessageOptions options, int dir)
        {
            if (!go) return;
            List<GameObject> targets = new List<GameObject>();
            if (dir > 0) foreach (Transform t in go.m_Transform.Subtree()) targets.Add(t.m_GameObject);
            else if (dir < 0) for (Transform t = go.m_Transform; t != null; t = t.m_Parent) targets.Add(t.m_GameObject);
            else targets.Add(go);
            bool received = false;
            foreach (GameObject target in targets)
            {
                if (!target.InScene || !target.activeInHierarchy) continue;
                foreach (Component c in target.m_Components.ToArray())
                    if (c is MonoBehaviour mb && !mb.m_Destroyed && CallMessage(mb, name, arg)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        /// <summary>Sends a message (no argument when arg is null) to the MonoBehaviours of go; no receiver is fine.</summary>
        internal static void Send(GameObject go, string method, object arg)
        {
            SendMessage(go, method, arg ?? NoArg, SendMessageOptions.DontRequireReceiver, 0);
        }

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner ? owner.name : "") + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in s_Coroutines) if (c.m_Owner == (object)owner && !c.m_Done && which(c)) c.m_Done = true;
        }

        static void Advance(Coroutine c)
        {
            if (c.m_Done) return;
            if (c.m_Owner.m_Destroyed || !c.m_Owner.m_GameObject.activeInHierarchy) { c.m_Done = true; return; }
            bool more;
            try { more = c.m_Routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (c.m_Done) return;   // stopped from inside
            if (!more) { Finish(c); return; }
            object y = c.m_Routine.Current;
            s_Coroutines.Remove(c); s_Coroutines.Add(c);   // waits ending on one frame resume in the order they yielded
            c.m_Frame = Time.s_FrameCount + 1;
            c.m_Wait = Coroutine.Wait.Frame;
            if (y is WaitForSeconds w) { c.m_Wait = Coroutine.Wait.Seconds; c.m_Until = Time.s_Time + w.m_Seconds; }
            else if (y is WaitForFixedUpdate) c.m_Wait = Coroutine.Wait.Fixed;
            else if (y is WaitForEndOfFrame) { c.m_Wait = Coroutine.Wait.EndOfFrame; c.m_Frame = s_EndOfFramePhase ? Time.s_FrameCount + 1 : Time.s_FrameCount; }
            else if (y is Coroutine other) { if (!other.m_Done) { c.m_Wait = Coroutine.Wait.Child; c.m_Child = other; } }
            else if (y is IEnumerator nested)
            {
                Coroutine child = StartCoroutine(c.m_Owner, nested, null);
                if (child != null && !child.m_Done) { c.m_Wait = Coroutine.Wait.Child; c.m_Child = child; }
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            foreach (Coroutine w in s_Coroutines.ToArray())
                if (!w.m_Done && w.m_Wait == Coroutine.Wait.Child && w.m_Child == c) { w.m_Child = null; Advance(w); }
        }

        static void RunCoroutines(Coroutine.Wait kind)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                if (kind == Coroutine.Wait.Frame)
                {
                    if (c.m_Wait == Coroutine.Wait.Frame && Time.s_FrameCount >= c.m_Frame) Advance(c);
                    else if (c.m_Wait == Coroutine.Wait.Seconds && Time.s_FrameCount >= c.m_Frame && Time.s_Time >= c.m_Until - 1e-5) Advance(c);
                }
                else if (c.m_Wait == kind && (kind != Coroutine.Wait.EndOfFrame || Time.s_FrameCount >= c.m_Frame)) Advance(c);
            }
        }

        // ---------------------------------------------------------------- input (state for the coming frames)
        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        /// <summary>Key by Unity's name: "space", "left shift", "a", "up", "return", "joystick 1 button 0", "mouse 0" ...</summary>
        public static void SetKey(string name, bool down) { Input.SetKey(Input.KeyFromName(name), down); }
        /// <summary>A virtual axis value ("Horizontal", "Mouse X", "Vertical Joy1", ...), kept until changed or cleared.</summary>
        public static void SetAxis(string name, float value) { Input.s_Axes[name] = value; }
        /// <summary>A virtual button ("Fire1", "Ready4", ...) held or released.</summary>
        public static void SetButton(string name, bool down) { Input.SetButton(name, down); }
        public static void SetMousePosition(Vector3 position) { Input.s_MousePosition = position; }
        public static void SetMouseButton(int button, bool down) { Input.SetKey(KeyCode.Mouse0 + button, down); }
    }
}
