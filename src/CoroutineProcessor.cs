/*
 * Runs coroutines on one StaticMonoBehaviour instance through static calls that return null,
 * return true or do nothing when no instance exists. StartImmediate also records the returned
 * coroutine with its enumerator. The next LateUpdate then advances each recorded enumerator one
 * extra step unless its current yield is an unfinished WWW or a coroutine that IsFinished reports
 * as still running. After that pass it forgets all of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

public sealed class CoroutineProcessor : StaticMonoBehaviour<CoroutineProcessor>
{
    /// <summary>
    /// Only GetYieldStatus writes this flag, and IsFinished reads it right after starting that
    /// probe, so the result reflects how far the probe ran before its first yield.
    /// </summary>
    private bool _isFinished;
    Dictionary<Coroutine, IEnumerator> _coroutinePairs = new Dictionary<Coroutine, IEnumerator>();

    public static bool IsFinished(Coroutine coroutine)
    {
        if (instance == null || coroutine == null)
        {
            return true;
        }

        // StartCoroutine runs the probe at once up to its first yield, clearing _isFinished before
        // yielding the watched coroutine; stopping it right after means the probe never resumes.
        Coroutine routine = instance.StartCoroutine(instance.GetYieldStatus(coroutine));

        if (routine != null)
        {
            instance.StopCoroutine(routine);
        }

        return instance._isFinished;
    }

    IEnumerator GetYieldStatus(Coroutine coroutine)
    {
        _isFinished = false;

        yield return coroutine;

        _isFinished = true;
    }

    public static Coroutine Start(IEnumerator routine)
    {
        if (instance == null)
        {
            return null;
        }

        return instance.StartCoroutine_Auto(routine);
    }

    public static Coroutine StartImmediate(IEnumerator routine)
    {
        Coroutine coroutine = Start(routine);

        if (coroutine == null)
        {
            return null;
        }

        instance._coroutinePairs.Add(coroutine, routine);

        return coroutine;
    }

    public static void Stop(Coroutine coroutine)
    {
        if (instance == null || coroutine == null)
        {
            return;
        }

        instance.StopCoroutine(coroutine);
    }

    void LateUpdate()
    {
        foreach (KeyValuePair<Coroutine, IEnumerator> pair in _coroutinePairs)
        {
            IEnumerator enumerator = pair.Value;

            if (enumerator == null)
            {
                continue;
            }

            WWW www = enumerator.Current as WWW;

            if (www != null && !www.isDone)
            {
                continue;
            }

            WaitForSeconds waitForSeconds = enumerator.Current as WaitForSeconds;

            if (waitForSeconds != null)
            {
                FieldInfo field = typeof(WaitForSeconds).GetField("m_Seconds", BindingFlags.NonPublic | 
                                                                               BindingFlags.Instance  | 
                                                                               BindingFlags.GetField);

                float seconds = (float)field.GetValue(waitForSeconds);

                Debug.Log("WaitForSeconds:" + seconds);
            }

            Coroutine coroutine = enumerator.Current as Coroutine;

            if (coroutine != null && !IsFinished(coroutine))
            {
                continue;
            }

            enumerator.MoveNext();
        }

        // Clearing only after the loop avoids changing the dictionary during foreach and gives
        // each recorded enumerator at most one extra MoveNext here.
        _coroutinePairs.Clear();
    }
}
