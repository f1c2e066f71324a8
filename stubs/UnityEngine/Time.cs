// Stand-in for UnityEngine (the engine is not rebuilt): Time, advanced by the frame loop.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static Stopwatch s_watch = Stopwatch.StartNew();

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        // Real time, never behind the game time that the loop has run (frames stepped without sleeping count too).
        public static float realtimeSinceStartup
        {
            get { return Math.Max((float)s_watch.Elapsed.TotalSeconds, unscaledTime); }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            s_watch = Stopwatch.StartNew();
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
