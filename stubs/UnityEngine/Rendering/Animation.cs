// Stand-in for UnityEngine animation (Animator, Animation, AnimationClip, RuntimeAnimatorController): an animator holds
// its controller and the clips it was given; a blank placeholder clip lasts 1 s. Nothing is animated.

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

        public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { controller = value; } }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
        }

        public void Rebind()
        {
        }

        public void SetBool(string name, bool value) { }
        public void SetInteger(string name, int value) { }
    }

    public class Animation : Behaviour
    {
        public bool Play(string animation)
        {
            return true;
        }
    }
}
