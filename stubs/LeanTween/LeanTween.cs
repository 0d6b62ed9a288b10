// Stand-in for LeanTween: only the members the game calls; tweens run on the simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tweens are run from StubEngine.UpdateStep, unlike LeanTween, which creates a hidden "~LeanTween"
/// GameObject in the scene to step them. Each call adds an LTDescr to one list, and the list is
/// stepped once a frame.
/// </summary>
public enum LeanTweenType { linear, easeInBack, easeOutBack, easeInOutBack, easeInBounce }

/// <summary>One tween: captures its start value on its first frame, applies the eased ratio of
/// time passed, and calls its completion action after the last value is set.</summary>
public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget, started, active = true;
    internal float time, passed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action startup;
    internal Action<float> apply;
    internal Action onComplete;

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; return this; }
    public LTDescr setEaseInOutBack() { ease = LeanTweenType.easeInOutBack; return this; }
    public LTDescr setEaseInBounce() { ease = LeanTweenType.easeInBounce; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    internal void Advance(float dt)
    {
        passed += dt;
        if (!started) { started = true; startup?.Invoke(); }
        float ratio = time > 0f && passed < time - 1e-5f ? passed / time : 1f;
        apply?.Invoke(Ease(ratio));
        if (ratio < 1f) return;
        active = false;
        onComplete?.Invoke();
    }

    float Ease(float t)
    {
        const float s = 1.70158f;
        switch (ease)
        {
            case LeanTweenType.easeInBack: return t * t * ((s + 1) * t - s);
            case LeanTweenType.easeOutBack: t -= 1f; return t * t * ((s + 1) * t + s) + 1f;
            case LeanTweenType.easeInOutBack:
                const float s2 = s * 1.525f;
                t *= 2f;
                if (t < 1f) return 0.5f * (t * t * ((s2 + 1) * t - s2));
                t -= 2f; return 0.5f * (t * t * ((s2 + 1) * t + s2) + 2f);
            case LeanTweenType.easeInBounce: return 1f - DG.Tweening.EaseFunctions.OutBounce(1f - t);
            default: return t;
        }
    }
}

/// <summary>Steps every live tween once a frame (StubEngine.UpdateStep) by Time.deltaTime, in
/// creation order; a tween whose GameObject was destroyed is dropped.</summary>
public static class LeanTween
{
    /// <summary>
    /// This list grows without limit in this stub, unlike LeanTween, which keeps a fixed pool set
    /// by LeanTween.init (400 tweens by default) and logs an error when it runs out of space.
    /// </summary>
    static readonly List<LTDescr> tweens = new List<LTDescr>();

    static LeanTween()
    {
        StubEngine.UpdateStep += Step;
        StubEngine.Resetting += () => tweens.Clear();
    }

    static LTDescr Add(GameObject target, float time, Action startup, Action<float> apply)
    {
        var d = new LTDescr { target = target, hasTarget = (object)target != null, time = time, startup = startup, apply = apply };
        tweens.Add(d);
        return d;
    }

    static void Step()
    {
        if (tweens.Count == 0) return;
        foreach (var d in tweens.ToArray())
        {
            if (!d.active) continue;
            if (d.hasTarget && d.target == null) { d.active = false; continue; }
            try { d.Advance(Time.deltaTime); }
            catch (Exception e) { d.active = false; Debug.LogException(e); }
        }
        tweens.RemoveAll(d => !d.active);
    }

    static Vector3 L(Vector3 a, Vector3 b, float e) => a + (b - a) * e;

    public static LTDescr delayedCall(float delayTime, Action callback)
        => Add(null, delayTime, null, null).setOnComplete(callback);

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
        => Add(gameObject, delayTime, null, null).setOnComplete(callback);

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 s = default;
        var t = gameObject.transform;
        return Add(gameObject, time, () => s = t.position, e => t.position = L(s, to, e));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 s = default;
        var t = gameObject.transform;
        return Add(gameObject, time, () => s = t.localPosition, e => t.localPosition = L(s, to, e));
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Vector3 s = default;
        var t = gameObject.transform;
        return Add(gameObject, time, () => s = t.localScale, e => t.localScale = L(s, to, e));
    }

    public static LTDescr scaleX(GameObject gameObject, float to, float time)
    {
        float s = 0;
        var t = gameObject.transform;
        return Add(gameObject, time, () => s = t.localScale.x,
            e => { var v = t.localScale; v.x = s + (to - s) * e; t.localScale = v; });
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        float s = 0;
        var t = gameObject.transform;
        return Add(gameObject, time, () => s = t.localScale.y,
            e => { var v = t.localScale; v.y = s + (to - s) * e; t.localScale = v; });
    }

    /// <summary>Fades the alpha of the sprites and UI images on the object and its children.</summary>
    public static LTDescr alpha(GameObject gameObject, float to, float time)
    {
        SpriteRenderer[] sprites = null;
        Image[] images = null;
        float[] from = null;
        return Add(gameObject, time, () =>
        {
            sprites = gameObject.GetComponentsInChildren<SpriteRenderer>();
            images = gameObject.GetComponentsInChildren<Image>();
            from = new float[sprites.Length + images.Length];
            for (int i = 0; i < sprites.Length; i++) from[i] = sprites[i].color.a;
            for (int i = 0; i < images.Length; i++) from[sprites.Length + i] = images[i].color.a;
        }, e =>
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                var c = sprites[i].color; c.a = from[i] + (to - from[i]) * e; sprites[i].color = c;
            }
            for (int i = 0; i < images.Length; i++)
            {
                float f = from[sprites.Length + i];
                var c = images[i].color; c.a = f + (to - f) * e; images[i].color = c;
            }
        });
    }

    /// <summary>Stops every tween and delayed call on the object; none of them completes.</summary>
    public static void cancel(GameObject gameObject)
    {
        foreach (var d in tweens)
            if (d.hasTarget && ReferenceEquals(d.target, gameObject)) d.active = false;
    }
}
