/*
 * Represents one breakable spot inside a RepairRoom. Spawning places a RepairSpot at a random
 * point between startPoint and endPoint, shows damage visuals by type and turns on the room alarm.
 * The spot reports back through SetRepaired, which restores the visuals. A failed Engine repair
 * instead marks the area broken, so its room stops choosing it. A game reset clears the broken
 * state and hides the damage objects.
 */
using System;
using UnityEngine;


public class RepairArea : MonoBehaviour
{
    [SerializeField] DamageType type;
    [SerializeField] GameObject pointPrefab;
    [SerializeField] Transform startPoint;
    [SerializeField] Transform endPoint;

    [Header("Feedbacks")]
    [SerializeField] bool hideMainObj;
    [SerializeField] GameObject mainObj;
    [SerializeField] AudioSource breakSfx;
    [SerializeField] GameObject[] breakingObjects;
    [SerializeField] GameObject[] brokenObjs;

    [SerializeField] bool broken;

    RepairRoom room;
    RepairSpot currentPoint;

    /// <summary>
    /// Busy while its spot exists; Unity's null check turns true once the spot is destroyed.
    /// </summary>
    public bool IsBusy => currentPoint != null;
    public bool IsBroken => broken;
    public DamageType Type => type;

    /// <summary>
    /// Needs SetRoom, called from RepairRoom.Start, before use.
    /// </summary>
    public int RoomId => room.Id;
    public Vector3 ActiveSpot => currentPoint ? currentPoint.transform.position : transform.position;

    private void Start()
    {
        GameplayEvents.Instance.OnGameReset += () => { broken = false; ToggleBrokenObjs(false); for (int i = 0; i < breakingObjects.Length; i++) breakingObjects[i].gameObject.SetActive(false); };
    }

    public void SetRoom(RepairRoom room) => this.room = room;

    public void SpawnRepairPoint()
    {
        // A random fraction picks the spot; for example, 0.25 lands a quarter of the way from
        // startPoint to endPoint.
        Vector3 pos = Vector3.Lerp(startPoint.position, endPoint.position, UnityEngine.Random.Range(0f, 1f));
        currentPoint = Instantiate(pointPrefab, pos, Quaternion.identity).GetComponent<RepairSpot>();
        // The repair time comes from the owning room, so every area in a room shares one duration.
        currentPoint.Startup(this, type, room.Duration);

        if (type == DamageType.Hull)
        {
            ToggleBrokenObjs(true);
        }

        if(type == DamageType.Engine)
        {
            for (int i = 0; i < breakingObjects.Length; i++)
                breakingObjects[i].gameObject.SetActive(true);
        }

        room.SetAlarmSource(true);
    }

    public void SetRepaired(bool successfull)
    {
        // Every result except a failed Engine repair restores the intact object and hides the
        // damage visuals.
        if (type != DamageType.Engine || successfull)
        {
            if (!mainObj)
                return;

            mainObj.SetActive(true);

            for (int i = 0; i < brokenObjs.Length; i++)
                brokenObjs[i].SetActive(false);
            for (int i = 0; i < breakingObjects.Length; i++)
                breakingObjects[i].gameObject.SetActive(false);
        }
        else
        {
            for (int i = 0; i < breakingObjects.Length; i++)
                breakingObjects[i].gameObject.SetActive(false);
            // A broken area is filtered out of RepairRoom's choices until OnGameReset clears it.
            broken = true;
            ToggleBrokenObjs(true);
            breakSfx.Play();
        }

        room.SetAlarmSource(false);
    }

    private void ToggleBrokenObjs(bool isBroken)
    {
        // Swaps the intact object for the broken ones; mainObj must be assigned.
        mainObj.SetActive(!isBroken);

        for (int i = 0; i < brokenObjs.Length; i++)
            brokenObjs[i].SetActive(isBroken);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;

        if (startPoint)
            Gizmos.DrawWireSphere(startPoint.position, 0.5f);

        if (endPoint)
            Gizmos.DrawWireSphere(endPoint.position, 0.5f);
    }
}
