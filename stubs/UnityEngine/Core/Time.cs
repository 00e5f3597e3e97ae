// Stand-in for UnityEngine.Time (Unity engine): game time, advanced by the frame loop (StandIn.Engine.AdvanceTime), never by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float unscaledTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;

        public static int frameCount { get; internal set; }
    }
}
