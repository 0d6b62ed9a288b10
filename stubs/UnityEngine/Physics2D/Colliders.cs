// Stand-in for UnityEngine 2D colliders (Collider2D, CircleCollider2D, BoxCollider2D): shapes in world space for the stand-in physics.

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Collider2D, there is no bounds, OverlapPoint, IsTouching or usedByEffector;
    /// only the trigger flag, offset and attached body are kept.
    /// </summary>
    public class Collider2D : Behaviour
    {
        bool trigger;
        Vector2 shapeOffset;

        public Collider2D() { Physics2D.Attach(); }

        public bool isTrigger { get { return trigger; } set { trigger = value; } }
        public Vector2 offset { get { return shapeOffset; } set { shapeOffset = value; } }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        // The world shape: transform position + offset (through the transform), sizes scaled by lossyScale.
        internal virtual Physics2D.Shape StubShape() { return null; }

        internal Physics2D.Shape NewShape(bool circle)
        {
            Vector3 p = transform.TransformPoint(new Vector3(shapeOffset.x, shapeOffset.y, 0f));
            return new Physics2D.Shape { collider = this, circle = circle, x = p.x, y = p.y, trigger = trigger, layer = gameObject.layer };
        }
    }

    public class CircleCollider2D : Collider2D
    {
        float r = 0.5f;

        public float radius { get { return r; } set { r = value; } }

        internal override Physics2D.Shape StubShape()
        {
            Physics2D.Shape s = NewShape(true);
            Vector3 sc = transform.lossyScale;
            s.r = r * System.Math.Max(System.Math.Abs(sc.x), System.Math.Abs(sc.y));
            return s;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 boxSize = new Vector2(1f, 1f);

        public Vector2 size { get { return boxSize; } set { boxSize = value; } }

        // Axis-aligned: the object's rotation is ignored.
        internal override Physics2D.Shape StubShape()
        {
            Physics2D.Shape s = NewShape(false);
            Vector3 sc = transform.lossyScale;
            s.hx = boxSize.x * System.Math.Abs(sc.x) / 2f;
            s.hy = boxSize.y * System.Math.Abs(sc.y) / 2f;
            return s;
        }
    }
}
