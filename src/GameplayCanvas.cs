/*
 * Drives the gameplay HUD. Start subscribes once to gameplay events that update health slots, the
 * oxygen bar and the reset flag. Each frame, Update lights a warning for every room with a busy
 * repair area and writes a status text chosen by the level manager's state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameplayCanvas : MonoBehaviour
{
    [SerializeField] private Text output;
    [SerializeField] private Image oxygenBar;
    [SerializeField] private GameObject[] slots;
    [SerializeField] private GameObject[] dangerWarnings;
    [SerializeField] private PlayerCharacter player;

    private RepairArea[] areas;

    /// <summary>
    /// False from reset until late reset, so Update does not overwrite the "5/5" written during
    /// reset.
    /// </summary>
    private bool active;

    private void Start() 
    {
        active = true;

        // Repair areas are gathered only once, so areas created after Start never raise warnings.
        areas = FindObjectsOfType<RepairArea>();

        GameplayEvents.Instance.OnHealthChange += value =>
        {
            // Slot i is shown only when i is at least the health value; with value 2 and five
            // slots, slots 0 and 1 hide and 2 to 4 show.
            for (var i = 0; i < slots.Length; i++)
            {
                slots[i].SetActive(i >= value);
            }
        };
        GameplayEvents.Instance.OnOxygenChange += value =>
        {
            oxygenBar.fillAmount = value;
        };
        // Both reset handlers run in the order they were added, so the flag is cleared before the
        // text is written.
        GameplayEvents.Instance.OnGameReset += () =>
        {
            active = false;
        };
        GameplayEvents.Instance.OnGameReset += () =>
        {
            output.text = "5/5";
        };
        GameplayEvents.Instance.OnGameResetLate += () =>
        {
            active = true;
        };
    }

    private void Update()
    {
        if (!active)
            return;

        UpdateDangers();

        // Any state not listed in the switch leaves the text empty.
        var text = "";

        switch (LevelManager.Instance.State)
        {
            case LevelManagerState.Running:
                text = $"{LevelManager.Instance.AttacksLeft}/{LevelManager.Instance.MaxAttacks}";
                break;

            case LevelManagerState.SucessPause:
                text = "!";
                break;

            case LevelManagerState.Waiting:
                // One decimal with rounding, so a timer of 2.349 reads "2.3...".
                text = LevelManager.Instance.SuccessTimer.ToString("0.0") + "...";
                break;

            case LevelManagerState.Respawning:
                text = "[404]";
                break;
        }

        output.text = text;
    }

    private void UpdateDangers()
    {
        var roomIds = new List<int>();

        for (var i = 0; i < areas.Length; i++)
        {
            if (areas[i].IsBusy)
            {
                roomIds.Add(areas[i].RoomId);
            }
        }

        // Warning i lights when any busy area has RoomId i, so the warnings array is indexed by
        // room id, and ids at or past its length show nothing.
        for (var i = 0; i < dangerWarnings.Length; i++)
        {
            dangerWarnings[i].SetActive(roomIds.Contains(i));
        }
    }
}
