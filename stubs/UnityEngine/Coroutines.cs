// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): the coroutine
// types (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame, AsyncOperation).
// Engine.cs steps the coroutines each frame.
using System.Collections;

namespace UnityEngine
{
    public partial class YieldInstruction { }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal string MethodName;
        internal object Waiting;     // what the routine yielded last
        internal float WaitUntil;    // for WaitForSeconds: the game time to resume at
        internal int ResumeFrame;    // the earliest frame to resume in
        internal bool Done;
        internal void Stop() => Done = true;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;   // named as in Unity: CoroutineProcessor reads it by reflection
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction { }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
