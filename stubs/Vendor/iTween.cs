// Stand-in for the iTween tweening library (vendor code, not shipped): Hashtable-driven tweens run by an iTween component.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    // Numbered as in iTween, so a default (0) inspector field means easeInQuad there too.
    public enum EaseType
    {
        easeInQuad = 0, easeOutQuad = 1, easeInOutQuad = 2, easeInCubic = 3, easeOutCubic = 4, easeInOutCubic = 5,
        easeOutQuint = 10, easeOutExpo = 16, linear = 21, easeInBack = 26, easeOutBack = 27
    }

    public enum LoopType { none, loop, pingPong }

    const EaseType DefaultEase = EaseType.easeOutExpo;
    static readonly List<iTween> m_Tweens = new List<iTween>();

    Hashtable m_Args;
    string m_Type, m_Method;
    float m_Time, m_Delay, m_Waited, m_Elapsed;
    EaseType m_Ease;
    LoopType m_Loop;
    Space m_Space;
    bool m_IsLocal, m_RealTime, m_Started, m_Running, m_Looped, m_Reverse, m_Stopped;
    Vector3 m_From, m_To, m_Last;
    Color m_FromColor, m_ToColor;
    Vector3[] m_Path;
    object m_Value;

    // ---- public API used by the game ----

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable hash = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
        {
            hash.Add(args[i], args[i + 1]);
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ScaleBy(GameObject target, Hashtable args) { Launch(target, args, "scale", "by"); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
    public static void RotateTo(GameObject target, Vector3 rotation, float time) { RotateTo(target, Hash("rotation", rotation, "time", time)); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, "punch", "scale"); }

    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), "shake", "position");
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Hashtable clean = Clean(args);
        if (!clean.ContainsKey("onupdate") || !clean.ContainsKey("from") || !clean.ContainsKey("to"))
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        object from = clean["from"];
        // Only float, Vector3 and Color are recognised here. iTween's ValueTo also accepts Vector2
        // and Rect, but in this stub those fall through to the error below.
        string method = from is float ? "float" : from is Vector3 ? "vector3" : from is Color ? "color" : null;
        if (method == null || from.GetType() != clean["to"].GetType())
        {
            Debug.LogError("iTween Error: ValueTo() 'from' and 'to' must be matching float, Vector3 or Color values.");
            return;
        }
        Create(target, clean, "value", method);
    }

    /// Stops every tween in the scene (no callbacks).
    public static void Stop()
    {
        foreach (iTween tween in Live())
        {
            tween.Dispose();
        }
    }

    public static void Stop(GameObject target)
    {
        if ((object)target == null) throw new NullReferenceException();
        foreach (iTween tween in Live())
        {
            if (tween.gameObject == target) tween.Dispose();
        }
    }

    public static void Stop(GameObject target, bool includechildren)
    {
        Stop(target);
        if (!includechildren || target == null) return;
        foreach (Transform child in target.transform)
        {
            Stop(child.gameObject, true);
        }
    }

    /// Stops the target's tweens whose kind (type + method, e.g. "moveto", "scale", "value") starts with type.
    public static void Stop(GameObject target, string type)
    {
        if ((object)target == null) throw new NullReferenceException();
        foreach (iTween tween in Live())
        {
            if (tween.gameObject == target && (tween.m_Type + tween.m_Method).StartsWith(type, StringComparison.OrdinalIgnoreCase))
            {
                tween.Dispose();
            }
        }
    }

    // ---- launching ----

    static void Launch(GameObject target, Hashtable args, string type, string method)
    {
        Create(target, Clean(args), type, method);
    }

    static void Create(GameObject target, Hashtable args, string type, string method)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.Setup(args, type, method);
        if (!m_Tweens.Contains(tween)) m_Tweens.Add(tween);
    }

    // A private copy with lower-case keys and int/double values turned into floats (iTween does the same,
    // so callback params given as int arrive as float).
    static Hashtable Clean(Hashtable args)
    {
        Hashtable clean = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int i) value = (float)i;
            else if (value is double d) value = (float)d;
            clean[entry.Key.ToString().ToLowerInvariant()] = value;
        }
        return clean;
    }

    static List<iTween> Live()
    {
        m_Tweens.RemoveAll(t => t == null);
        return m_Tweens.FindAll(t => !t.m_Stopped);
    }

    void Setup(Hashtable args, string type, string method)
    {
        m_Args = args;
        m_Type = type;
        m_Method = method;
        m_Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        m_Delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        m_Ease = ReadEnum("easetype", DefaultEase);
        m_Loop = ReadEnum("looptype", LoopType.none);
        m_Space = args.ContainsKey("space") ? (Space)args["space"] : Space.Self;
        m_IsLocal = args.ContainsKey("islocal") && (bool)args["islocal"];
        m_RealTime = args.ContainsKey("ignoretimescale") && (bool)args["ignoretimescale"];
    }

    T ReadEnum<T>(string key, T fallback) where T : struct
    {
        if (!m_Args.ContainsKey(key)) return fallback;
        object value = m_Args[key];
        if (value is T typed) return typed;
        if (value is string name && Enum.TryParse(name, true, out T parsed)) return parsed;
        Debug.LogWarning("iTween: Unsupported " + key + " supplied! Default will be used.");
        return fallback;
    }

    // ---- running ----

    void Awake()
    {
        if (!m_Tweens.Contains(this)) m_Tweens.Add(this);
    }

    void Start()
    {
        m_Started = true;
        if (m_Delay <= 0f && !m_Stopped) Begin();
    }

    void Update()
    {
        if (!m_Started || m_Stopped) return;
        float dt = m_RealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_Running)
        {
            m_Waited += dt;
            if (m_Waited < m_Delay) return;
            dt = m_Waited - m_Delay;
            m_Waited = 0f;
            Begin();
            if (m_Stopped) return;
        }
        m_Elapsed += dt;
        float percent = m_Time > 0f ? m_Elapsed / m_Time : 1f;
        bool done = percent >= 1f;
        Apply(done ? (m_Reverse ? 0f : 1f) : (m_Reverse ? 1f - percent : percent));
        CallBack("onupdate");
        if (done && !m_Stopped) Complete();
    }

    void OnDestroy()
    {
        m_Tweens.Remove(this);
    }

    void Begin()
    {
        m_Running = true;
        CallBack("onstart");
        if (m_Looped || m_Stopped) return;
        ConflictCheck();
        if (!m_Stopped) Capture();
    }

    void Complete()
    {
        m_Elapsed = 0f;
        if (m_Loop == LoopType.none)
        {
            Dispose();
        }
        else
        {
            if (m_Loop == LoopType.loop) Apply(0f);
            else m_Reverse = !m_Reverse;
            m_Looped = true;
            m_Running = false;
            if (m_Delay <= 0f) Begin();
        }
        CallBack("oncomplete");
    }

    void Dispose()
    {
        m_Stopped = true;
        m_Running = false;
        m_Tweens.Remove(this);
        Destroy(this);
    }

    // A running tween of the same kind on this object is replaced; an identical one makes this one drop out.
    void ConflictCheck()
    {
        if (m_Type == "value") return;
        foreach (iTween other in Live())
        {
            if (other == this || other.gameObject != gameObject || !other.m_Running) continue;
            if (other.m_Type != m_Type || other.m_Method != m_Method) continue;
            if (SameArgs(other.m_Args, m_Args))
            {
                Dispose();
                return;
            }
            other.Dispose();
        }
    }

    static bool SameArgs(Hashtable a, Hashtable b)
    {
        if (a.Count != b.Count) return false;
        foreach (DictionaryEntry entry in b)
        {
            if (!a.ContainsKey(entry.Key) || !Equals(a[entry.Key], entry.Value)) return false;
        }
        return true;
    }

    void CallBack(string kind)
    {
        if (!m_Args.ContainsKey(kind)) return;
        object name = m_Args[kind];
        GameObject target = m_Args.ContainsKey(kind + "target") ? (GameObject)m_Args[kind + "target"] : gameObject;
        object param = kind == "onupdate" && m_Type == "value" ? m_Value : m_Args[kind + "params"];
        if (name is string method)
        {
            target.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            Dispose();
        }
    }

    // ---- start and end values (taken when the tween starts, after its delay) ----

    void Capture()
    {
        Transform t = transform;
        switch (m_Type + m_Method)
        {
            case "moveto":
                if (m_Args.ContainsKey("path"))
                {
                    CapturePath();
                    return;
                }
                m_From = m_IsLocal ? t.localPosition : t.position;
                m_To = m_Args.ContainsKey("position") ? (Vector3)m_Args["position"] : Components(m_From);
                break;
            case "moveby":
                m_From = m_Last = Vector3.zero;
                m_To = m_Args.ContainsKey("amount") ? (Vector3)m_Args["amount"] : Components(Vector3.zero);
                break;
            case "scaleto":
                m_From = t.localScale;
                m_To = m_Args.ContainsKey("scale") ? (Vector3)m_Args["scale"] : Components(m_From);
                break;
            case "scaleby":
                m_From = t.localScale;
                Vector3 factor = m_Args.ContainsKey("amount") ? (Vector3)m_Args["amount"] : Components(Vector3.one);
                m_To = Vector3.Scale(m_From, factor);
                break;
            case "rotateto":
                m_From = m_IsLocal ? t.localEulerAngles : t.eulerAngles;
                Vector3 to = m_Args.ContainsKey("rotation") ? (Vector3)m_Args["rotation"] : Components(m_From);
                m_To = new Vector3(Wrap(m_From.x, to.x), Wrap(m_From.y, to.y), Wrap(m_From.z, to.z));
                break;
            case "punchscale":
                m_From = t.localScale;
                m_To = m_Args.ContainsKey("amount") ? (Vector3)m_Args["amount"] : Components(Vector3.zero);
                return;
            case "shakeposition":
                m_From = m_IsLocal ? t.localPosition : t.position;
                m_To = m_Args.ContainsKey("amount") ? (Vector3)m_Args["amount"] : Components(Vector3.zero);
                return;
            case "valuefloat":
                m_From = new Vector3((float)m_Args["from"], 0f, 0f);
                m_To = new Vector3((float)m_Args["to"], 0f, 0f);
                return;
            case "valuevector3":
                m_From = (Vector3)m_Args["from"];
                m_To = (Vector3)m_Args["to"];
                return;
            case "valuecolor":
                m_FromColor = (Color)m_Args["from"];
                m_ToColor = (Color)m_Args["to"];
                return;
        }
        if (m_Args.ContainsKey("speed"))
        {
            m_Time = Mathf.Abs(Vector3.Distance(m_From, m_To) / Convert.ToSingle(m_Args["speed"]));
        }
    }

    Vector3 Components(Vector3 start)
    {
        if (m_Args.ContainsKey("x")) start.x = m_Method == "by" && m_Type == "scale" ? start.x * (float)m_Args["x"] : (float)m_Args["x"];
        if (m_Args.ContainsKey("y")) start.y = m_Method == "by" && m_Type == "scale" ? start.y * (float)m_Args["y"] : (float)m_Args["y"];
        if (m_Args.ContainsKey("z")) start.z = m_Method == "by" && m_Type == "scale" ? start.z * (float)m_Args["z"] : (float)m_Args["z"];
        return start;
    }

    // iTween's "shortest way" for angles: one wrap by 360 when the gap is over half a turn.
    static float Wrap(float start, float end)
    {
        if (end - start < -180f) return end + 360f;
        if (end - start > 180f) return end - 360f;
        return end;
    }

    // Catmull-Rom path through the given points with mirrored end control points; by default it first
    // runs from the current position to the first point ("movetopath").
    void CapturePath()
    {
        Vector3[] given = (Vector3[])m_Args["path"];
        Vector3 current = m_IsLocal ? transform.localPosition : transform.position;
        bool prepend = current != given[0] && (!m_Args.ContainsKey("movetopath") || (bool)m_Args["movetopath"]);
        List<Vector3> points = new List<Vector3>(given.Length + 3);
        points.Add(Vector3.zero);
        if (prepend) points.Add(current);
        points.AddRange(given);
        points.Add(Vector3.zero);
        int last = points.Count - 1;
        if (points[1] == points[last - 1] && last >= 4)
        {
            points[0] = points[last - 2];
            points[last] = points[2];
        }
        else
        {
            points[0] = points[1] + (points[1] - points[Math.Min(2, last - 1)]);
            points[last] = points[last - 1] + (points[last - 1] - points[Math.Max(last - 2, 1)]);
        }
        m_Path = points.ToArray();
        if (m_Args.ContainsKey("speed"))
        {
            m_Time = PathLength() / Convert.ToSingle(m_Args["speed"]);
        }
    }

    Vector3 PathPoint(float t)
    {
        int sections = m_Path.Length - 3;
        if (sections <= 0) return m_Path[1];
        t = Mathf.Clamp01(t);
        int i = Math.Min((int)Math.Floor(t * sections), sections - 1);
        float u = t * sections - i;
        Vector3 a = m_Path[i], b = m_Path[i + 1], c = m_Path[i + 2], d = m_Path[i + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    float PathLength()
    {
        int steps = Math.Max(1, (m_Path.Length - 2) * 20);
        float length = 0f;
        Vector3 previous = PathPoint(0f);
        for (int i = 1; i <= steps; i++)
        {
            Vector3 point = PathPoint((float)i / steps);
            length += Vector3.Distance(previous, point);
            previous = point;
        }
        return length;
    }

    // ---- applying a percentage ----

    void Apply(float percent)
    {
        Transform t = transform;
        float e = Ease(m_Ease, percent);
        switch (m_Type + m_Method)
        {
            case "moveto":
                Vector3 position = m_Path != null ? PathPoint(e) : Lerp(m_From, m_To, e);
                if (m_IsLocal) t.localPosition = position;
                else t.position = position;
                break;
            case "moveby":
                Vector3 offset = Lerp(m_From, m_To, e);
                Vector3 step = offset - m_Last;
                t.position += m_Space == Space.World ? step : t.rotation * step;
                m_Last = offset;
                break;
            case "scaleto":
            case "scaleby":
                t.localScale = Lerp(m_From, m_To, e);
                break;
            case "rotateto":
                Quaternion rotation = Quaternion.Euler(Lerp(m_From, m_To, e));
                if (m_IsLocal) t.localRotation = rotation;
                else t.rotation = rotation;
                break;
            case "punchscale":
                t.localScale = m_From + new Vector3(Punch(m_To.x, percent), Punch(m_To.y, percent), Punch(m_To.z, percent));
                break;
            case "shakeposition":
                float left = 1f - percent;
                Vector3 shake = new Vector3(UnityEngine.Random.Range(-m_To.x * left, m_To.x * left),
                    UnityEngine.Random.Range(-m_To.y * left, m_To.y * left), UnityEngine.Random.Range(-m_To.z * left, m_To.z * left));
                if (percent >= 1f) shake = Vector3.zero;
                if (m_IsLocal) t.localPosition = m_From + shake;
                else t.position = m_From + shake;
                break;
            case "valuefloat":
                m_Value = m_From.x + (m_To.x - m_From.x) * e;
                break;
            case "valuevector3":
                m_Value = Lerp(m_From, m_To, e);
                break;
            case "valuecolor":
                m_Value = new Color(m_FromColor.r + (m_ToColor.r - m_FromColor.r) * e, m_FromColor.g + (m_ToColor.g - m_FromColor.g) * e,
                    m_FromColor.b + (m_ToColor.b - m_FromColor.b) * e, m_FromColor.a + (m_ToColor.a - m_FromColor.a) * e);
                break;
        }
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float e)
    {
        return new Vector3(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e, a.z + (b.z - a.z) * e);
    }

    // Damped sine, zero at both ends.
    static float Punch(float amplitude, float t)
    {
        if (t <= 0f || t >= 1f) return 0f;
        return amplitude * Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * 2f * Mathf.PI / 0.3f);
    }

    static float Ease(EaseType type, float t)
    {
        const float back = 1.70158f;
        float u = t - 1f;
        switch (type)
        {
            case EaseType.linear: return t;
            case EaseType.easeInQuad: return t * t;
            case EaseType.easeOutQuad: return 1f - u * u;
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
            case EaseType.easeInCubic: return t * t * t;
            case EaseType.easeOutCubic: return u * u * u + 1f;
            case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 4f * u * u * u + 1f;
            case EaseType.easeOutQuint: return u * u * u * u * u + 1f;
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInBack: return t * t * ((back + 1f) * t - back);
            case EaseType.easeOutBack: return u * u * ((back + 1f) * u + back) + 1f;
            default: return t;
        }
    }
}
