// Stand-in for UnityEngine audio (AudioSource, AudioClip): a source plays its clip on the simulated clock (unscaled, as
// audio ignores the time scale) for the clip's length; nothing is heard. A blank placeholder clip lasts 1 s.

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class AudioSource : Behaviour
    {
        AudioClip current;
        bool playing, paused, looping, muted;
        float started, pausedAt, volumeLevel = 1f, oneShotsUntil = float.NegativeInfinity;

        public AudioClip clip { get { return current; } set { current = value; } }
        public float volume { get { return volumeLevel; } set { volumeLevel = Mathf.Clamp01(value); } }
        public bool mute { get { return muted; } set { muted = value; } }
        public bool loop { get { return looping; } set { looping = value; } }

        // The clip last started by Play or PlayOneShot.
        public AudioClip StubLastPlayed { get; private set; }

        float Elapsed { get { return paused ? pausedAt : Time.unscaledTime - started; } }
        float Length { get { return current != null ? current.length : 0f; } }

        public float time
        {
            get { return playing ? (looping && Length > 0f ? Elapsed % Length : System.Math.Min(Elapsed, Length)) : 0f; }
        }

        public bool isPlaying
        {
            get
            {
                bool main = playing && !paused && current != null && (looping || Elapsed < Length);
                return main || Time.unscaledTime < oneShotsUntil;
            }
        }

        public void Play()
        {
            playing = true;
            paused = false;
            started = Time.unscaledTime;
            StubLastPlayed = current;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            oneShotsUntil = System.Math.Max(oneShotsUntil, Time.unscaledTime + clip.length);
            StubLastPlayed = clip;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            oneShotsUntil = float.NegativeInfinity;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            pausedAt = Elapsed;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            started = Time.unscaledTime - pausedAt;
            paused = false;
        }
    }
}
