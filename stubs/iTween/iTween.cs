// Stand-in for iTween (outside tweening library, not available here): a component added to the target that tweens it over the engine's frames, then sends "oncomplete" by name.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeOutCubic,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeOutElastic
    }

    // Tweens of one kind (the first word) on one object replace each other when the newer one starts.
    private enum Mode
    {
        MoveTo,
        MoveBy,
        ScaleTo,
        RotateBy,
        ValueTo,
        ColorTo,
        ColorFrom,
        Shake
    }

    private Mode m_mode;
    private Hashtable m_args;
    private Easer m_ease;
    private float m_delay;
    private float m_duration;
    private float m_elapsed;
    private bool m_started;
    private bool m_stopped;
    private bool m_local;

    private Vector3 m_from;
    private Vector3 m_to;
    private Vector3 m_applied;
    private object m_valueFrom;
    private object m_valueTo;
    private SpriteRenderer[] m_renderers;
    private Color[] m_colorsFrom;
    private Color[] m_colorsTo;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    /// <summary>
    /// Moves to "x"/"y"/"z" (the axes not given stay), in world space unless "islocal".
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Mode.MoveTo); }

    /// <summary>
    /// Moves by "x"/"y"/"z" along the object's own axes.
    /// </summary>
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Mode.MoveBy); }

    public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, Mode.MoveBy); }

    /// <summary>
    /// Scales the local scale to "scale", or to "x"/"y"/"z" (the axes not given stay).
    /// </summary>
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Mode.ScaleTo); }

    /// <summary>
    /// Turns by the Euler angles in "amount" about the object's own axes.
    /// </summary>
    public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, Mode.RotateBy); }

    /// <summary>
    /// Runs a float, Color, Vector2 or Vector3 from "from" to "to" and sends each step to "onupdate".
    /// </summary>
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Mode.ValueTo); }

    /// <summary>
    /// Fades the sprites of the object and its children to "color", or to their colour with "r"/"g"/"b"/"a" replaced.
    /// </summary>
    public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, Mode.ColorTo); }

    /// <summary>
    /// Sets the sprites to "color" (or "r"/"g"/"b"/"a") and fades them back to the colour they had.
    /// </summary>
    public static void ColorFrom(GameObject target, Hashtable args) { Launch(target, args, Mode.ColorFrom); }

    /// <summary>
    /// Shakes the object about its position, by up to amount along its own axes, dying down over time.
    /// </summary>
    public static void ShakePosition(GameObject target, Vector3 amount, float time)
    {
        Launch(target, Hash("amount", amount, "time", time), Mode.Shake);
    }

    /// <summary>
    /// Stops every tween on the object where it is, without callbacks.
    /// </summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Dispose();
        }
    }

    private static void Launch(GameObject target, Hashtable args, Mode mode)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.m_mode = mode;
        tween.m_args = args;
        tween.m_delay = GetFloat(args, "delay", 0f);
        tween.m_ease = CurveOf(args["easetype"]);
        tween.m_local = args["islocal"] is bool && (bool)args["islocal"];
    }

    private void Update()
    {
        if (m_stopped)
        {
            return;
        }

        bool unscaled = m_args["ignoretimescale"] is bool && (bool)m_args["ignoretimescale"];
        float deltaTime = unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!m_started)
        {
            if (m_delay > 0f)
            {
                m_delay -= deltaTime;
                if (m_delay > 0f)
                {
                    return;
                }
            }
            Begin();
        }

        m_elapsed += deltaTime;
        float percentage = m_duration > 0f ? Mathf.Clamp01(m_elapsed / m_duration) : 1f;
        Apply(percentage >= 1f ? 1f : m_ease(percentage));

        if (percentage >= 1f)
        {
            Dispose();
            Send("oncomplete", m_args["oncompleteparams"]);
        }
    }

    // Takes the start values when the delay is over, as the object stands then.
    private void Begin()
    {
        m_started = true;
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other.m_started && !other.m_stopped && Kind(other.m_mode) == Kind(m_mode))
            {
                other.Dispose();
            }
        }

        switch (m_mode)
        {
            case Mode.MoveTo:
                m_from = m_local ? transform.localPosition : transform.position;
                m_to = Axes(m_from);
                break;
            case Mode.MoveBy:
            case Mode.RotateBy:
            case Mode.Shake:
                m_from = transform.position;
                m_to = m_args["amount"] is Vector3 ? (Vector3)m_args["amount"] : Axes(Vector3.zero);
                m_applied = Vector3.zero;
                break;
            case Mode.ScaleTo:
                m_from = transform.localScale;
                m_to = m_args["scale"] is Vector3 ? (Vector3)m_args["scale"] : Axes(m_from);
                break;
            case Mode.ValueTo:
                m_valueFrom = m_args["from"];
                m_valueTo = m_args["to"];
                break;
            case Mode.ColorTo:
            case Mode.ColorFrom:
                m_renderers = GetComponentsInChildren<SpriteRenderer>();
                m_colorsFrom = new Color[m_renderers.Length];
                m_colorsTo = new Color[m_renderers.Length];
                for (int i = 0; i < m_renderers.Length; i++)
                {
                    Color current = m_renderers[i].color;
                    Color given = m_args["color"] is Color ? (Color)m_args["color"] : current;
                    given = new Color(GetFloat(m_args, "r", given.r), GetFloat(m_args, "g", given.g),
                                      GetFloat(m_args, "b", given.b), GetFloat(m_args, "a", given.a));
                    m_colorsFrom[i] = m_mode == Mode.ColorTo ? current : given;
                    m_colorsTo[i] = m_mode == Mode.ColorTo ? given : current;
                }
                break;
        }

        // "speed" is units per second over the straight distance; otherwise "time", one second when not given.
        float speed = GetFloat(m_args, "speed", 0f);
        if (speed > 0f && m_mode != Mode.ValueTo && m_mode != Mode.ColorTo && m_mode != Mode.ColorFrom)
        {
            Vector3 start = m_mode == Mode.MoveTo || m_mode == Mode.ScaleTo ? m_from : Vector3.zero;
            m_duration = Vector3.Distance(start, m_to) / speed;
        }
        else
        {
            m_duration = GetFloat(m_args, "time", 1f);
        }

        Send("onstart", m_args["onstartparams"]);
    }

    private void Apply(float eased)
    {
        switch (m_mode)
        {
            case Mode.MoveTo:
                Vector3 position = m_from + (m_to - m_from) * eased;
                if (m_local)
                {
                    transform.localPosition = position;
                }
                else
                {
                    transform.position = position;
                }
                break;
            case Mode.MoveBy:
                transform.Translate(m_to * eased - m_applied);
                m_applied = m_to * eased;
                break;
            case Mode.RotateBy:
                transform.Rotate(m_to * eased - m_applied);
                m_applied = m_to * eased;
                break;
            case Mode.ScaleTo:
                transform.localScale = m_from + (m_to - m_from) * eased;
                break;
            case Mode.ValueTo:
                Send("onupdate", Value(eased));
                break;
            case Mode.ColorTo:
            case Mode.ColorFrom:
                for (int i = 0; i < m_renderers.Length; i++)
                {
                    if (m_renderers[i] != null)
                    {
                        m_renderers[i].color = Mix(m_colorsFrom[i], m_colorsTo[i], eased);
                    }
                }
                break;
            case Mode.Shake:
                // Linear fade-out of the shake whatever the curve; back at rest when done.
                float left = 1f - Mathf.Clamp01(m_duration > 0f ? m_elapsed / m_duration : 1f);
                Vector3 offset = new Vector3(UnityEngine.Random.Range(-m_to.x, m_to.x), UnityEngine.Random.Range(-m_to.y, m_to.y),
                                             UnityEngine.Random.Range(-m_to.z, m_to.z)) * left;
                transform.position = m_from + transform.TransformDirection(offset);
                break;
        }
    }

    private object Value(float eased)
    {
        if (m_valueFrom is Color)
        {
            return Mix((Color)m_valueFrom, (Color)m_valueTo, eased);
        }
        if (m_valueFrom is Vector3)
        {
            return (Vector3)m_valueFrom + ((Vector3)m_valueTo - (Vector3)m_valueFrom) * eased;
        }
        if (m_valueFrom is Vector2)
        {
            return (Vector2)m_valueFrom + ((Vector2)m_valueTo - (Vector2)m_valueFrom) * eased;
        }
        float from = Convert.ToSingle(m_valueFrom);
        return from + (Convert.ToSingle(m_valueTo) - from) * eased;
    }

    // Calls the method named by args[callback] on args[callback + "target"] (this object when not given).
    private void Send(string callback, object parameter)
    {
        string method = m_args[callback] as string;
        if (string.IsNullOrEmpty(method))
        {
            return;
        }
        GameObject target = m_args[callback + "target"] as GameObject;
        if (target == null)
        {
            target = gameObject;
        }
        target.SendMessage(method, parameter, SendMessageOptions.DontRequireReceiver);
    }

    private void Dispose()
    {
        m_stopped = true;
        Destroy(this);
    }

    private Vector3 Axes(Vector3 value)
    {
        return new Vector3(GetFloat(m_args, "x", value.x), GetFloat(m_args, "y", value.y), GetFloat(m_args, "z", value.z));
    }

    private static float GetFloat(Hashtable args, string key, float fallback)
    {
        return args[key] != null ? Convert.ToSingle(args[key]) : fallback;
    }

    private static Color Mix(Color from, Color to, float eased)
    {
        return new Color(from.r + (to.r - from.r) * eased, from.g + (to.g - from.g) * eased,
                         from.b + (to.b - from.b) * eased, from.a + (to.a - from.a) * eased);
    }

    private static string Kind(Mode mode)
    {
        switch (mode)
        {
            case Mode.MoveTo:
            case Mode.MoveBy:    return "move";
            case Mode.ColorTo:
            case Mode.ColorFrom: return "color";
            default:             return mode.ToString();
        }
    }

    // iTween's curves map onto the shared EaseType curves; with no "easetype" the curve is easeOutExpo.
    private static Easer CurveOf(object easeType)
    {
        if (!(easeType is EaseType))
        {
            return Ease.FromType(global::EaseType.ExpoOut);
        }
        switch ((EaseType)easeType)
        {
            case EaseType.easeOutQuad:    return Ease.FromType(global::EaseType.QuadOut);
            case EaseType.easeOutCubic:   return Ease.FromType(global::EaseType.CubeOut);
            case EaseType.easeInBack:     return Ease.FromType(global::EaseType.BackIn);
            case EaseType.easeOutBack:    return Ease.FromType(global::EaseType.BackOut);
            case EaseType.easeInOutBack:  return Ease.FromType(global::EaseType.BackInOut);
            case EaseType.easeOutElastic: return Ease.FromType(global::EaseType.ElasticOut);
            default:                      return Ease.FromType(global::EaseType.Linear);
        }
    }
}
