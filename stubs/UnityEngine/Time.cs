// Stand-in for the Unity engine: Time (frame clock driven by EngineHost.Frame).
namespace UnityEngine
{
    public static partial class Time
    {
        /// <summary>
        /// Time advances by a fixed EngineHost.FrameStep each frame, so deltaTime never follows
        /// real elapsed time.
        /// </summary>
        static float s_timeScale = 1f;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
        internal static float levelLoadTime;
        public static float deltaTime => EngineHost.FrameStep * s_timeScale;
        public static float unscaledDeltaTime => EngineHost.FrameStep;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => s_timeScale; set => s_timeScale = value < 0f ? 0f : value; }
        public static int frameCount { get; internal set; }

        internal static void Advance()
        {
            frameCount++;
            time += EngineHost.FrameStep * s_timeScale;
            unscaledTime += EngineHost.FrameStep;
        }
        internal static void Reset()
        {
            time = unscaledTime = levelLoadTime = 0f;
            frameCount = 0;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
