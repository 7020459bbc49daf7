using System.Collections;
using UnityEngine;

/// <summary>
/// Shows and hides the CanvasGroup it sits on in turn; StartBlink while blinking keeps the one
/// blink going.
/// </summary>
public class Blink : MonoBehaviour
{
    [SerializeField] private float interval;

    private CanvasGroup group;
    private Coroutine routine;

    private void Awake()
    {
        group = GetComponent<CanvasGroup>();
    }

    public void StartBlink()
    {
        if (routine == null)
        {
            routine = StartCoroutine(BlinkRoutine());
        }
    }

    public void StopBlink()
    {
        if (routine != null)
        {
            StopCoroutine(routine);
            routine = null;
        }
        group.alpha = 1;
    }

    private IEnumerator BlinkRoutine()
    {
        while (true)
        {
            group.alpha = 1 - group.alpha;
            yield return new WaitForSeconds(interval);
        }
    }
}
