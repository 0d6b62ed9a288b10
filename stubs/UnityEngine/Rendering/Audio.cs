// Stand-in for UnityEngine audio (AudioSource, AudioClip): a source holds its clip and loop flag; nothing is heard. A
// blank placeholder clip lasts 1 s.

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }

        public void Pause()
        {
        }
    }
}
