// Stand-in for the Unity engine (UnityEngine): Time (simulated clock advanced by Engine.Step).
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Sums each simulated frame's unscaled dt, not wall-clock time as in Unity.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            realtimeSinceStartup += dt;
        }
        internal static void Reset() { deltaTime = 0f; frameCount = 0; realtimeSinceStartup = 0f; time = 0f; timeScale = 1f; timeSinceLevelLoad = 0f; }
    }
}
