// Stand-in for UnityEngine.Physics2D and RaycastHit2D: casts and overlaps against circle and box colliders, and a
// small simulation run once a frame on the simulated clock (StubEngine.FixedStep): gravity, forces and velocity of
// bodies, contacts between solid colliders, and OnTriggerEnter2D/OnTriggerExit2D messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static Vector2 g = new Vector2(0f, -9.81f);
        public static Vector2 gravity { get { return g; } set { g = value; } }
        public static bool queriesHitTriggers = true;

        // ---- queries ----

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit2D> hits = Cast(origin, 0f, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, distance, layerMask).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (Shape s in LiveShapes())
                if (Queryable(s, layerMask) && s.Distance(point.x, point.y) <= 0f) return s.collider;
            return null;
        }

        // A circle of radius `radius` (0: a ray) swept from origin along direction; a shape the sweep starts in is hit
        // at distance 0. Hits come back nearest first.
        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            float ox = origin.x, oy = origin.y, dx = direction.x, dy = direction.y;
            float len = (float)Math.Sqrt(dx * dx + dy * dy);
            if (len > 1e-6f) { dx /= len; dy /= len; } else { dx = dy = 0f; }
            var hits = new List<RaycastHit2D>();
            foreach (Shape s in LiveShapes())
            {
                if (!Queryable(s, layerMask)) continue;
                float t = s.Sweep(ox, oy, dx, dy, radius);
                if (float.IsNaN(t) || t > distance) continue;
                float cx = ox + dx * t, cy = oy + dy * t;        // the swept circle's centre at the hit
                float px, py;
                s.Closest(cx, cy, out px, out py);
                hits.Add(new RaycastHit2D { point = new Vector2(px, py), distance = t, collider = s.collider });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        static bool Queryable(Shape s, int layerMask)
        {
            return (layerMask & (1 << s.layer)) != 0 && (queriesHitTriggers || !s.trigger);
        }

        // Enabled colliders with a shape, on active objects.
        static List<Shape> LiveShapes()
        {
            var list = new List<Shape>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c || !c.enabled || !c.gameObject.activeInHierarchy) continue;
                Shape s = c.StubShape();
                if (s != null) list.Add(s);
            }
            return list;
        }

        // ---- simulation ----

        static readonly HashSet<Pair> touching = new HashSet<Pair>();

        static Physics2D()
        {
            StubEngine.FixedStep += Step;
            StubEngine.Resetting += () => touching.Clear();
        }

        // Called by colliders and bodies as they are made, so that the simulation is subscribed.
        internal static void Attach() { }

        static void Step()
        {
            float dt = Time.deltaTime;
            if (dt <= 0f) return;

            foreach (Rigidbody2D b in Object.FindObjectsOfType<Rigidbody2D>())
                if (b) b.StubIntegrate(dt);

            List<Shape> shapes = LiveShapes();
            foreach (Shape s in shapes)
            {
                Rigidbody2D body = s.collider.attachedRigidbody;
                s.body = body ? body : null;   // from here on compared as plain references
            }

            // Solid contacts: a dynamic body is pushed out of what it overlaps and loses the velocity going into it.
            foreach (var pair in Candidates(shapes))
            {
                Shape a = pair.Key, b = pair.Value;
                if (a.trigger || b.trigger || SameBody(a, b)) continue;
                bool da = a.body is object && a.body.StubDynamic, db = b.body is object && b.body.StubDynamic;
                if (!da && !db) continue;
                float nx, ny, pen;
                if (!Contact(a, b, out nx, out ny, out pen)) continue;
                if (da && db)
                {
                    Push(a.body, nx * pen / 2f, ny * pen / 2f, shapes);
                    Push(b.body, -nx * pen / 2f, -ny * pen / 2f, shapes);
                    float vn = (a.body.StubVx - b.body.StubVx) * nx + (a.body.StubVy - b.body.StubVy) * ny;
                    if (vn < 0f)
                    {
                        float jn = -vn / (1f / a.body.mass + 1f / b.body.mass);
                        a.body.StubVx += nx * jn / a.body.mass; a.body.StubVy += ny * jn / a.body.mass;
                        b.body.StubVx -= nx * jn / b.body.mass; b.body.StubVy -= ny * jn / b.body.mass;
                    }
                }
                else if (da) { Push(a.body, nx * pen, ny * pen, shapes); a.body.StubStopInto(nx, ny, 0f); }
                else { Push(b.body, -nx * pen, -ny * pen, shapes); b.body.StubStopInto(-nx, -ny, 0f); }
            }

            // Triggers: pairs that overlap, where one is a trigger and one has a body.
            var now = new HashSet<Pair>();
            foreach (var pair in Candidates(shapes))
            {
                Shape a = pair.Key, b = pair.Value;
                if (!(a.trigger || b.trigger) || (a.body is null && b.body is null) || SameBody(a, b)) continue;
                float nx, ny, pen;
                if (Contact(a, b, out nx, out ny, out pen)) now.Add(new Pair(a.collider, b.collider));
            }

            foreach (Pair p in touching.Where(p => !now.Contains(p)).ToList())
            {
                Notify(p.a, p.b, "OnTriggerExit2D");
                Notify(p.b, p.a, "OnTriggerExit2D");
            }
            var before = new HashSet<Pair>(touching);
            touching.Clear();
            foreach (Pair p in now)
            {
                if (before.Contains(p)) { touching.Add(p); continue; }
                // A new pair gets Enter, unless an earlier message switched one of them off meanwhile.
                if (!Live(p.a) || !Live(p.b)) continue;
                touching.Add(p);
                Notify(p.a, p.b, "OnTriggerEnter2D");
                if (Live(p.a) && Live(p.b)) Notify(p.b, p.a, "OnTriggerEnter2D");
            }
        }

        static bool Live(Collider2D c) { return c && c.enabled && c.gameObject.activeInHierarchy; }

        // Sends to the collider's object, and to its body's object when that is another one.
        static void Notify(Collider2D to, Collider2D other, string message)
        {
            if (!to) return;
            GameObject go = to.gameObject;
            StubEngine.Send(go, message, other);
            Rigidbody2D body = to ? to.attachedRigidbody : null;
            if (body != null && body.gameObject != go) StubEngine.Send(body.gameObject, message, other);
        }

        // Pairs whose bounding boxes overlap (sweep along x).
        static List<KeyValuePair<Shape, Shape>> Candidates(List<Shape> shapes)
        {
            shapes.Sort((a, b) => (a.x - a.Ex).CompareTo(b.x - b.Ex));
            var pairs = new List<KeyValuePair<Shape, Shape>>();
            for (int i = 0; i < shapes.Count; i++)
            {
                Shape a = shapes[i];
                for (int j = i + 1; j < shapes.Count && shapes[j].x - shapes[j].Ex < a.x + a.Ex; j++)
                    if (Math.Abs(a.y - shapes[j].y) < a.Ey + shapes[j].Ey) pairs.Add(new KeyValuePair<Shape, Shape>(a, shapes[j]));
            }
            return pairs;
        }

        static bool SameBody(Shape a, Shape b) { return a.body is object && ReferenceEquals(a.body, b.body); }

        static void Push(Rigidbody2D body, float dx, float dy, List<Shape> shapes)
        {
            body.StubMove(dx, dy);
            foreach (Shape s in shapes)
                if (ReferenceEquals(s.body, body)) { s.x += dx; s.y += dy; }
        }

        // Overlap of two shapes: n points from b towards a, pen is how deep they overlap.
        static bool Contact(Shape a, Shape b, out float nx, out float ny, out float pen)
        {
            nx = 0f; ny = 1f; pen = 0f;
            if (Math.Abs(a.x - b.x) >= a.Ex + b.Ex || Math.Abs(a.y - b.y) >= a.Ey + b.Ey) return false;
            if (!a.circle && b.circle)
            {
                bool hit = Contact(b, a, out nx, out ny, out pen);
                nx = -nx; ny = -ny;
                return hit;
            }
            if (a.circle)
            {
                float px, py;
                b.Closest(a.x, a.y, out px, out py);
                float dx = a.x - px, dy = a.y - py, d = (float)Math.Sqrt(dx * dx + dy * dy);
                float inside = b.Distance(a.x, a.y);   // < 0 when a's centre is inside b
                if (inside < 0f)
                {
                    pen = a.r - inside;
                    if (b.circle) { d = (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y)); if (d > 1e-6f) { nx = (a.x - b.x) / d; ny = (a.y - b.y) / d; } }
                    else b.FaceNormal(a.x, a.y, out nx, out ny);
                    return true;
                }
                pen = a.r - d;
                if (pen <= 0f) return false;
                if (d > 1e-6f) { nx = dx / d; ny = dy / d; }
                return true;
            }
            float ox = a.hx + b.hx - Math.Abs(a.x - b.x), oy = a.hy + b.hy - Math.Abs(a.y - b.y);
            if (ox <= 0f || oy <= 0f) return false;
            if (ox < oy) { pen = ox; nx = a.x >= b.x ? 1f : -1f; ny = 0f; }
            else { pen = oy; nx = 0f; ny = a.y >= b.y ? 1f : -1f; }
            return true;
        }

        // A collider's shape in world space for one query or step.
        internal sealed class Shape
        {
            public Collider2D collider;
            public Rigidbody2D body;
            public bool circle, trigger;
            public int layer;
            public float x, y, r, hx, hy;
            public float Ex { get { return circle ? r : hx; } }
            public float Ey { get { return circle ? r : hy; } }

            // Signed distance from a point to the shape (negative inside).
            public float Distance(float px, float py)
            {
                if (circle) return (float)Math.Sqrt((px - x) * (px - x) + (py - y) * (py - y)) - r;
                float qx, qy;
                Closest(px, py, out qx, out qy);
                float d = (float)Math.Sqrt((px - qx) * (px - qx) + (py - qy) * (py - qy));
                if (d > 0f) return d;
                return -Math.Min(hx - Math.Abs(px - x), hy - Math.Abs(py - y));
            }

            // The point of the shape nearest to p (p itself when p is inside).
            public void Closest(float px, float py, out float qx, out float qy)
            {
                if (circle)
                {
                    float dx = px - x, dy = py - y, d = (float)Math.Sqrt(dx * dx + dy * dy);
                    if (d <= r) { qx = px; qy = py; return; }
                    qx = x + dx / d * r; qy = y + dy / d * r;
                    return;
                }
                qx = Math.Max(x - hx, Math.Min(px, x + hx));
                qy = Math.Max(y - hy, Math.Min(py, y + hy));
            }

            // For a point inside a box: the outward normal of the nearest face.
            public void FaceNormal(float px, float py, out float nx, out float ny)
            {
                float dxFace = hx - Math.Abs(px - x), dyFace = hy - Math.Abs(py - y);
                if (dxFace < dyFace) { nx = px >= x ? 1f : -1f; ny = 0f; }
                else { nx = 0f; ny = py >= y ? 1f : -1f; }
            }

            // Distance along a unit direction at which a circle of radius rad starting at o first touches the shape;
            // 0 when it starts touching, NaN when it never does.
            public float Sweep(float ox, float oy, float dx, float dy, float rad)
            {
                if (Distance(ox, oy) <= rad) return 0f;
                if (dx == 0f && dy == 0f) return float.NaN;
                if (circle) return RayCircle(ox, oy, dx, dy, x, y, r + rad);
                // The box grown by rad: two boxes and four corner circles.
                float t = Min(RayBox(ox, oy, dx, dy, hx + rad, hy), RayBox(ox, oy, dx, dy, hx, hy + rad));
                if (rad > 0f)
                    for (int sx = -1; sx <= 1; sx += 2)
                        for (int sy = -1; sy <= 1; sy += 2)
                            t = Min(t, RayCircle(ox, oy, dx, dy, x + sx * hx, y + sy * hy, rad));
                return t;
            }

            static float Min(float a, float b) { return float.IsNaN(a) ? b : float.IsNaN(b) ? a : Math.Min(a, b); }

            static float RayCircle(float ox, float oy, float dx, float dy, float cx, float cy, float rad)
            {
                float mx = ox - cx, my = oy - cy;
                float b = mx * dx + my * dy, c = mx * mx + my * my - rad * rad;
                if (c <= 0f) return 0f;
                float disc = b * b - c;
                if (disc < 0f || b > 0f) return float.NaN;
                return -b - (float)Math.Sqrt(disc);
            }

            float RayBox(float ox, float oy, float dx, float dy, float ex, float ey)
            {
                float tmin = 0f, tmax = float.PositiveInfinity;
                if (!Slab(ox, dx, x - ex, x + ex, ref tmin, ref tmax)) return float.NaN;
                if (!Slab(oy, dy, y - ey, y + ey, ref tmin, ref tmax)) return float.NaN;
                return tmin;
            }

            static bool Slab(float o, float d, float lo, float hi, ref float tmin, ref float tmax)
            {
                if (Math.Abs(d) < 1e-9f) return o >= lo && o <= hi;
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
                return tmin <= tmax;
            }
        }

        // An unordered pair of colliders, compared by identity.
        struct Pair : IEquatable<Pair>
        {
            public readonly Collider2D a, b;
            public Pair(Collider2D a, Collider2D b) { this.a = a; this.b = b; }
            public bool Equals(Pair o)
            {
                return (ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b)) || (ReferenceEquals(a, o.b) && ReferenceEquals(b, o.a));
            }
            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
            public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
        }
    }
}
