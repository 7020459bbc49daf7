/*
 * Lets any MonoBehaviour call the wait-until helper as an instance method; both overloads forward
 * to CoroutineUtility.WaitUntil, and the shorter one passes a delay of zero.
 */
using System;
using UnityEngine.Events;
using UnityEngine;

public static class CoroutineUtility_Extensions
{
    public static Coroutine WaitUntil(this MonoBehaviour mono, Func<bool> func, float delay, UnityAction action)
    {
        return CoroutineUtility.WaitUntil(mono, func, delay, action);
    }

    public static Coroutine WaitUntil(this MonoBehaviour mono, Func<bool> func, UnityAction action)
    {
        return CoroutineUtility.WaitUntil(mono, func, 0f, action);
    }
}
