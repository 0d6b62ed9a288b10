// Stand-in for spine-unity (Spine.Unity.SkeletonAnimation): only the members the game calls; the
// animation state advances in the component's own Update on the simulated clock. Nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public bool loop;
        public float timeScale = 1f;

        /// <summary>The starting animation (the one Initialize plays on track 0).</summary>
        [SerializeField] string _animationName;

        AnimationState _state;
        int _stateOwner;

        bool valid => _state != null && _stateOwner == GetInstanceID();

        public AnimationState state { get { Initialize(false); return _state; } }

        /// <summary>The animation on track 0 (null when none); setting a different one plays it
        /// at once, with the current loop flag.</summary>
        public string AnimationName
        {
            get { var entry = state.GetCurrent(0); return entry == null ? null : entry.Animation.Name; }
            set
            {
                var s = state;
                if (value == _animationName) return;
                _animationName = value;
                s.SetAnimation(0, value, loop);
            }
        }

        /// <summary>Builds a new animation state (always when overwrite) and starts the starting
        /// animation on it.</summary>
        public void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            _state = new AnimationState();
            _stateOwner = GetInstanceID();
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }

        void Awake()
        {
            // The skeleton is drawn by a MeshRenderer on the same object (the game sets its sortingOrder).
            if (GetComponent<MeshRenderer>() == null) gameObject.AddComponent<MeshRenderer>();
            Initialize(false);
        }

        void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
