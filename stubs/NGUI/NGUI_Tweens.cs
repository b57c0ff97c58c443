// Stand-in for NGUI: IgnoreTimeScale, UITweener, TweenAlpha, TweenColor, TweenPosition, TweenRotation, TweenScale, TweenTransform.
using System;
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
    [NonSerialized] float mRt, mLast;
    [NonSerialized] bool mStarted;
    // Time.realtimeSinceStartup when the time was last taken.
    protected float realTime { get { return mRt; } }
    protected virtual void OnEnable() { mStarted = true; mRt = mLast = Time.realtimeSinceStartup; }
    // Unscaled seconds since the last call (0 on the first call after enabling).
    protected float UpdateRealTimeDelta()
    {
        mRt = Time.realtimeSinceStartup;
        float d = mStarted ? Math.Max(0f, mRt - mLast) : 0f;
        mStarted = true;
        mLast = mRt;
        return d;
    }
}

// Runs factor 0..1 over `duration` (after `delay`) on unscaled time and applies it on Update.
public abstract class UITweener : IgnoreTimeScale
{
    public enum Style { Once, Loop, PingPong }
    public delegate void OnFinished(UITweener tween);
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay = 0f, duration = 1f;
    public GameObject eventReceiver;      // gets callWhenFinished(this) when a Once tween ends
    public string callWhenFinished;
    public OnFinished onFinished;
    [NonSerialized] float mFactor, mDir = 1f, mStart;
    [NonSerialized] bool mStarted;

    public AnimationOrTween.Direction direction { get { return mDir < 0f ? AnimationOrTween.Direction.Reverse : AnimationOrTween.Direction.Forward; } }

    protected abstract void Apply(float factor);

    protected void Update()
    {
        float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
        float now = ignoreTimeScale ? realTime : Time.time;
        if (!mStarted) { mStarted = true; mStart = now + delay; }
        if (now < mStart) return;
        mFactor += (duration > 0f ? delta / duration : 1f) * mDir;
        if (style == Style.Loop) { if (mFactor > 1f || mFactor < 0f) mFactor -= (float)Math.Floor(mFactor); }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDir = -mDir; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDir = -mDir; }
            mFactor = Math.Min(1f, Math.Max(0f, mFactor));
        }
        bool done = style == Style.Once && (mFactor > 1f || mFactor < 0f);
        mFactor = Math.Min(1f, Math.Max(0f, mFactor));
        Apply(mFactor);
        if (!done) return;
        enabled = false;                  // a callback may Play it again
        if (onFinished != null) onFinished(this);
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }

    // Back to the start of the current direction (delay counts again) and apply it.
    public void Reset() { mStarted = false; mFactor = mDir < 0f ? 1f : 0f; Apply(mFactor); }

    // Sets the direction and enables; runs on from the current factor.
    public void Play(bool forward) { mDir = forward ? 1f : -1f; enabled = true; }

    // Adds or gets T and restarts it forward as an enabled Once tween of `duration` seconds (from/to as they are).
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T c = go.GetComponent<T>();
        if ((UnityEngine.Object)c == null) c = go.AddComponent<T>();
        c.mStarted = false; c.mFactor = 0f; c.mDir = 1f; c.duration = duration; c.style = Style.Once;
        c.enabled = true;
        return c;
    }

    protected static float Lerp(float a, float b, float f) { return a + (b - a) * f; }
    protected static Color Lerp(Color a, Color b, float f) { return a * (1f - f) + b * f; }
}

public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;
    float mAlpha = 1f;
    // The widget's colour alpha when there is a UIWidget on the object.
    public float alpha
    {
        get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color.a : mAlpha; }
        set { mAlpha = value; UIWidget w = GetComponent<UIWidget>(); if (w != null) { Color c = w.color; c.a = value; w.color = c; } }
    }
    protected override void Apply(float f) { alpha = Lerp(from, to, f); }
}

public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;
    Color mColor = Color.white;
    public Color color
    {
        get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : mColor; }
        set { mColor = value; UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
    }
    protected override void Apply(float f) { color = Lerp(from, to, f); }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;
    protected override void Apply(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;   // Euler angles
    protected override void Apply(float f) { transform.localRotation = Quaternion.Lerp(Quaternion.Euler(from), Quaternion.Euler(to), f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = new Vector3(1f, 1f, 1f), to = new Vector3(1f, 1f, 1f);
    protected override void Apply(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

// World position, rotation and local scale from `from` (or where the object was at the first apply) to `to`.
public class TweenTransform : UITweener
{
    public Transform from, to;
    [NonSerialized] bool mHave;
    [NonSerialized] Vector3 mPos, mScale;
    [NonSerialized] Quaternion mRot;
    protected override void Apply(float f)
    {
        if (to == null) return;
        Transform t = transform;
        if (!mHave) { mHave = true; mPos = t.position; mRot = t.rotation; mScale = t.localScale; }
        bool hasFrom = from != null;
        t.position = Vector3.Lerp(hasFrom ? from.position : mPos, to.position, f);
        t.rotation = Quaternion.Lerp(hasFrom ? from.rotation : mRot, to.rotation, f);
        t.localScale = Vector3.Lerp(hasFrom ? from.localScale : mScale, to.localScale, f);
    }
}
