/*
 * Moves the player with physics from axis input, tracks tagged repair spots inside a sphere around
 * it, and runs a timed repair when a number key from 1 to 3 is pressed near a spot. Update handles
 * the pause key, spot tracking and key input. FixedUpdate either moves the body or counts a repair
 * down in two phases, a work time and then a delay, and sends the tool index to every nearby spot
 * between them. A game reset only moves the player back to its start position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerCharacter : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private Rigidbody rb;
    [SerializeField] private float movementSpeed;

    [Header("Interaction")]

    [SerializeField] string interactionTag;
    [SerializeField] private float interactionRadius;
    [SerializeField] private Vector3 interactionPivot;
    [SerializeField] private float repairDuration;
    [SerializeField] private float repairDelay;

    [Header("Animation")]
    [SerializeField] private Animator anim;
    [SerializeField] private AudioClipCollection walkClip;
    [SerializeField] private AudioClipCollection[] repairClips;

    [Header("References")]
    [SerializeField] private GameObject pauseMenu;

    [Header("Runtime")]
    [SerializeField] private List<RepairSpot> currentNearbySpots;

    /// <summary>
    /// Input is read again on every access, so one FixedUpdate samples the axes several times.
    /// </summary>
    private Vector3 MovementInput => new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
    private Vector3 startPosition;

    /// <summary>
    /// repairing covers both phases of a repair, and repairIsWaiting is true only in the delay
    /// after the spots received input.
    /// </summary>
    [SerializeField] private float repairTimer;
    [SerializeField] private bool repairing;
    [SerializeField] private int currentToolIndex;
    [SerializeField] private bool repairIsWaiting;

    private void Start()
    {
        startPosition = transform.position;
        currentNearbySpots = new List<RepairSpot>();

        GameplayEvents.Instance.OnGameReset += OnGameReset;
    }

    private void OnGameReset()
    {
        transform.position = startPosition;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            pauseMenu.SetActive(true);
        }

        UpdateNearbySpots();

        // Spot tracking above still runs during a repair, but no new repair starts until both
        // phases end or while no spot is in range.
        if (repairing || currentNearbySpots.Count == 0)
            return;

        // Builds KeyCode.Alpha1 to Alpha3 by name; key i maps to tool index i - 1, and only the
        // first pressed key counts in a frame.
        for (int i = 1; i <= 3; i++)
        {
            var key = KeyCode.None;
            Enum.TryParse($"Alpha{i}", out key);
            if (Input.GetKeyDown(key))
            {
                ProcessNumberInput(i - 1);
                break;
            }
        }
    }

    /// <summary>
    /// Compares the spots hit this frame with the tracked list: tracked spots no longer hit lose
    /// their outline and are dropped, and newly hit ones gain it and are added.
    /// </summary>
    private void UpdateNearbySpots()
    {
        // Find repair spots in range
        for (int i = 0; i < currentNearbySpots.Count; i++)
        {
            // Destroyed spots compare equal to null and are removed first, so reading their
            // transform below does not throw; stepping i back keeps the element after a removal
            // from being skipped.
            if (currentNearbySpots[i] == null)
            {
                currentNearbySpots.RemoveAt(i);
                i--;
            }
        }

        // With no distance given, the sphere sweeps downward without limit from the pivot.
        var hits = Physics.SphereCastAll(new Ray(transform.position + interactionPivot, Vector3.down), interactionRadius);
        var nearbyTransforms = new Transform[hits.Length];
        for (var i = 0; i < nearbyTransforms.Length; i++)
        {
            nearbyTransforms[i] = hits[i].transform;
        }
        // Only the tag is checked, so every tagged hit must carry a RepairSpot for the
        // GetComponent call below.
        nearbyTransforms = nearbyTransforms.Where(t => t.tag == interactionTag).ToArray();

        var currentNearbyTransforms = new Transform[currentNearbySpots.Count];
        for (int i = 0; i < currentNearbySpots.Count; i++)
        {
            currentNearbyTransforms[i] = currentNearbySpots[i].transform;
        }

        // Transforms are compared by reference: new ones are hit but not yet tracked, and stale
        // ones are tracked but no longer hit.
        var newTransforms = nearbyTransforms.Where(t => !currentNearbyTransforms.Contains(t)).ToArray();
        var deprecatedSpots = currentNearbySpots.Where(t => !nearbyTransforms.Contains(t.transform)).ToArray();

        for (var i = 0; i < deprecatedSpots.Length; i++)
        {
            deprecatedSpots[i].SetOutlineActive(false);
            currentNearbySpots.Remove(deprecatedSpots[i]);
        }

        for (var i = 0; i < newTransforms.Length; i++)
        {
            var spot = newTransforms[i].GetComponent<RepairSpot>();
            spot.SetOutlineActive(true);
            currentNearbySpots.Add(spot);
        }
    }

    private void ProcessNumberInput(int id)
    {
        if (repairing || currentNearbySpots.Count == 0)
            return;

        // Starts the work phase; FixedUpdate ends it once repairTimer drops below zero.
        currentToolIndex = id;
        repairing = true;
        repairTimer = repairDuration;

        anim.SetBool("Fixing", repairing);
        anim.SetFloat("ToolID", id);

        // Compute direction to repair spot
        var direction = (currentNearbySpots[0].transform.position - transform.position).normalized;
        // Cancel smallest coordinate
        if (Mathf.Abs(direction.x) > Mathf.Abs(direction.z))
        {
            direction = new Vector3(direction.x, 0, 0);
        }
        else
        {
            direction = new Vector3(0, 0, direction.z);
        }


        // The kept component is passed on without being normalized again; for a direction of (0.6,
        // 0, -0.8) the z test wins, so X gets 0 and Y gets -0.8.
        anim.SetFloat("X", direction.x);
        anim.SetFloat("Y", direction.z);
        anim.SetFloat("Movement", 0);  // Stop
    }

    private void FixedUpdate()
    {
        if (!repairing)
        {
            anim.SetFloat("Movement", MovementInput.magnitude);
            // Time.deltaTime equals the fixed step inside FixedUpdate, so movementSpeed is in
            // units per second.
            rb.MovePosition(rb.position + MovementInput * movementSpeed * Time.deltaTime);
            
            // Each axis updates its facing value only above 0.1, so the animator keeps the last
            // direction when input stops.
            if (Mathf.Abs(MovementInput.x) > 0.1f)
            {
                anim.SetFloat("X", MovementInput.x);
            }
            if (Mathf.Abs(MovementInput.z) > 0.1f)
            {
                anim.SetFloat("Y", MovementInput.z);
            }
        }
        else
        {
            // With repairDuration 1 and repairDelay 0.5 the player stays in place for about 1.5
            // seconds: spots get the tool index after the first second, and control returns after
            // the delay.
            repairTimer -= Time.fixedDeltaTime;
            if (repairTimer < 0)
            {
                if (!repairIsWaiting)
                {
                    anim.SetBool("Fixing", false);
                    // Spots that left range during the work time are already out of the list and
                    // receive nothing.
                    for (int i = 0; i < currentNearbySpots.Count; i++)
                    {
                        currentNearbySpots[i].ReceiveInput(currentToolIndex);
                    }
                    repairIsWaiting = true;
                    repairTimer = repairDelay;
                }
                else
                {
                    repairing = false;
                    repairIsWaiting = false;
                }
            }
        }
    }

    public void PlayRepairSound(int toolIndex)
    {
        // toolIndex must be a valid index into repairClips; the collection converts implicitly to
        // one of its clips at random.
        SoundManager.Instance.PlaySingle(repairClips[toolIndex]);
    }

    public void PlayWalkSound()
    {
        SoundManager.Instance.PlaySingle(walkClip);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Draws only the starting sphere of the cast, not its downward sweep.
        Gizmos.DrawWireSphere(transform.position + interactionPivot, interactionRadius);
    }
}
