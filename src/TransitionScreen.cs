/*
 * Fades a canvas group in, holds it, runs an action halfway through the hold, then fades out and
 * runs a follow-up action. Every step uses unscaled time, so the sequence also runs while the time
 * scale is 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionScreen : MonoBehaviour
{
    [SerializeField] private CanvasGroup group;

    public void Transition(float duration, float stopDelay, Action action, Action postAction)
    {
        StartCoroutine(Transition_Routine(duration, stopDelay, action, postAction));
    }

    private IEnumerator Transition_Routine(float duration, float delay, Action action, Action postAction)
    {
        var t = 0f;

        while (t < 1f)
        {
            // Each fade takes half of duration: with duration 1, t rises by deltaTime / 0.5 per
            // frame and reaches 1 after about 0.5 seconds.
            t += Time.unscaledDeltaTime / (duration / 2);
            t = Mathf.Clamp01(t);
            group.alpha = t;
            yield return new WaitForEndOfFrame();
        }

        // The delay is split around the action, so with a delay of 1 the screen stays opaque for
        // 0.5 seconds before and after it.
        yield return new WaitForSecondsRealtime(delay / 2);

        action?.Invoke();

        yield return new WaitForSecondsRealtime(delay / 2);

        t = 0f;

        while (t < 1f)
        {
            t += Time.unscaledDeltaTime / (duration / 2);
            t = Mathf.Clamp01(t);
            group.alpha = 1 - t;
            yield return new WaitForEndOfFrame();
        }

        // Runs only after the fade-out, when the group is fully transparent.
        postAction?.Invoke();
    }
}
