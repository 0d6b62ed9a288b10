// Stand-in for Vectrosity: only the members the game calls; a line holds its points, widths and
// look, and records what each Draw drew. No mesh is built.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete, Points }

    public class VectorLine
    {
        static Canvas s_canvas;
        static Camera s_canvasCamera;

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
            s_canvasCamera = cam;
            _ = canvas;
        }

        public string name;
        /// <summary>The very list passed to the constructor: the line reads it on each Draw.</summary>
        public List<Vector2> points2;
        public float lineWidth;
        public Material material;
        public float textureScale;
        public float textureOffset;
        public LineType lineType;
        public bool smoothWidth;
        public RectTransform rectTransform { get; private set; }

        /// <summary>The per-segment widths last given to SetWidths.</summary>
        public List<float> lineWidths { get; private set; }
        public int drawCount { get; private set; }
        /// <summary>A copy of the points as they were at the last Draw.</summary>
        public List<Vector2> drawnPoints { get; private set; } = new List<Vector2>();

        public VectorLine(string name, List<Vector2> points, float width)
        {
            this.name = name;
            points2 = points;
            lineWidth = width;
            var go = new GameObject(name, typeof(RectTransform));
            rectTransform = (RectTransform)go.transform;
            rectTransform.SetParent(canvas.transform, false);
        }

        public void SetWidths(List<float> lineWidths)
        {
            this.lineWidths = new List<float>(lineWidths);
        }

        public void Draw()
        {
            drawCount++;
            drawnPoints = new List<Vector2>(points2);
        }
    }
}
