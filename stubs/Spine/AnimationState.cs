// Stand-in for the Spine runtime (namespace Spine): animation tracks of a skeleton whose
// animations are blank placeholders 1 s long; only what SkeletonAnimation and the game need.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        /// <summary>Length of every blank placeholder animation, in seconds.</summary>
        public const float PlaceholderDuration = 1f;

        public string Name { get; }
        public float Duration { get; }

        public Animation(string name, float duration) { Name = name; Duration = duration; }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; set; }
        public float TrackTime { get; set; }

        public event AnimationState.TrackEntryDelegate Complete;

        internal void OnComplete() => Complete?.Invoke(this);
    }

    /// <summary>Remembers the animation on each track and raises Complete when an animation
    /// reaches its end (each loop of a looping one).</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public event TrackEntryDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry
            {
                Animation = new Animation(animationName, Animation.PlaceholderDuration),
                Loop = loop,
            };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

        public void Update(float delta)
        {
            foreach (var entry in tracks.ToArray())
            {
                if (entry == null) continue;
                float before = entry.TrackTime, d = entry.Animation.Duration;
                entry.TrackTime += delta;
                if (d <= 0f) continue;
                int ends = entry.Loop
                    ? (int)(entry.TrackTime / d) - (int)(before / d)
                    : (before < d && entry.TrackTime >= d ? 1 : 0);
                for (int i = 0; i < ends; i++)
                {
                    entry.OnComplete();
                    Complete?.Invoke(entry);
                }
            }
        }
    }
}
