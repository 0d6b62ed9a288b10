// Stand-in for UnityEngine.ParticleSystem: holds its start colour and whether it was played; no particles are made.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }
}
