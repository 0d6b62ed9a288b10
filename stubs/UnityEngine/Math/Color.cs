// Stand-in for UnityEngine.Color and UnityEngine.Color32: RGBA colours (floats 0..1, and bytes 0..255).
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Color, no == or != is defined, so only the exact per-channel Equals exists;
    /// Unity's == compares approximately.
    /// </summary>
    public struct Color : System.IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1f; }

        public static Color white => new Color(1f, 1f, 1f, 1f);
        public static Color red => new Color(1f, 0f, 0f, 1f);
        public static Color green => new Color(0f, 1f, 0f, 1f);
        public static Color blue => new Color(0f, 0f, 1f, 1f);
        public static Color yellow => new Color(1f, 0.92156863f, 0.015686275f, 1f);
        public static Color magenta => new Color(1f, 0f, 1f, 1f);
        public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);

        public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object other) => other is Color c && Equals(c);
        public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "RGBA(" + r.ToString("F3", c) + ", " + g.ToString("F3", c) + ", " + b.ToString("F3", c) + ", " + a.ToString("F3", c) + ")";
        }
    }

    /// <summary>
    /// Unlike Unity, this Color32 has no constructor taking four bytes.
    /// </summary>
    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public override string ToString() => "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")";
    }
}
