// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): UnityEngine.Debug,
// printing through Engine.OnLog (Console.Out without a hook).
// The game's own global Debug (src/Debug.cs) hides this class for unqualified calls.
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
        public static void LogError(object message) => Engine.Log("Error: " + message);
    }
}
