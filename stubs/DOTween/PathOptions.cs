// Stand-in for DOTween (DG.Tweening.Plugins.Options): the path of a DOPath/DOLocalPath tween.
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    /// <summary>A path from the start position through the waypoints, walked by length along the
    /// polyline (CatmullRom is approximated by the polyline; the mode only orients, so it is not used).</summary>
    public struct PathOptions
    {
        Vector3[] points;
        float[] lengths;

        internal PathOptions(PathType pathType, PathMode mode, Vector3 start, Vector3[] waypoints)
        {
            points = new Vector3[waypoints.Length + 1];
            points[0] = start;
            waypoints.CopyTo(points, 1);
            lengths = new float[points.Length];
            for (int i = 1; i < points.Length; i++)
                lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
        }

        internal Vector3 Evaluate(float t)
        {
            float total = lengths[lengths.Length - 1];
            if (t >= 1f || total <= 0f) return points[points.Length - 1];
            float d = t <= 0f ? 0f : t * total;
            int i = 1;
            while (i < points.Length - 1 && lengths[i] < d) i++;
            float seg = lengths[i] - lengths[i - 1];
            float f = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
            return points[i - 1] + (points[i] - points[i - 1]) * f;
        }
    }
}
