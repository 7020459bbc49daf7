/*
 * Keeps the camera at a fixed offset from the player and adds two short-lived offsets on top. One
 * is a random shake after damage. The other is a curve-driven steering push when a room spawns
 * damage. Each physics step sums all three offsets into the position. Shake runs through one
 * tracked coroutine, so a new shake replaces the one already running.
 */
using System;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    [Header("Player Tailing")]
    [SerializeField] Transform player;
    [Header("Damage Screenshake")]
    [SerializeField] float intensity;
    [SerializeField] float duration;

    [Header("Damage Steering")]
    [SerializeField] AnimationCurve steeringCurve;
    [SerializeField] float steeringDuration;

    Vector3 playerPositionOffset;

    Vector3 shakeOffset;
    Vector3 steeringOffset;

    Coroutine routine;

    private void Start()
    {
        // The offset is taken once from the scene layout, so player must be assigned before Start
        // runs.
        playerPositionOffset = transform.position - player.position;
        // The shake lasts twice as long while the level is respawning; for example, a duration of
        // 0.3 becomes 0.6.
        GameplayEvents.Instance.OnDamageTaken += () => { OnScreenShake(intensity, duration*(LevelManager.Instance.State != LevelManagerState.Respawning ? 1 : 2)); };
    }

    private void FixedUpdate()
    {
        transform.position = player.position + playerPositionOffset + steeringOffset + shakeOffset;
    }

    void OnScreenShake(float intensity, float duration)
    {
        // Ignores both curve arguments. Each call picks a fresh random point inside the unit disc
        // and places it on the horizontal XZ plane, scaled by intensity.
        void setPosition(float t, float v)
        {
            Vector2 offset = new Vector2(UnityEngine.Random.Range(-1f, 1f),
                                         UnityEngine.Random.Range(-1f, 1f));

            if (offset.magnitude > 1f)
                offset = offset.normalized;

            shakeOffset = new Vector3(offset.x, 0f, offset.y) * intensity;
        }

        // Only one shake runs at a time, so a new shake restarts with its own intensity and
        // duration.
        if (routine != null)
            StopCoroutine(routine);

        routine = StartCoroutine(CoroutineUtility.CurveRoutine(duration,
                                                               setPosition,
                                                               () => { routine = null; shakeOffset = Vector3.zero; }));
    }

    public void AddCameraMovement(Vector3 direction, float amount)
    {
        // Steering coroutines are not stored, so several can run at once. Each one writes
        // direction * amount scaled by the curve value into steeringOffset.
        StartCoroutine(CoroutineUtility.CurveRoutine(steeringDuration,
                                                   steeringCurve, (t, v) => { steeringOffset = direction * amount * v; }));

        // Steering also triggers a shake at half the damage intensity.
        OnScreenShake(intensity * 0.5f, duration);
    }
}
