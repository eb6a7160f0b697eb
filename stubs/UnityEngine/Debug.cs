// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): UnityEngine.Debug,
// printing through Engine.OnLog (Console.Out without a hook) and exceptions through Engine.Report.
// The game's own global Debug (src/Debug.cs) hides this class for unqualified calls.
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message) => Engine.Log(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Engine.Log("Warning: " + message);
        public static void LogError(object message) => Engine.Log("Error: " + message);
        public static void LogException(Exception exception) => Engine.Report(exception);
    }
}
