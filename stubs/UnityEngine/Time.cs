/* Stand-in for UnityEngine.Time (Unity engine clock): game time advanced by the stand-in frame loop
 * (Engine.Step calls Advance once a frame) and real time from a stopwatch. */
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }

        // One frame of dt real seconds.
        internal static void Advance(float dt)
        {
            if (dt < 0f) dt = 0f;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt;
            time += deltaTime;
            frameCount++;
        }
    }
}
