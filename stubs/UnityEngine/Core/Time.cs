// Stand-in for the engine's Time (engine not available here): clocks advanced by the frame loop (EngineHost.Step).
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static float s_DeltaTime;
        internal static double s_UnscaledTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_TimeScale = 1f;
        internal static int s_FrameCount;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static double s_LevelLoadTime;
        internal static bool s_InFixedStep;

        internal static void Reset()
        {
            s_Time = 0; s_DeltaTime = 0f; s_UnscaledTime = 0; s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f; s_FrameCount = 0; s_FixedDeltaTime = 0.02f; s_LevelLoadTime = 0; s_InFixedStep = false;
        }

        internal static void Advance(float dt)
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = dt;
            s_UnscaledTime += dt;
            s_DeltaTime = dt * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        public static float time { get { return (float)s_Time; } }
        public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
        /// <summary>
        /// Here this sums only the frame steps; Unity's value follows the real clock, even between
        /// frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }
        public static float timeSinceLevelLoad { get { return (float)(s_Time - s_LevelLoadTime); } }
        public static int frameCount { get { return s_FrameCount; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }
    }
}
