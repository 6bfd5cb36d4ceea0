// Stand-in for UnityEngine.Time: a fixed step of 1/60 s per frame, advanced by UnityEngine.Engine;
// realtimeSinceStartup is the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        public const float Step = 1f / 60f;
        static float _timeScale = 1f;
        public static float timeScale { get => _timeScale; set => _timeScale = value < 0f ? 0f : value; }
        static float _deltaTime;
        internal static bool inFixedStep;
        public static float deltaTime { get => inFixedStep ? fixedDeltaTime : _deltaTime; internal set => _deltaTime = value; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Inside a fixed step, Unity reports fixedTime through time; here time keeps its per-frame
        /// value whatever inFixedStep says.
        /// </summary>
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        static readonly System.Diagnostics.Stopwatch _clock = System.Diagnostics.Stopwatch.StartNew();
        public static float realtimeSinceStartup => (float)_clock.Elapsed.TotalSeconds;
        public static int frameCount { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            inFixedStep = false; _timeScale = 1f; deltaTime = 0f; unscaledDeltaTime = 0f; time = 0f; unscaledTime = 0f;
            frameCount = 0; fixedDeltaTime = 0.02f;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Step;
            deltaTime = Step * _timeScale;
            unscaledTime += Step;
            time += deltaTime;
        }
    }
}
