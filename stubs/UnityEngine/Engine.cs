// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): the frame loop.
// Engine is the stand-in's own API (not Unity's), used by the start program and the tests:
//   RunFrame(dt): advance Time; run pending Starts, Update, Invokes, coroutines, LateUpdate, a pending
//   scene load, then the WaitForEndOfFrame coroutines; destroys requested with Destroy happen
//   between these steps. RunFrames(n), RunUntil(cond, maxFrames), Reset().
//   OnException / OnLog / OnSceneLoaded: hooks; without a hook, exceptions go to Console.Error and
//   logs to Console.Out. QuitRequested is set by Application.Quit.
// Time never comes from the wall clock; only while a WWW is in flight does RunFrame sleep ~1 ms so
// that real network replies can arrive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour mb, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static bool endOfFramePhase;

        public static Action<Exception> OnException;
        public static Action<string> OnLog;
        public static Action<string> OnSceneLoaded;
        public static bool QuitRequested { get; internal set; }
        public static bool InFrame { get; private set; }

        internal static void Report(Exception e)
        {
            if (OnException != null) OnException(e);
            else Console.Error.WriteLine(e);
        }

        internal static void Log(string message)
        {
            if (OnLog != null) OnLog(message);
            else Console.WriteLine(message);
        }

        // ---- the frame ----
        public static void RunFrame(float deltaTime = 1f / 60f)
        {
            if (WWW.InFlight > 0) Thread.Sleep(1);
            Time.frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            InFrame = true;
            try
            {
                FlushDestroys();
                foreach (var mb in behaviours.ToArray())
                    if (Runs(mb) && !mb.started) { mb.started = true; mb.Send("Start"); }
                FlushDestroys();
                foreach (var mb in behaviours.ToArray())
                    if (Runs(mb) && mb.started) mb.Send("Update");
                RunInvokes();
                FlushDestroys();
                StepCoroutines();
                FlushDestroys();
                foreach (var mb in behaviours.ToArray())
                    if (Runs(mb) && mb.started) mb.Send("LateUpdate");
                FlushDestroys();
                SceneManagement.SceneManager.LoadPending();
                endOfFramePhase = true;
                StepCoroutines();
                FlushDestroys();
            }
            finally { InFrame = false; endOfFramePhase = false; }
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabledFlag && mb.go.activeState;

        public static void RunFrames(int n, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < n && !QuitRequested; i++) RunFrame(deltaTime);
        }

        // Runs frames until cond() holds (true) or maxFrames ran (false).
        public static bool RunUntil(Func<bool> cond, int maxFrames = 10000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                RunFrame(deltaTime);
            }
            return cond();
        }

        // Destroys every object (DontDestroyOnLoad ones too) without sending messages, and clears time,
        // coroutines, invokes, the current scene and the PlayerPrefs cache. Settings stay: HostMap,
        // the data root, the scene table and the hooks.
        public static void Reset()
        {
            foreach (var go in gameObjects.ToArray()) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            gameObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroys.Clear();
            invokes.Clear();
            Time.Reset();
            QuitRequested = false;
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.Reset();
            Resources.Reset();
            Random.Reset();
        }

        // ---- destroy and invoke ----
        internal static void ScheduleDestroy(Object obj, float time) => destroys.Add((obj, time));

        static void FlushDestroys()
        {
            var due = destroys.Where(d => d.time <= Time.time).ToList();
            destroys.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) Object.DestroyNow(d.obj);
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float delay) => invokes.Add((mb, method, Time.time + delay));
        internal static void CancelInvokes(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.mb == (object)mb && i.method == method);

        static void RunInvokes()
        {
            var due = invokes.Where(i => i.time <= Time.time).ToList();
            invokes.RemoveAll(i => i.time <= Time.time);
            foreach (var i in due)
            {
                if (i.mb.destroyed) continue;
                if (MonoBehaviour.FindMethod(i.mb.GetType(), i.method) == null) Log("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.method + " couldn't be called.");
                else i.mb.Send(i.method);
            }
        }

        // ---- coroutines ----
        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine { Owner = owner, Routine = routine, MethodName = method };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in coroutines)
                if (co.Owner == (object)owner && (match == null || match(co))) co.Done = true;
        }

        static void Step(Coroutine co)
        {
            bool more;
            try { more = co.Routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more || co.Done) { co.Done = true; return; }
            var y = co.Routine.Current;
            co.Waiting = y;
            co.ResumeFrame = Time.frameCount + 1;
            if (y is WaitForSeconds w) co.WaitUntil = Time.time + w.m_Seconds;
            else if (y is WaitForEndOfFrame && !endOfFramePhase) co.ResumeFrame = Time.frameCount;
            else if (y is IEnumerator nested) co.Waiting = Start(co.Owner, nested, null);
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co.ResumeFrame) return false;
            switch (co.Waiting)
            {
                case WaitForSeconds _: return Time.time >= co.WaitUntil;
                case WaitForEndOfFrame _: return endOfFramePhase;
                case Coroutine c: return c.Done;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.Done) continue;
                if (co.Owner.destroyed) { co.Done = true; continue; }
                if (Ready(co)) Step(co);
            }
            coroutines.RemoveAll(c => c.Done);
        }
    }
}
