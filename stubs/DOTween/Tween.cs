// Stand-in for DOTween (DG.Tweening): only the members the game calls; tweens run on the simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Real DOTween's LoopType also has Incremental, which this stub lacks.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public enum PathType { Linear, CatmullRom }

    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }

    /// <summary>
    /// Real DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd, which this stub lacks.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    /// <summary>A running tween: waits its delay, captures its start value, then applies the eased
    /// progress each frame; loops restart or play back (yoyo). Unset ease means OutQuad.</summary>
    public class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        /// <summary>
        /// Unset always becomes OutQuad here, while real DOTween uses DOTween.defaultEaseType, a
        /// setting whose default is OutQuad.
        /// </summary>
        internal Ease ease = Ease.Unset;
        internal AnimationCurve curve;
        internal bool independent, started, active = true;
        internal Action startup;
        internal Action<float> apply;
        internal TweenCallback onComplete;

        /// <summary>
        /// These setters are instance methods that return Tween; in real DOTween they are generic
        /// extensions that return the caller's own type, so a Tweener stays a Tweener when chained.
        /// </summary>
        public Tween SetEase(Ease ease) { this.ease = ease; curve = null; return this; }
        public Tween SetEase(AnimationCurve animCurve) { curve = animCurve; return this; }
        public Tween SetDelay(float delay) { this.delay = delay; return this; }
        public Tween SetLoops(int loops) { this.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops; return this; }
        public Tween SetLoops(int loops, LoopType loopType) { this.loopType = loopType; return SetLoops(loops); }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        float Eval(float t) => curve != null ? curve.Evaluate(t) : EaseFunctions.Evaluate(ease, t);

        internal void Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay - 1e-5f) return;
            if (!started) { started = true; startup?.Invoke(); }
            float pos = elapsed - delay;
            if (loops >= 0 && pos >= duration * loops - 1e-5f) { Complete(); return; }
            int loop = duration > 0 ? (int)(pos / duration) : 0;
            float t = duration > 0 ? (pos - loop * duration) / duration : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            apply?.Invoke(Eval(t));
        }

        internal void Complete()
        {
            if (!started) { started = true; startup?.Invoke(); }
            apply?.Invoke(Eval(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f));
            active = false;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    /// <summary>The tween manager: steps every live tween once a frame (StubEngine.UpdateStep) in
    /// creation order; tweens whose target object was destroyed are dropped silently.</summary>
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            StubEngine.UpdateStep += Step;
            StubEngine.Resetting += () => tweens.Clear();
        }

        internal static Tweener Make(object target, float duration, Action startup, Action<float> apply)
        {
            var t = new Tweener { target = target, duration = duration, startup = startup, apply = apply };
            tweens.Add(t);
            return t;
        }

        internal static Tween Add(Tween t) { tweens.Add(t); return t; }

        /// <summary>Kills the tweens of target (completing them first if asked); returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || !Equals(t.target, target)) continue;
                n++;
                if (complete) t.Complete();
                t.active = false;
            }
            return n;
        }

        static void Step()
        {
            if (tweens.Count == 0) return;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.target is UnityEngine.Object o && o == null) { t.active = false; continue; }
                try { t.Advance(t.independent ? Time.unscaledDeltaTime : Time.deltaTime); }
                catch (Exception e)
                {
                    t.active = false;
                    Debug.LogWarning("DOTween: an error inside a tween was taken care of: " + e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Add(new Tween { duration = delay, onComplete = callback, independent = ignoreTimeScale });
        }
    }
}
