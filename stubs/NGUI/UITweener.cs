// Stand-in for NGUI (UITweener, TweenPosition, TweenScale, TweenRotation, TweenAlpha, TweenColor): a tween moves
// its value from `from` to `to` over `duration` (after `delay`), eased by `method`, one step per frame in game
// or real time; Once stops at the end (disables itself), PingPong turns back.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, BounceIn = 4 }
    /// <summary>
    /// Only some of NGUI's values are defined here: Method lacks EaseIn, EaseOut, EaseInOut and
    /// BounceOut, and Style lacks Loop. The kept values keep NGUI's numbers, so a BounceIn of 4 or
    /// a PingPong of 2 set from outside still matches.
    /// </summary>
    public enum Style { Once, PingPong = 2 }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay = 0f;
    public float duration = 1f;

    bool mStarted;
    float mStartTime;
    float mFactor;
    float mDir = 1f;

    float amountPerDelta { get { return (duration > 0f ? 1f / duration : 1000f) * mDir; } }

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        float time = ignoreTimeScale ? RealTime.time : Time.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime) return;

        mFactor += amountPerDelta * delta;
        if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 1f - (mFactor - Mathf.Floor(mFactor)); mDir = -1f; }
            else if (mFactor < 0f) { mFactor = -mFactor; mFactor -= Mathf.Floor(mFactor); mDir = 1f; }
        }

        // When a Once run ends, this stub only samples the end value and disables itself. NGUI's
        // UITweener also calls its onFinished delegates and event receiver at this point, and this
        // stub has neither.
        if (style == Style.Once && (mDir > 0f ? mFactor >= 1f : mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    /// <summary>Applies the value at the given factor, eased by method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        // The eased factor goes straight to OnUpdate. NGUI's Sample also runs the factor through
        // the tween's animationCurve, which this stub does not have.
        float t = Mathf.Clamp01(factor);
        switch (method)
        {
            case Method.BounceIn: t = Bounce(t); break;
        }
        OnUpdate(t, isFinished);
    }

    static float Bounce(float t)
    {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play() { Play(true); }

    public void Play(bool forward)
    {
        mDir = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward() { Play(true); }
    public void PlayReverse() { Play(false); }

    /// <summary>Back to the start of the current direction (from when forward, to when reversed), delay again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDir < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    /// <summary>Gets or adds T on go and starts it forward, Once, over duration.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.mDir = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }

    /// <summary>A zero duration ends the tween at once, at its target.</summary>
    protected void FinishIfInstant()
    {
        if (duration > 0f) return;
        Sample(1f, true);
        enabled = false;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

    protected override void OnUpdate(float f, bool isFinished) { value = from * (1f - f) + to * f; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float f, bool isFinished) { value = from * (1f - f) + to * f; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        comp.FinishIfInstant();
        return comp;
    }
}

public class TweenRotation : UITweener
{
    /// <summary>Euler angles.</summary>
    public Vector3 from;
    public Vector3 to;

    public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

    protected override void OnUpdate(float f, bool isFinished) { value = Quaternion.Euler(from * (1f - f) + to * f); }
}

/// <summary>Fades the UIRect (widget or panel) on the object, else its renderer's material, else a UIRect below it.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;
    float mAlpha = 1f;

    public float value
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            if (rect != null) return rect.alpha;
            Material mat = TweenColor.RendererMaterial(gameObject);
            if (mat != null) return mat.color.a;
            rect = GetComponentInChildren<UIRect>();
            return rect != null ? rect.alpha : mAlpha;
        }
        set
        {
            mAlpha = value;
            UIRect rect = GetComponent<UIRect>();
            if (rect != null) { rect.alpha = value; return; }
            Material mat = TweenColor.RendererMaterial(gameObject);
            if (mat != null) { Color c = mat.color; c.a = value; mat.color = c; return; }
            rect = GetComponentInChildren<UIRect>();
            if (rect != null) rect.alpha = value;
        }
    }

    protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.FinishIfInstant();
        return comp;
    }
}

/// <summary>Tints the UIWidget on the object, else its renderer's material, else a UIWidget below it.</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;
    Color mColor = Color.white;

    internal static Material RendererMaterial(GameObject go)
    {
        Renderer r = go.GetComponent<Renderer>();
        return r != null ? r.material : null;
    }

    public Color value
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) return w.color;
            Material mat = RendererMaterial(gameObject);
            if (mat != null) return mat.color;
            w = GetComponentInChildren<UIWidget>();
            return w != null ? w.color : mColor;
        }
        set
        {
            mColor = value;
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) { w.color = value; return; }
            Material mat = RendererMaterial(gameObject);
            if (mat != null) { mat.color = value; return; }
            w = GetComponentInChildren<UIWidget>();
            if (w != null) w.color = value;
        }
    }

    protected override void OnUpdate(float f, bool isFinished) { value = from * (1f - f) + to * f; }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        comp.FinishIfInstant();
        return comp;
    }
}
