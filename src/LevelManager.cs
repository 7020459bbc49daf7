/*
 * Runs the level loop as a state machine. While Running, a random countdown spawns damage in an
 * idle repair room, capped by maxActiveAreas. Fixing spots counts down spotsLeft; clearing them
 * starts a one-second success pause, then a five-second wait. After that the next wave begins with
 * two more spots and one more active area. Damage costs a life, and losing the last one starts a
 * respawn transition that resets stats, removes spots and fires the reset events.
 */
using System.Linq;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
    static LevelManager instance;

    [SerializeField] float minInterval;
    [SerializeField] float maxInterval;

    [Header("References")]
    [SerializeField] RepairRoom[] repairRooms;

    [Header("Sound")]
    [SerializeField] AudioClip soundtrack;
    [SerializeField] AudioClip impactSfx;
    [SerializeField] AudioClip deathSfx;

    [Header("Runtime")]
    [SerializeField] float currentInterval;
    [SerializeField] LevelManagerState currentState;
    [SerializeField] int spotsLeft;
    [SerializeField] int currentLives;

    int maxSpotsLeft;
    int maxActiveAreas;
    float successDelay;

    public static LevelManager Instance => instance;
    public LevelManagerState State => currentState;
    public int SpotsLeft => spotsLeft;
    public float SuccessTimer => successDelay;

    public int MaxAttacks => maxSpotsLeft;
    public int AttacksLeft => spotsLeft;
    public int CurrentLives => currentLives;


    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        RefreshDelay();
        ResetStats();
        // Overwrites the random delay from RefreshDelay, so the first spawn always comes after
        // minInterval.
        currentInterval = minInterval;
        GameplayEvents.Instance.OnSpotFixed += OnSpotFixed;
        GameplayEvents.Instance.OnDamageTaken += OnDamageTaken;
        GameplayEvents.Instance.OnOxygenChange += OnOxygenChange;

        SoundManager.Instance.PauseTrack();
        SoundManager.Instance.PlayTrack(soundtrack);
    }

    private void OnSpotFixed()
    {
        spotsLeft--;

        // Leaving Running stops spawning. Destroying the remaining spots repairs their areas
        // through RepairSpot.OnDisable.
        if (spotsLeft <= 0)
        {
            currentState = LevelManagerState.SucessPause;
            successDelay = 1f;
            WipeDangers();
        }
    }

    private void OnDamageTaken()
    {
        // Listeners get the count after the loss; for example, 2 lives reports 1.
        GameplayEvents.Instance.OnHealthChange?.Invoke(currentLives - 1);
        currentLives--;
        // Only reaching exactly zero starts the respawn sequence.
        if (currentLives == 0)
        {
            currentState = LevelManagerState.Respawning;
            GameplayEvents.Instance.OnGamePreReset?.Invoke();
            SoundManager.Instance.PlaySingle(deathSfx);
            // The first callback resets stats, removes spots and fires OnGameReset. The second
            // returns to Running and fires OnGameResetLate, which lets GameController resume.
            FindObjectOfType<TransitionScreen>().Transition(1.5f, 1.5f, () => { ResetStats(); WipeDangers(); GameplayEvents.Instance.OnGameReset?.Invoke(); },
                                                                              () => { currentState = LevelManagerState.Running; GameplayEvents.Instance.OnGameResetLate?.Invoke(); });
        }
    }

    private void OnOxygenChange(float value)
    {
        // Forcing lives to 1 makes the next damage fatal, so running out of oxygen ends the run.
        // GameController stops sending oxygen values after pre-reset, so this does not repeat
        // during respawn.
        if(value <= 0)
        {
            currentLives = 1;
            OnDamageTaken();
        }
    }

    private void ResetStats()
    {
        // Wave one has 5 spots and 2 active rooms; each later wave adds 2 spots and 1 room, so
        // wave two has 7 and 3.
        maxSpotsLeft = 5;
        spotsLeft = maxSpotsLeft;

        maxActiveAreas = 2;

        // The health event fires before currentLives is assigned.
        GameplayEvents.Instance.OnHealthChange?.Invoke(2);
        currentLives = 2;
    }

    private void WipeDangers()
    {
        RepairSpot[] spots = FindObjectsOfType<RepairSpot>();

        foreach (RepairSpot onscreenSpot in spots)
        {
            Destroy(onscreenSpot.gameObject);
        }
    }

    private void FixedUpdate()
    {
        if (currentState == LevelManagerState.Running)
        {
            currentInterval -= Time.fixedDeltaTime;

            if (currentInterval < 0)
            {
                var unusedRooms = repairRooms.Where(a => !a.IsBusy).ToArray();

                // The subtraction counts busy rooms. For example, with 4 rooms and 3 unused, 1
                // busy room is below 2, so a spawn happens. The delay is refreshed whether or not
                // anything spawned.
                if (repairRooms.Length - unusedRooms.Length < maxActiveAreas)
                {
                    if (unusedRooms.Length > 0)
                    {
                        unusedRooms[UnityEngine.Random.Range(0, unusedRooms.Length)].SpawnRepairPoint();
                        SoundManager.Instance.PlaySingle(impactSfx);
                    }
                    else Debug.Log("Found no area");
                }

                RefreshDelay();
            }
        }

        if (currentState == LevelManagerState.SucessPause)
        {
            // The success pause lasts one second, then the Waiting state counts down five seconds.
            successDelay -= Time.fixedDeltaTime;
            if (successDelay < 0)
            {
                currentState = LevelManagerState.Waiting;
                successDelay = 5;
            }
        }

        if(currentState == LevelManagerState.Waiting)
        {
            successDelay -= Time.fixedDeltaTime;
            if (successDelay < 0)
            {
                currentState = LevelManagerState.Running;
                // Wave growth: more spots to fix and more rooms allowed to be damaged at once.
                maxSpotsLeft += 2;
                maxActiveAreas += 1;
                spotsLeft = maxSpotsLeft;
            }
        }
    }

    private void RefreshDelay()
    {
        currentInterval = UnityEngine.Random.Range(minInterval, maxInterval);
    }
}
