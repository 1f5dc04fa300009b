// Stand-in for iTween: MoveTo/ScaleTo add an iTween component to the object that, after "delay", moves its
// position (world, or local with "islocal") or local scale to the target over "time" (or at "speed"), eased by
// "easetype", in game or real ("ignoretimescale") time, then sends "oncomplete" (with "oncompleteparams") to
// "oncompletetarget" (default: the object) and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    /// <summary>
    /// Only five ease types are defined here, while iTween's own EaseType also has many more, such
    /// as easeInQuad, easeInOutSine, spring and punch. A name outside these five, given as a string
    /// in "easetype", makes the Enum.Parse call in Launch throw, and any curve other than the first
    /// four is eased linearly by the default branch of Ease.
    /// </summary>
    public enum EaseType { easeOutExpo, linear, easeOutCirc, easeOutBack, easeInOutBounce }

    Hashtable args;
    bool isScale, isLocal, ignoreTimeScale, running;
    float time = 1f, delay, waited, elapsed;
    EaseType easeType = EaseType.easeOutExpo;
    Vector3 from, to;

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, false); }

    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, true); }

    static void Launch(GameObject target, Hashtable args, bool isScale)
    {
        Hashtable a = new Hashtable();
        foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
        iTween tween = target.AddComponent<iTween>();
        tween.args = a;
        tween.isScale = isScale;
        tween.isLocal = a["islocal"] is bool l && l;
        tween.ignoreTimeScale = a["ignoretimescale"] is bool i && i;
        if (a.Contains("time")) tween.time = Convert.ToSingle(a["time"]);
        if (a.Contains("delay")) tween.delay = Convert.ToSingle(a["delay"]);
        object ease = a["easetype"];
        if (ease is EaseType et) tween.easeType = et;
        else if (ease is string s) tween.easeType = (EaseType)Enum.Parse(typeof(EaseType), s, true);
    }

    Vector3 Value
    {
        get { return isScale ? transform.localScale : isLocal ? transform.localPosition : transform.position; }
        set
        {
            if (isScale) transform.localScale = value;
            else if (isLocal) transform.localPosition = value;
            else transform.position = value;
        }
    }

    protected virtual void Start()
    {
        if (delay <= 0f) Begin();
    }

    /// <summary>Starts from the current value; the target is "position"/"scale", else the current value with x/y/z.</summary>
    void Begin()
    {
        running = true;
        from = to = Value;
        object whole = args[isScale ? "scale" : "position"];
        if (whole is Vector3 v) to = v;
        else
        {
            if (args.Contains("x")) to.x = Convert.ToSingle(args["x"]);
            if (args.Contains("y")) to.y = Convert.ToSingle(args["y"]);
            if (args.Contains("z")) to.z = Convert.ToSingle(args["z"]);
        }
        if (args.Contains("speed")) time = Vector3.Distance(from, to) / Convert.ToSingle(args["speed"]);
        // A newer tween of the same kind on the object takes over from an older one.
        foreach (iTween other in GetComponents<iTween>())
            if (other != this && other.running && other.isScale == isScale) Destroy(other);
    }

    protected virtual void Update()
    {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!running)
        {
            waited += dt;
            if (waited >= delay) Begin();
            return;
        }
        elapsed += dt;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        float e = Ease(easeType, t);
        Value = from + (to - from) * e;
        if (t < 1f) return;

        running = false;
        if (args["oncomplete"] is string method)
        {
            GameObject receiver = args["oncompletetarget"] as GameObject;
            if (receiver == null) receiver = gameObject;
            receiver.SendMessage(method, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
        }
        Destroy(this);
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case EaseType.easeOutBack: { const float s = 1.70158f; t -= 1f; return t * t * ((s + 1f) * t + s) + 1f; }
            case EaseType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) * 0.5f : BounceOut(2f * t - 1f) * 0.5f + 0.5f;
            default: return t;
        }
    }

    static float BounceOut(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
