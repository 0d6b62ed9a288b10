// Stand-in for UnityEngine renderers (Renderer, SpriteRenderer, MeshRenderer, TrailRenderer, ParticleSystemRenderer):
// they hold what the game sets (enabled, sorting order, sprite, colour, material); nothing is drawn.

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool on = true;
        int order;
        Material mat;

        public bool enabled { get { return on; } set { on = value; } }
        public int sortingOrder { get { return order; } set { order = value; } }
        // This renderer's own material (made on first use, as Unity instantiates one per renderer).
        public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
    }

    public class SpriteRenderer : Renderer
    {
        Sprite spr;
        Color tint = Color.white;

        public Sprite sprite { get { return spr; } set { spr = value; } }
        public Color color { get { return tint; } set { tint = value; } }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer { }

    // In Unity every ParticleSystem comes with one of these on its object.
    public class ParticleSystemRenderer : Renderer { }
}
