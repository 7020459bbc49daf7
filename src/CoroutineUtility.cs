using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public static class CoroutineUtility
{
    public static Coroutine WaitUntil(MonoBehaviour mono, Func<bool> func, float delay, UnityAction action)
    {
        return mono.StartCoroutine(WaitUntilRoutine(func, delay, action));
    }

    private static IEnumerator WaitUntilRoutine(Func<bool> func, float delay, UnityAction action)
    {
        while (!func())
        {
            yield return null;
        }
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }
        action();
    }

    public static IEnumerator CurveRoutine(float duration, Action<float, float> step, Action onEnd)
    {
        return CurveRoutine(duration, null, step, onEnd);
    }

    public static IEnumerator CurveRoutine(float duration, AnimationCurve curve, Action<float, float> step)
    {
        return CurveRoutine(duration, curve, step, null);
    }

    /// <summary>
    /// Calls step(t, v) every frame, t going from 0 to 1 over duration and v the curve's value at t
    /// (t itself without a curve); the last call is at t = 1.
    /// </summary>
    private static IEnumerator CurveRoutine(float duration, AnimationCurve curve, Action<float, float> step, Action onEnd)
    {
        var t = 0f;
        while (true)
        {
            step(t, curve != null ? curve.Evaluate(t) : t);
            if (t >= 1f)
            {
                break;
            }
            yield return null;
            t = Mathf.Clamp01(t + Time.deltaTime / duration);
        }
        onEnd?.Invoke();
    }
}
