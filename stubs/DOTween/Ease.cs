// Stand-in for DOTween (DG.Tweening): the Ease values and their easing functions.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        /// <summary>
        /// Real DOTween's Ease also has the Flash eases and some internal values, which this stub
        /// lacks.
        /// </summary>
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    /// <summary>Each family (in the enum's order of threes) has an "in" curve; Out is its mirror
    /// and InOut joins the two halves.</summary>
    internal static class EaseFunctions
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            if (ease == Ease.Linear) return t;
            int index = (int)ease - (int)Ease.InSine, family = index / 3;
            switch (index % 3)
            {
                case 0: return In(family, t);
                case 1: return 1f - In(family, 1f - t);
                default: return t < 0.5f ? In(family, 2f * t) / 2f : 1f - In(family, 2f - 2f * t) / 2f;
            }
        }

        static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case 7:
                    if (t <= 0f || t >= 1f) return t;
                    // The elastic period and the Back overshoot below are fixed here; real DOTween
                    // lets a tween set them through extra SetEase arguments.
                    const float p = 0.3f;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - p / 4) * 2 * Math.PI / p));
                case 8: const float s = 1.70158f; return t * t * ((s + 1) * t - s);
                default: return 1f - OutBounce(1f - t);
            }
        }

        // The bounce curve, also LeanTween's easeInBounce.
        internal static float OutBounce(float t)
        {
            const float k = 7.5625f, d = 2.75f;
            if (t < 1 / d) return k * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return k * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return k * t * t + 0.9375f; }
            t -= 2.625f / d; return k * t * t + 0.984375f;
        }
    }
}
