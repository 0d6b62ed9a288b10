// Stand-in for UnityEngine textures, sprites and materials (Texture, Texture2D, TextureFormat, Sprite, Material):
// blank placeholders that keep their size, the image bytes' size and what they are given.

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

    public class Texture : Object
    {
        protected int w = 1, h = 1;

        public int width { get { return w; } }
        public int height { get { return h; } }
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { w = width; h = height; }
        /// <summary>
        /// Format and mip chain are ignored in this stub, unlike Unity, where the texture keeps the
        /// format it was made with.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        // Takes the size from a PNG or JPEG header; false (the texture unchanged) when the data is neither.
        public bool LoadImage(byte[] data)
        {
            int iw, ih;
            if (data == null || !(PngSize(data, out iw, out ih) || JpegSize(data, out iw, out ih))) return false;
            w = iw;
            h = ih;
            return true;
        }

        static bool PngSize(byte[] b, out int iw, out int ih)
        {
            iw = ih = 0;
            byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (b.Length < 24) return false;
            for (int i = 0; i < 8; i++) if (b[i] != sig[i]) return false;
            iw = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
            ih = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
            return iw > 0 && ih > 0;
        }

        static bool JpegSize(byte[] b, out int iw, out int ih)
        {
            iw = ih = 0;
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) return false;
            int i = 2;
            while (i + 3 < b.Length)
            {
                if (b[i] != 0xFF) return false;
                int m = b[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0x01 || (m >= 0xD0 && m <= 0xD9)) { i += 2; continue; }
                bool sof = m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC;
                if (sof)
                {
                    if (i + 8 >= b.Length) return false;
                    ih = (b[i + 5] << 8) | b[i + 6];
                    iw = (b[i + 7] << 8) | b[i + 8];
                    return iw > 0 && ih > 0;
                }
                i += 2 + ((b[i + 2] << 8) | b[i + 3]);
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Texture, rect and pivot are ignored here and a blank sprite comes back, unlike
            // Unity, whose sprite shows that part of the texture.
            return new Sprite();
        }
    }

    public class Material : Object
    {
        Color tint = Color.white;
        Texture tex;

        public Color color { get { return tint; } set { tint = value; } }
        public Texture mainTexture { get { return tex; } set { tex = value; } }
    }
}
