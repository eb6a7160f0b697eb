// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): Time. The values
// are advanced by Engine.RunFrame only (never the wall clock), so runs are deterministic.
namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }
}
