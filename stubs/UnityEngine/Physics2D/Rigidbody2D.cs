// Stand-in for UnityEngine.Rigidbody2D and ForceMode2D: a body moved by the stand-in physics on the simulated clock.

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public class Rigidbody2D : Component
    {
        bool kinematic;
        float vx, vy;      // velocity
        float fx, fy;      // forces gathered for the next step
        float bodyMass = 1f;

        public Rigidbody2D() { Physics2D.Attach(); }

        // Kinematic bodies are out of physics control: no gravity, forces or contacts; the switch stops the body.
        public bool isKinematic
        {
            get { return kinematic; }
            set
            {
                if (value && !kinematic) { vx = vy = 0f; fx = fy = 0f; }
                kinematic = value;
            }
        }

        public float mass { get { return bodyMass; } set { bodyMass = value; } }

        // Force: applied over the next step (velocity += F/mass × dt); Impulse: velocity += F/mass at once.
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (kinematic) return;
            if (mode == ForceMode2D.Impulse) { vx += force.x / bodyMass; vy += force.y / bodyMass; }
            else { fx += force.x; fy += force.y; }
        }

        internal bool StubDynamic { get { return !kinematic; } }

        internal void StubIntegrate(float dt)
        {
            if (!kinematic)
            {
                Vector2 g = Physics2D.gravity;
                vx += (g.x + fx / bodyMass) * dt;
                vy += (g.y + fy / bodyMass) * dt;
                fx = fy = 0f;
            }
            if (vx != 0f || vy != 0f) StubMove(vx * dt, vy * dt);
        }

        internal void StubMove(float dx, float dy)
        {
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x + dx, p.y + dy, p.z);
        }

        // Removes the velocity that goes into a contact (normal n points away from the other shape).
        internal void StubStopInto(float nx, float ny, float bounciness)
        {
            float vn = vx * nx + vy * ny;
            if (vn >= 0f) return;
            vx -= (1f + bounciness) * vn * nx;
            vy -= (1f + bounciness) * vn * ny;
        }

        internal float StubVx { get { return vx; } set { vx = value; } }
        internal float StubVy { get { return vy; } set { vy = value; } }
    }
}
