/*
 * Menu resets the shared state and boots the build list: it seeds Random with 1, clears Heard,
 * routes each host output line into it, then runs one fixed step. Level then presses start and
 * runs 1.52 s, past the fade into the level scene. Reach puts the player one unit to the right of
 * a spot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's scenes through the stand-in and keeps what was heard and logged.
/// </summary>
public static class Game
{
    public static readonly List<string> Heard = new List<string>();

    public static void Menu()
    {
        UnityEngine.Random.InitState(1);
        Heard.Clear();
        Host.Output = Heard.Add;
        Host.Start(Scenes.BuildList);
        Program.Run(Time.fixedDeltaTime);
    }

    public static void Level()
    {
        Menu();
        Program.Play("start");
        Program.Run(1.52f);
    }

    public static RepairSpot Spawn(int room)
    {
        Scenes.Rooms[room].SpawnRepairPoint();
        return Object.FindObjectsOfType<RepairSpot>().Last();
    }

    public static void Reach(RepairSpot spot) => Scenes.Player.transform.position = spot.transform.position + new Vector3(1, 0, 0);

    public static Image[] Bars(string hud) => Scenes.Get<Image[]>(Scenes.Get<HudController>(Scenes.Hud, hud), "Bars");
}
