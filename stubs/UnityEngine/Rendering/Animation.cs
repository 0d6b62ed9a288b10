// Stand-in for UnityEngine animation (Animator, Animation, AnimationClip, RuntimeAnimatorController): they record the
// state or clip played and the parameters set; a blank placeholder clip lasts 1 s. Nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get { return 1f; } }
    }

    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] clips = new AnimationClip[0];

        public RuntimeAnimatorController() { }
        // The stand-in's way to give a controller its clips (a blank placeholder has none).
        public RuntimeAnimatorController(params AnimationClip[] clips) { this.clips = clips; }

        public AnimationClip[] animationClips { get { return clips; } }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        string state;

        public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; } }

        // The state last played (null after Rebind, until the next Play).
        public string StubState { get { return state; } }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            state = stateName;
        }

        // Back to the start: parameters to their defaults, the state machine to its (unnamed) default state.
        public void Rebind()
        {
            parameters.Clear();
            state = null;
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
    }

    public class Animation : Behaviour
    {
        string clipName;
        float started;

        // The clip last played, and whether it still runs (a blank placeholder clip lasts 1 s).
        public string StubClip { get { return clipName; } }
        public bool isPlaying { get { return clipName != null && Time.time - started < 1f; } }

        public bool Play(string animation)
        {
            clipName = animation;
            started = Time.time;
            return true;
        }
    }
}
