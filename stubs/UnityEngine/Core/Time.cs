// Stand-in for the engine's clock: simulated time, one frame of 1/60 s per EngineHost.Frame, fixed steps of 0.02 s.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FrameLength = 1f / 60f;
        internal static bool inFixed;
        static float scale = 1f;

        public static float timeScale { get => scale; set => scale = value < 0f ? 0f : value; }
        public static float deltaTime => inFixed ? fixedDeltaTime : FrameLength * scale;
        public static float unscaledDeltaTime => FrameLength;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        static float frameTime;
        public static float time => inFixed ? fixedTime : frameTime; // inside FixedUpdate the engine reports the fixed clock
        public static float fixedTime { get; internal set; }
        static float unscaledTime;
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            frameTime += FrameLength * scale;
            unscaledTime += FrameLength;
        }

        internal static void Reset()
        {
            scale = 1f; fixedDeltaTime = 0.02f; frameTime = fixedTime = unscaledTime = 0f; frameCount = 0; inFixed = false;
        }
    }
}
