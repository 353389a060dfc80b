// Stand-in for UnityEngine's Time: frame time advanced by EngineHost.RunFrame (no wall clock).
namespace UnityEngine
{
    public static class Time
    {
        // Accumulated in double; the public values are floats as in Unity.
        internal static double timeD;
        internal static double realtimeD;

        public static float deltaTime { get; internal set; }
        public static float time => (float)timeD;
        public static float realtimeSinceStartup => (float)realtimeD;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }

        internal static void Advance(float seconds)
        {
            frameCount++;
            deltaTime = seconds * timeScale;
            timeD += deltaTime;
            realtimeD += seconds;
        }

        internal static void Reset()
        {
            timeD = 0;
            realtimeD = 0;
            deltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
