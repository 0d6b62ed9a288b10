// Stand-in for UnityEngine.Time: a simulated clock advanced by StubEngine, 1/60 s a frame.
namespace UnityEngine
{
    /// <summary>
    /// Advances by one fixed frame per BeginFrame; smoothDeltaTime equals deltaTime, unlike Unity,
    /// which smooths it over frames.
    /// </summary>
    public static class Time
    {
        internal static double timeRaw, unscaledRaw;
        static float scale = 1f;

        public static float time { get { return (float)timeRaw; } }
        public static float deltaTime { get { return StubEngine.FrameTime * scale; } }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float unscaledTime { get { return (float)unscaledRaw; } }
        public static float unscaledDeltaTime { get { return StubEngine.FrameTime; } }
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            timeRaw += StubEngine.FrameTime * scale;
            unscaledRaw += StubEngine.FrameTime;
        }

        internal static void Reset()
        {
            frameCount = 0;
            timeRaw = unscaledRaw = 0;
            scale = 1f;
        }
    }
}
