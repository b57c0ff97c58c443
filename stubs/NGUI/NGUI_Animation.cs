// Stand-in for NGUI: AnimationOrTween.Direction, ActiveAnimation, SpringPosition.
using System;
using UnityEngine;

namespace AnimationOrTween
{
    public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
}

// Plays one clip of an Animation on unscaled time by moving its state's time, then calls back.
public class ActiveAnimation : IgnoreTimeScale
{
    public delegate void OnFinished(ActiveAnimation anim);
    public OnFinished onFinished;
    public GameObject eventReceiver;      // gets callWhenFinished(this) when the clip ends
    public string callWhenFinished;
    [NonSerialized] AnimationState mState;
    [NonSerialized] float mSpeed = 1f;
    [NonSerialized] bool mPlaying;

    public bool isPlaying { get { return mPlaying; } }

    void Update()
    {
        float delta = UpdateRealTimeDelta();
        if (!mPlaying) return;
        bool done = mState == null;
        if (!done)
        {
            float t = mState.time + delta * mSpeed, len = mState.length;
            if (mSpeed >= 0f ? t >= len : t <= 0f) { t = mSpeed >= 0f ? len : 0f; done = true; }
            mState.time = t;
        }
        if (!done) return;
        mPlaying = false;
        enabled = false;
        if (onFinished != null) onFinished(this);
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }

    public static ActiveAnimation Play(Animation anim, AnimationOrTween.Direction playDirection) { return Play(anim, null, playDirection, 1f); }
    public static ActiveAnimation Play(Animation anim, AnimationOrTween.Direction playDirection, float speed) { return Play(anim, null, playDirection, speed); }

    // clipName null or empty: the default (first) clip. Returns null when the object is inactive.
    // Replaying the clip that is still running continues from where it is; otherwise it starts from its
    // beginning (end when reversed).
    public static ActiveAnimation Play(Animation anim, string clipName, AnimationOrTween.Direction playDirection, float speed)
    {
        if (anim == null || !anim.gameObject.activeInHierarchy) return null;
        ActiveAnimation aa = anim.GetComponent<ActiveAnimation>();
        if (aa == null) aa = anim.gameObject.AddComponent<ActiveAnimation>();
        AnimationState state = null;
        if (string.IsNullOrEmpty(clipName)) { foreach (AnimationState s in anim) { state = s; break; } }
        else state = anim[clipName];
        float sign = playDirection == AnimationOrTween.Direction.Toggle ? (aa.mSpeed < 0f ? 1f : -1f) : (float)(int)playDirection;
        aa.mSpeed = Math.Abs(speed) * sign;
        if (state != null && !(aa.mPlaying && aa.mState == state)) state.time = sign > 0f ? 0f : state.length;
        aa.mState = state;
        aa.mPlaying = true;
        aa.enabled = true;
        return aa;
    }
}

// Moves the object (local position, or world with worldSpace) toward target on unscaled time, then stops and calls back.
public class SpringPosition : IgnoreTimeScale
{
    public Vector3 target;
    public float strength = 10f;
    public bool worldSpace;
    public GameObject eventReceiver;      // gets callWhenFinished(this) on arrival
    public string callWhenFinished;

    void Update()
    {
        float delta = UpdateRealTimeDelta();
        Transform t = transform;
        Vector3 cur = worldSpace ? t.position : t.localPosition;
        cur = Vector3.Lerp(cur, target, 1f - (float)Math.Exp(-strength * delta));
        bool done = (cur - target).magnitude < 0.01f;
        if (done) cur = target;
        if (worldSpace) t.position = cur; else t.localPosition = cur;
        if (!done) return;
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }

    public static SpringPosition Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPosition sp = go.GetComponent<SpringPosition>();
        if (sp == null) sp = go.AddComponent<SpringPosition>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }
}
