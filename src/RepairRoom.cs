/*
 * Groups repair areas that share a repair duration and alarm. When asked, it damages a random
 * eligible area, skipping broken areas and the one it picked last. It nudges the game camera and
 * switches the alarm sound and lights with each spawn and repair.
 */
using System.Linq;
using UnityEngine;

public class RepairRoom : MonoBehaviour
{
    [SerializeField] float repairDuration;
    [SerializeField] RepairArea[] repairAreas;

    [SerializeField] Vector3 steerDirection;
    [SerializeField] float steerAmount;

    [SerializeField] int id;
    [SerializeField] AudioSource alarmSource;
    [SerializeField] Transform alarmLights;

    RepairArea currentArea;
    Vector3 lightsStart;

    public int Id => id;

    /// <summary>
    /// Busy when any area has a spot, or when no area is eligible. For example, with two areas, one
    /// last picked and one broken, the room counts as busy. The filter matches SpawnRepairPoint, so
    /// LevelManager only calls it when there is a candidate.
    /// </summary>
    public bool IsBusy => repairAreas.FirstOrDefault(t => t.IsBusy) != null || repairAreas.Where(t => !t.IsBusy && !t.IsBroken && t != currentArea).Count() == 0;
    public float Duration => repairDuration;

    private void Start()
    {
        for (int i = 0; i < repairAreas.Length; i++)
        {
            repairAreas[i].SetRoom(this);
        }

        if(alarmLights != null)
        {
            lightsStart = alarmLights.position;
            // Alarm lights are hidden by moving them 100 units down and shown by restoring the
            // start position.
            alarmLights.position -= Vector3.up * 100;
        }
    }

    public void SpawnRepairPoint()
    {
        // Excluding currentArea keeps the same area from being damaged twice in a row.
        RepairArea[] avaiableRepairAreas = repairAreas.Where(t => !t.IsBusy && !t.IsBroken && t != currentArea).ToArray();
        RepairArea repairArea = avaiableRepairAreas[UnityEngine.Random.Range(0, avaiableRepairAreas.Count())];
        repairArea.SpawnRepairPoint();
        currentArea = repairArea;

        // Each spawn pushes the camera along this room's steer direction.
        FindObjectOfType<GameCamera>().AddCameraMovement(steerDirection, steerAmount);
    }

    public void SetAlarmSource(bool value)
    {
        if (alarmSource != null)
        {
            alarmSource.volume = value ? 1 : 0;
        }
        if(alarmLights != null)
        {
            alarmLights.transform.position = value ? lightsStart : lightsStart - Vector3.up * 100f;
        }
    }

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor.
    /// </summary>
    private void Reset()
    {
        GetAreas();
    }

    [ContextMenu("Get Areas")]
    public void GetAreas()
    {
        repairAreas = GetComponentsInChildren<RepairArea>();
    }
}
