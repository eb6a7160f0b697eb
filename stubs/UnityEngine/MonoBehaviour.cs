// Part of the stand-in for the Unity engine (a plain replacement, nothing drawn): MonoBehaviour,
// with its messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, found by
// name, private ones too), coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, enableSent, started;

        internal override void Activate()
        {
            if (!awoken) { awoken = true; Send("Awake"); }
            if (enabledFlag && go.activeState && !enableSent && !destroyed) { enableSent = true; Send("OnEnable"); }
        }

        internal override void Deactivate()
        {
            if (enableSent) { enableSent = false; Send("OnDisable"); }
            if (!go.activeInHierarchy) Engine.StopCoroutines(this, null);
        }

        internal override void OnDestroyed()
        {
            Engine.StopCoroutines(this, null);
            if (awoken) Send("OnDestroy");
            Engine.behaviours.Remove(this);
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // The instance method called name with the given number of parameters, private ones and
        // those of base classes included.
        internal static MethodInfo FindMethod(Type type, string name, int parameters = 0)
        {
            if (messages.TryGetValue((type, name + "/" + parameters), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length == parameters) { m = mi; break; }
            return messages[(type, name + "/" + parameters)] = m;
        }

        // Calls the message if the type has it; an exception is reported and swallowed.
        internal object Send(string name)
        {
            var m = FindMethod(GetType(), name);
            if (m == null) return null;
            try
            {
                var result = m.Invoke(this, null);
                // Any message that returns an IEnumerator is started as a coroutine here, Awake,
                // Update and LateUpdate included; Unity runs only some messages this way, such as
                // Start, and refuses Awake and Update as coroutines.
                if (result is IEnumerator e) return StartCoroutine(e);
                return result;
            }
            catch (TargetInvocationException ex) { Engine.Report(ex.InnerException ?? ex); }
            catch (Exception ex) { Engine.Report(ex); }
            return null;
        }

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (go == null || !go.activeInHierarchy)
            {
                Engine.Log("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null, 0);
        public Coroutine StartCoroutine(string methodName, object value) => StartCoroutine(methodName, value, 1);

        Coroutine StartCoroutine(string methodName, object value, int parameters)
        {
            var m = FindMethod(GetType(), methodName, parameters);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Engine.Log("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (go == null || !go.activeInHierarchy)
            {
                Engine.Log("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, parameters == 0 ? null : new[] { value });
            return Engine.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutines(this, c => c.Routine == routine);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, c => c.MethodName == methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Engine.CancelInvokes(this, methodName);
    }
}
