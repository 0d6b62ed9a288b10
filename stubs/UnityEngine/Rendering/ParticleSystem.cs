// Stand-in for UnityEngine.ParticleSystem: plays and stops on the simulated clock (a system that does not loop stops
// by itself after its duration) and holds its start colour; no particles are made.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        bool playing;
        float started;
        bool looping = true;
        float length = 5f;
        Color colour = Color.white;

        public bool loop { get { return looping; } set { looping = value; } }
        public float duration { get { return length; } set { length = value; } }
        public Color startColor { get { return colour; } set { colour = value; } }

        public bool isPlaying { get { return playing && (looping || Time.time - started < length); } }

        public void Play()
        {
            if (!isPlaying) started = Time.time;
            playing = true;
        }

        public void Stop() { playing = false; }
    }
}
