// Stand-in for the Unity Ads plugin's callback timing: runs an ad's answer on the next simulated frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    // Runs an action once, on the first UpdateStep of a frame after the one it was asked in.
    // StubEngine.Reset drops what is still waiting.
    internal static class UnityAdsFrames
    {
        private static readonly List<Action> waiting = new List<Action>();
        private static bool hooked;

        public static void Later(Action action)
        {
            if (!hooked)
            {
                hooked = true;
                StubEngine.Resetting += Drop;
            }
            int askedAt = Time.frameCount;
            Action step = null;
            step = () =>
            {
                if (Time.frameCount <= askedAt)
                {
                    return;
                }
                StubEngine.UpdateStep -= step;
                waiting.Remove(step);
                action();
            };
            waiting.Add(step);
            StubEngine.UpdateStep += step;
        }

        private static void Drop()
        {
            foreach (Action step in waiting)
            {
                StubEngine.UpdateStep -= step;
            }
            waiting.Clear();
        }
    }
}
