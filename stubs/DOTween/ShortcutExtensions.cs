// Stand-in for DOTween (DG.Tweening) shortcuts, UI module included: only the members the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float F(float a, float b, float e, bool snap = false)
        {
            float v = a + (b - a) * e;
            return snap ? (float)Math.Round(v) : v;
        }

        static Vector3 V(Vector3 a, Vector3 b, float e, bool snap = false)
            => new Vector3(F(a.x, b.x, e, snap), F(a.y, b.y, e, snap), F(a.z, b.z, e, snap));

        // Transform
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 s = default;
            return DOTween.Make(target, duration, () => s = target.localScale, e => target.localScale = V(s, endValue, e));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            float s = 0;
            return DOTween.Make(target, duration, () => s = target.localScale.y,
                e => { var v = target.localScale; v.y = F(s, endValue, e); target.localScale = v; });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 s = default;
            return DOTween.Make(target, duration, () => s = target.position, e => target.position = V(s, endValue, e, snapping));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 s = default;
            return DOTween.Make(target, duration, () => s = target.localPosition, e => target.localPosition = V(s, endValue, e, snapping));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float s = 0;
            return DOTween.Make(target, duration, () => s = target.localPosition.y,
                e => { var v = target.localPosition; v.y = F(s, endValue, e, snapping); target.localPosition = v; });
        }

        /// <summary>Fast: each Euler angle turns the short way to its end value.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 s = default, d = default;
            return DOTween.Make(target, duration, () =>
            {
                s = target.eulerAngles;
                d = endValue - s;
                if (mode == RotateMode.Fast) d = new Vector3(Short(d.x), Short(d.y), Short(d.z));
            }, e => target.rotation = Quaternion.Euler(s + d * e));
        }

        static float Short(float a) => ((a % 360f) + 540f) % 360f - 180f;

        /// <summary>Moves to endValue while hopping numJumps times, each hop jumpPower high.</summary>
        public static Tweener DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            // Real DOTween's DOLocalJump returns a Sequence; here it is a single Tweener that adds
            // each hop's height to the straight move.
            Vector3 s = default;
            int jumps = Math.Max(1, numJumps);
            return DOTween.Make(target, duration, () => s = target.localPosition, e =>
            {
                var p = V(s, endValue, e);
                float f = e * jumps;
                f -= (float)Math.Floor(f);
                p.y += jumpPower * 4f * f * (1f - f);
                target.localPosition = snapping ? V(p, p, 0f, true) : p;
            });
        }

        /// <summary>
        /// The resolution argument is ignored here; in real DOTween it sets how finely a CatmullRom
        /// path is sampled.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode mode = PathMode.Full3D, int resolution = 10)
        {
            PathOptions o = default;
            return DOTween.Make(target, duration, () => o = new PathOptions(pathType, mode, target.position, path),
                e => target.position = o.Evaluate(e));
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode mode = PathMode.Full3D, int resolution = 10)
        {
            PathOptions o = default;
            return DOTween.Make(target, duration, () => o = new PathOptions(pathType, mode, target.localPosition, path),
                e => target.localPosition = o.Evaluate(e));
        }

        // RectTransform (UI module)
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector2 s = default;
            return DOTween.Make(target, duration, () => s = target.anchoredPosition,
                e => target.anchoredPosition = new Vector2(F(s.x, endValue.x, e, snapping), F(s.y, endValue.y, e, snapping)));
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float s = 0;
            return DOTween.Make(target, duration, () => s = target.anchoredPosition.x,
                e => { var v = target.anchoredPosition; v.x = F(s, endValue, e, snapping); target.anchoredPosition = v; });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            float s = 0;
            return DOTween.Make(target, duration, () => s = target.anchoredPosition.y,
                e => { var v = target.anchoredPosition; v.y = F(s, endValue, e, snapping); target.anchoredPosition = v; });
        }

        // Colour
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float s = 0;
            return DOTween.Make(target, duration, () => s = target.color.a,
                e => { var c = target.color; c.a = F(s, endValue, e); target.color = c; });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float s = 0;
            return DOTween.Make(target, duration, () => s = target.color.a,
                e => { var c = target.color; c.a = F(s, endValue, e); target.color = c; });
        }

        /// <summary>Kills the tweens started on this component (completing them first if asked).</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
