// Stand-in for iTween 2 (not available here): each call adds an iTween component to the target that runs its tween (move, scale, rotate, punch, value, audio) over its time after its delay in Update, with the iTween easings the game names and onstart/onupdate/oncomplete callbacks, then removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    // iTween's public state
    public string type, method;
    public float time = 1f, delay;
    public bool isRunning, isPaused;

    Hashtable args = new Hashtable();
    string ease = "easeoutexpo";
    float runningTime, percentage, delayLeft, lastRealTime;
    bool launched, begun, waiting, disposed, isLocal, useRealTime;
    Space space = Space.Self;
    Vector3[] v = new Vector3[4];
    Color[] c = new Color[3];
    AudioSource audioSource;

    // ---------------- static API ----------------

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0) { Debug.LogError("Tween Error: Hash requires an even number of arguments!"); return null; }
        Hashtable h = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2) h.Add(args[i], args[i + 1]);
        return h;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) { MoveTo(target, Hash("position", position, "time", time)); }
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "move", "to"); }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        bool local = args.Contains("islocal") && (bool)args["islocal"];
        Transform t = target.transform;
        Vector3 original = local ? t.localPosition : t.position, from = original;
        if (args.Contains("position"))
        {
            if (args["position"] is Transform tr) from = tr.position;
            else if (args["position"] is Vector3 p) from = p;
        }
        else ReadXYZ(args, ref from);
        if (local) t.localPosition = from; else t.position = from;
        args["position"] = original;
        Launch(target, args, "move", "to");
    }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "scale", "to"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "rotate", "to"); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "rotate", "by"); }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        object from = args["from"];
        string m = from is float ? "float" : from is Vector3 ? "vector3" : from is Color ? "color" : from is Vector2 ? "vector2" : null;
        if (m == null) { Debug.LogError("iTween Error: ValueTo() only works with interpolating Vector3s, Vector2s, floats and Colors!"); return; }
        if (!args.Contains("easetype")) args["easetype"] = "linear";
        Launch(target, args, "value", m);
    }

    public static void AudioTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!args.Contains("easetype")) args["easetype"] = "linear";
        Launch(target, args, "audio", "to");
    }

    public static void PunchPosition(GameObject target, Vector3 amount, float time) { PunchPosition(target, Hash("amount", amount, "time", time)); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "punch", "position"); }
    public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "punch", "rotation"); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, CleanArgs(args), "punch", "scale"); }

    public static void Stop(GameObject target) { foreach (iTween t in Tweens(target)) t.Dispose(); }

    public static void Pause(GameObject target)
    {
        foreach (iTween t in Tweens(target)) { t.isPaused = true; t.enabled = false; }
    }

    public static void Resume(GameObject target)
    {
        foreach (iTween t in Tweens(target)) { t.isPaused = false; t.enabled = true; t.lastRealTime = Time.realtimeSinceStartup; }
    }

    public static int Count(GameObject target) { return target.GetComponents(typeof(iTween)).Length; }

    // ---------------- set-up ----------------

    static iTween[] Tweens(GameObject target)
    {
        Component[] cs = target.GetComponents(typeof(iTween));
        iTween[] r = new iTween[cs.Length];
        for (int i = 0; i < cs.Length; i++) r[i] = (iTween)cs[i];
        return r;
    }

    // iTween's argument clean-up: keys lower-cased, ints and doubles made floats.
    static Hashtable CleanArgs(Hashtable args)
    {
        Hashtable r = new Hashtable();
        if (args == null) return r;
        foreach (DictionaryEntry e in args)
        {
            object val = e.Value;
            if (val is int i) val = (float)i;
            else if (val is double d) val = (float)d;
            r[e.Key.ToString().ToLowerInvariant()] = val;
        }
        return r;
    }

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        iTween t = target.AddComponent<iTween>();
        t.type = type; t.method = method; t.args = args;
        if (args.Contains("time")) t.time = (float)args["time"];
        if (args.Contains("delay")) t.delay = (float)args["delay"];
        t.delayLeft = t.delay;
        if (args.Contains("easetype")) t.ease = args["easetype"].ToString().ToLowerInvariant();
        if (args.Contains("islocal")) t.isLocal = (bool)args["islocal"];
        if (args.Contains("ignoretimescale")) t.useRealTime = (bool)args["ignoretimescale"];
        if (args.Contains("space")) t.space = (Space)args["space"];
        t.launched = t.waiting = true;
        t.lastRealTime = Time.realtimeSinceStartup;
    }

    static void ReadXYZ(Hashtable args, ref Vector3 to)
    {
        if (args.Contains("x")) to.x = (float)args["x"];
        if (args.Contains("y")) to.y = (float)args["y"];
        if (args.Contains("z")) to.z = (float)args["z"];
    }

    // ---------------- running ----------------

    void Start() { Begin(); }

    void Begin()
    {
        if (begun) return;
        begun = true;
        if (!launched) { Dispose(); return; } // a copy made by Instantiate: its tween is not carried over
        if (delay <= 0f && !disposed) TweenStart();
    }

    void Update()
    {
        if (disposed || isPaused) return;
        float now = Time.realtimeSinceStartup;
        float dt = useRealTime ? now - lastRealTime : Time.deltaTime;
        lastRealTime = now;
        if (!begun) { Begin(); if (!waiting) dt = 0f; }
        if (waiting)
        {
            delayLeft -= dt;
            if (delayLeft <= 0f) TweenStart();
            return;
        }
        if (!isRunning) return;
        if (percentage < 1f) TweenUpdate(dt);
        else TweenComplete();
    }

    void TweenStart()
    {
        waiting = false;
        CallBack("onstart");
        if (disposed) return;
        ConflictCheck();
        if (disposed) return;
        GenerateTargets();
        if (disposed) return;
        if (args.Contains("speed"))
        {
            float distance = type == "value" && method == "float" ? Math.Abs(c[1].r - c[0].r) : Vector3.Distance(v[0], v[1]);
            time = distance / (float)args["speed"];
        }
        isRunning = true;
    }

    void TweenUpdate(float dt)
    {
        Apply();
        CallBack("onupdate");
        runningTime += dt;
        percentage = runningTime / time;
    }

    void TweenComplete()
    {
        isRunning = false;
        percentage = percentage > 0.5f ? 1f : 0f;
        Apply();
        if (type == "value") CallBack("onupdate");
        // A looptype argument is never read, so every tween is disposed here after one run. iTween
        // instead restarts a loop or pingpong tween and keeps its component.
        Dispose();
        CallBack("oncomplete");
    }

    void Dispose()
    {
        disposed = true;
        isRunning = false;
        waiting = false;
        Destroy(this);
    }

    // A newly started tween replaces a running one of the same kind; an identical one is dropped instead.
    void ConflictCheck()
    {
        foreach (iTween item in Tweens(gameObject))
        {
            if (item.type == "value") return;
            if (item == this || !item.isRunning || item.type != type) continue;
            if (item.method != method) return;
            if (item.args.Count != args.Count) { item.Dispose(); return; }
            foreach (DictionaryEntry e in args)
            {
                if (!item.args.Contains(e.Key) || (!Equals(item.args[e.Key], e.Value) && (string)e.Key != "id"))
                {
                    item.Dispose();
                    return;
                }
            }
            Dispose();
            return;
        }
    }

    void CallBack(string kind)
    {
        if (!args.Contains(kind)) return;
        object name = args[kind];
        if (!(name is string method))
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            Dispose();
            return;
        }
        GameObject target = args.Contains(kind + "target") ? args[kind + "target"] as GameObject : gameObject;
        if (target == null) return;
        if (args.Contains(kind + "params")) target.SendMessage(method, args[kind + "params"], SendMessageOptions.DontRequireReceiver);
        else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
    }

    void GenerateTargets()
    {
        Transform t = transform;
        switch (type + method)
        {
            // Only position, or x, y and z, set the end point. This stub ignores iTween's path,
            // orienttopath and looktarget arguments, whereas iTween follows a path curve and turns
            // the object along it or toward a target.
            case "moveto":
                v[0] = v[1] = isLocal ? t.localPosition : t.position;
                if (args.Contains("position"))
                {
                    if (args["position"] is Transform pt) v[1] = pt.position;
                    else if (args["position"] is Vector3 p) v[1] = p;
                }
                else ReadXYZ(args, ref v[1]);
                break;
            case "scaleto":
                v[0] = v[1] = t.localScale;
                if (args.Contains("scale"))
                {
                    if (args["scale"] is Transform st) v[1] = st.localScale;
                    else if (args["scale"] is Vector3 s) v[1] = s;
                }
                else ReadXYZ(args, ref v[1]);
                break;
            case "rotateto":
                v[0] = v[1] = isLocal ? t.localEulerAngles : t.eulerAngles;
                if (args.Contains("rotation"))
                {
                    if (args["rotation"] is Transform rt) v[1] = rt.eulerAngles;
                    else if (args["rotation"] is Vector3 r) v[1] = r;
                }
                else ReadXYZ(args, ref v[1]);
                v[1] = new Vector3(Clerp(v[0].x, v[1].x, 1f), Clerp(v[0].y, v[1].y, 1f), Clerp(v[0].z, v[1].z, 1f));
                break;
            case "rotateby":
                v[0] = v[1] = v[3] = t.eulerAngles;
                if (args.Contains("amount")) v[1] += (Vector3)args["amount"] * 360f;
                else
                {
                    if (args.Contains("x")) v[1].x += 360f * (float)args["x"];
                    if (args.Contains("y")) v[1].y += 360f * (float)args["y"];
                    if (args.Contains("z")) v[1].z += 360f * (float)args["z"];
                }
                break;
            case "punchposition":
            case "punchrotation":
            case "punchscale":
                v[0] = method == "position" ? t.position : method == "rotation" ? t.eulerAngles : t.localScale;
                v[1] = v[2] = v[3] = Vector3.zero;
                if (args.Contains("amount")) v[1] = (Vector3)args["amount"];
                else ReadXYZ(args, ref v[1]);
                break;
            case "valuefloat":
                c[0].r = (float)args["from"]; c[1].r = Convert.ToSingle(args["to"]);
                break;
            case "valuevector3":
                v[0] = (Vector3)args["from"]; v[1] = (Vector3)args["to"];
                break;
            case "valuevector2":
                v[0] = (Vector2)args["from"]; v[1] = (Vector2)args["to"];
                break;
            case "valuecolor":
                c[0] = (Color)args["from"]; c[1] = (Color)args["to"];
                break;
            case "audioto":
                audioSource = args.Contains("audiosource") ? args["audiosource"] as AudioSource : GetComponent<AudioSource>();
                if (audioSource == null) { Debug.LogError("iTween Error: AudioTo requires an AudioSource."); Dispose(); return; }
                v[0] = v[1] = new Vector3(audioSource.volume, audioSource.pitch, 0f);
                if (args.Contains("volume")) v[1].x = (float)args["volume"];
                if (args.Contains("pitch")) v[1].y = (float)args["pitch"];
                break;
        }
    }

    Vector3 EaseV(Vector3 a, Vector3 b, float p) { return new Vector3(Ease(a.x, b.x, p), Ease(a.y, b.y, p), Ease(a.z, b.z, p)); }

    void Apply()
    {
        Transform t = transform;
        float p = percentage;
        switch (type + method)
        {
            case "moveto":
            {
                Vector3 pos = p == 1f ? v[1] : EaseV(v[0], v[1], p);
                if (isLocal) t.localPosition = pos; else t.position = pos;
                break;
            }
            case "scaleto":
                t.localScale = p == 1f ? v[1] : EaseV(v[0], v[1], p);
                break;
            case "rotateto":
            {
                Quaternion q = Quaternion.Euler(p == 1f ? v[1] : EaseV(v[0], v[1], p));
                if (isLocal) t.localRotation = q; else t.rotation = q;
                break;
            }
            case "rotateby":
                v[2] = EaseV(v[0], v[1], p);
                t.Rotate(v[2] - v[3], space);
                v[3] = v[2];
                break;
            case "punchposition":
            case "punchrotation":
            case "punchscale":
                v[2] = new Vector3(PunchAxis(v[1].x, p), PunchAxis(v[1].y, p), PunchAxis(v[1].z, p));
                if (method == "position") t.Translate(v[2] - v[3], space);
                else if (method == "rotation") t.Rotate(v[2] - v[3], space);
                else t.localScale = v[0] + v[2];
                v[3] = v[2];
                break;
            case "valuefloat":
                args["onupdateparams"] = Ease(c[0].r, c[1].r, p);
                break;
            case "valuevector3":
                args["onupdateparams"] = EaseV(v[0], v[1], p);
                break;
            case "valuevector2":
                args["onupdateparams"] = new Vector2(Ease(v[0].x, v[1].x, p), Ease(v[0].y, v[1].y, p));
                break;
            case "valuecolor":
                args["onupdateparams"] = new Color(Ease(c[0].r, c[1].r, p), Ease(c[0].g, c[1].g, p), Ease(c[0].b, c[1].b, p), Ease(c[0].a, c[1].a, p));
                break;
            case "audioto":
                if (audioSource == null) break;
                audioSource.volume = p == 1f ? v[1].x : Ease(v[0].x, v[1].x, p);
                audioSource.pitch = p == 1f ? v[1].y : Ease(v[0].y, v[1].y, p);
                break;
        }
    }

    // ---------------- curves (iTween's equations) ----------------

    float Ease(float start, float end, float value)
    {
        switch (ease)
        {
            case "linear": return Mathf.Lerp(start, end, value);
            case "spring":
                value = Mathf.Clamp01(value);
                value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + (1.2f * (1f - value)));
                return start + (end - start) * value;
            case "easeincubic": end -= start; return end * value * value * value + start;
            case "easeoutcubic": value--; end -= start; return end * (value * value * value + 1) + start;
            case "easeinoutcubic":
                value /= .5f; end -= start;
                if (value < 1) return end * 0.5f * value * value * value + start;
                value -= 2; return end * 0.5f * (value * value * value + 2) + start;
            case "easeinoutexpo":
                value /= .5f; end -= start;
                if (value < 1) return end * 0.5f * Mathf.Pow(2, 10 * (value - 1)) + start;
                value--; return end * 0.5f * (-Mathf.Pow(2, -10 * value) + 2) + start;
            // Only linear, spring, the three cubic curves and easeinoutexpo have their own cases.
            // Every other name lands here without a warning and runs as easeoutexpo, including
            // iTween eases such as easeinquad or easeoutbounce. iTween has those curves, and it
            // warns and uses its default only for names it does not know.
            default: // easeoutexpo, iTween's default
                end -= start; return end * (-Mathf.Pow(2, -10 * value) + 1) + start;
        }
    }

    // Decaying oscillation of the given amplitude, 0 at both ends.
    static float PunchAxis(float amplitude, float value)
    {
        if (amplitude == 0f || value <= 0f || value >= 1f) return 0f;
        float a = Mathf.Abs(amplitude), period = 0.3f;
        float r = a * Mathf.Pow(2, -10 * value) * Mathf.Sin(value * (2 * Mathf.PI) / period);
        return amplitude > 0f ? r : -r;
    }

    // Angle interpolation along the shorter way round.
    static float Clerp(float start, float end, float value)
    {
        const float half = 180f;
        if ((end - start) < -half) return start + ((360f - start) + end) * value;
        if ((end - start) > half) return start - ((360f - end) + start) * value;
        return start + (end - start) * value;
    }
}
