// Stand-in for Vectrosity: only the members the game calls; a line is an object under the lines' canvas that holds
// the look the game gives it and counts its draws. No mesh is built.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }

    public class VectorLine
    {
        static Canvas s_canvas;

        /// <summary>The canvas every line lives under, made on first use (again after it was destroyed).</summary>
        public static Canvas canvas
        {
            get
            {
                if (s_canvas == null)
                    s_canvas = new GameObject("VectorCanvas", typeof(RectTransform)).AddComponent<Canvas>();
                return s_canvas;
            }
        }

        public static void SetCanvasCamera(Camera cam)
        {
            _ = canvas;
        }

        public Material material;
        public float textureScale;
        public float textureOffset;
        public LineType lineType;
        public bool smoothWidth;
        public RectTransform rectTransform { get; private set; }

        public int drawCount { get; private set; }

        public VectorLine(string name, List<Vector2> points, float width)
        {
            var go = new GameObject(name, typeof(RectTransform));
            rectTransform = (RectTransform)go.transform;
            rectTransform.SetParent(canvas.transform, false);
        }

        public void SetWidths(List<float> lineWidths)
        {
        }

        public void Draw()
        {
            drawCount++;
        }
    }
}
