// Stand-in for UnityEngine.Time (Unity engine): the real clock, advanced by EngineHost.Frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static float s_fTime;
        internal static float s_fDeltaTime;
        internal static int s_n32FrameCount;

        public static float time
        {
            get { return s_fTime; }
        }

        public static float deltaTime
        {
            get { return s_fDeltaTime; }
        }

        public static float realtimeSinceStartup
        {
            get { return EngineHost.RealTime; }
        }

        public static int frameCount
        {
            get { return s_n32FrameCount; }
        }

        public static float timeScale { get; set; } = 1f;
    }
}
