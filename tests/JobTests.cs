/*
 * xUnit tests of the game's behaviour from start to finish. Each test starts fresh through
 * Game.Menu or Game.Level, drives the game with Program.Play commands and Program.Run time spans
 * in seconds, and then checks the captured Heard lines, scene objects and private fields read
 * through Scenes.Get. Heard, Host, the random seed and Time.timeScale are static, so every test
 * relies on those helpers resetting them first, and the assembly attribute in Game.cs keeps tests
 * from running in parallel.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;
using static Scenes;

public class JobTests
{
    private static AudioSource Ambience => GameObject.FindGameObjectsWithTag("AmbientSfx")[0].GetComponent<AudioSource>();

    [Fact]
    public void MenuMusic()
    {
        Menu();
        Assert.Contains("sound: menu music", Heard);
    }

    [Fact]
    public void StartFadesOutAndLoadsTheLevel()
    {
        Menu();
        Program.Play("start");
        Assert.Contains("sound: button", Heard);
        Assert.Equal("FadeOut", Get<Animator>(Scenes.MenuScripts, "fadeAnim").values["state"]);
        Assert.True(Get<Image>(Scenes.MenuScripts, "fadeImage").raycastTarget);
        // The fade keeps the menu loaded 1.4 s after start, and the level is in place by 1.5 s.
        Program.Run(1.4f);
        Assert.Equal("Menu", Host.Scene);
        Program.Run(0.1f);
        Assert.Equal("Level", Host.Scene);
    }

    [Fact]
    public void MuteOnTheMenuHoldsInTheLevel()
    {
        Menu();
        Program.Play("mute");
        Assert.Equal("sound off", Get<Image>(Scenes.MenuScripts, "mutedImg").sprite.name);
        Program.Play("start");
        Program.Run(1.52f);
        // Mute was pressed before start, so neither the start button nor the level track is heard;
        // only the menu music from before the mute remains.
        Assert.Equal(new[] { "sound: menu music" }, Heard);
        Program.Play("esc");
        Program.Play("mute");
        // By now mute has been pressed again from the pause menu, which brings sound back, so the
        // level track and the pause close sound are heard.
        Assert.Contains("sound: level music", Heard);
        Assert.Contains("sound: pause close", Heard);
    }

    [Fact]
    public void QuitPlaysTheButtonAndEnds()
    {
        Menu();
        Program.Play("quit");
        Assert.Contains("sound: button", Heard);
        Assert.True(Host.QuitRequested);
    }

    [Fact]
    public void ChangeSceneLoadsOnlyScenesInTheBuildList()
    {
        Menu();
        Program.Play("scene Credits");
        Assert.Equal("Menu", Host.Scene);
        Assert.Contains(Heard, line => line.Contains("'Credits' couldn't be loaded"));
        Program.Play("scene Level");
        Assert.Equal("Level", Host.Scene);
    }

    [Fact]
    public void LevelStartsWithItsTrackFiveRepairsAndTwoLives()
    {
        Level();
        Assert.Equal("sound: level music", Heard[^2]);
        Assert.Equal("5/5", Scenes.Counter.text);
        Assert.Equal(2, Bars("reactorBars").Count(b => b.enabled));
        Assert.Equal(new Color(0, 255, 0), Bars("reactorBars")[0].color);
        Assert.Equal(1, Scenes.OxygenBar.fillAmount);
        Assert.All(Bars("energyBars"), b => Assert.True(b.enabled));
    }

    [Fact]
    public void DamageOpensASpotInAFreeRoom()
    {
        Level();
        // 3.1 s into the level the first damage has come, and exactly one spot is open.
        Program.Run(3.1f);
        var area = Object.FindObjectsOfType<RepairArea>().Single(a => a.IsBusy);
        Assert.Single(Object.FindObjectsOfType<RepairSpot>());
        Assert.Contains("sound: impact", Heard);
        Assert.Contains($"sound: {area.Type} alarm", Heard);
        Assert.True(Scenes.Warnings[area.RoomId].activeSelf);
        // The player starts at x 0, so a camera x other than 0 shows the camera has been moved off
        // the player.
        Assert.NotEqual(0, Object.FindObjectOfType<GameCamera>().transform.position.x);
        Assert.False(Get<GameObject>(area, "mainObj").activeSelf);
        Assert.True(Get<GameObject[]>(area, "brokenObjs")[0].activeSelf);
    }

    [Fact]
    public void MovingKeepsTheFacingAndTheCameraFollowsAtItsOffset()
    {
        Level();
        Spawn(0);
        Program.Play("left 1");
        Program.Play("up 0.5");
        var player = Scenes.Player.transform.position;
        // Starting from x 0, one second left ends at -4 and half a second up ends at z 2, so the
        // player covers 4 units a second on each axis.
        Assert.Equal(-4, player.x, 3);
        Assert.Equal(2, player.z, 3);
        // X keeps the -1 from the left move although the last move was up.
        Assert.Equal(-1f, Scenes.Player.GetComponent<Animator>().values["X"]);
        var camera = Object.FindObjectOfType<GameCamera>().transform.position;
        Assert.Equal((player.x, player.z - 8), (camera.x, camera.z));
    }

    [Fact]
    public void SpotsInReachAreOutlined()
    {
        Level();
        var outline = Spawn(0).GetComponentsInChildren<Image>()[1];
        // 1.5 s left, 6 units at that speed, brings the player within reach of the room 0 spot and
        // its second child image lights up; 1.5 s right goes back out of reach.
        Program.Play("left 1.5");
        Assert.True(outline.enabled);
        Program.Play("right 1.5");
        Assert.False(outline.enabled);
    }

    [Fact]
    public void OnlyTheRightToolRepairs()
    {
        Level();
        Program.Play("1");
        Assert.False(Scenes.Player.GetComponent<Animator>().values.ContainsKey("Fixing"));
        var spot = Spawn(0);
        var area = Object.FindObjectsOfType<RepairArea>().Single(a => a.IsBusy);
        Reach(spot);
        Program.Play("2");
        Program.Play("1");
        // Reach leaves the player one unit right of the spot, so a facing X of -1 points left
        // toward it.
        Assert.Equal(-1f, Scenes.Player.GetComponent<Animator>().values["X"]);
        Program.Run(1.5f);
        // The spot still converts to true 1.5 s after the wrong tool and then the right one; a
        // further press of 1 removes it within 1.2 s.
        Assert.True(spot);
        Program.Play("1");
        Program.Run(1.2f);
        Assert.False(spot);
        // One repair takes the count of attacks left from 5 to 4, brings back the main object and
        // silences the room's alarm.
        Assert.Equal(4, LevelManager.Instance.AttacksLeft);
        Assert.True(Get<GameObject>(area, "mainObj").activeSelf);
        Assert.Equal(0, Get<AudioSource>(Scenes.Rooms[0], "alarmSource").volume);
    }

    [Fact]
    public void FiveRepairsEndTheWaveAndTheNextIsLarger()
    {
        Level();
        var level = LevelManager.Instance;
        while (level.State == LevelManagerState.Running)
        {
            Program.Run(0.1f);
            var spot = Object.FindObjectOfType<RepairSpot>();
            // Every 0.1 s, while no repair is running, the loop moves the player to an open spot
            // and presses the digit one above the spot's Id value, until the level leaves Running.
            if (spot && !Get<bool>(Scenes.Player, "repairing"))
            {
                Reach(spot);
                Program.Play($"{(float)spot.GetComponent<Animator>().values["Id"] + 1}");
            }
        }
        // "!" marks a finished wave; 1.1 s later every spot is gone and the counter ends in "...".
        Assert.Equal("!", Scenes.Counter.text);
        Program.Run(1.1f);
        Assert.Empty(Object.FindObjectsOfType<RepairSpot>());
        Assert.EndsWith("...", Scenes.Counter.text);
        Program.Run(5f);
        // 5 s later the next wave asks for 7 repairs instead of 5 and allows 3 active areas.
        Assert.Equal("7/7", Scenes.Counter.text);
        Assert.Equal(3, Get<int>(level, "maxActiveAreas"));
    }

    [Fact]
    public void AnEngineLeftBrokenCostsALife()
    {
        Level();
        Spawn(1);
        var area = Object.FindObjectsOfType<RepairArea>().Single(a => a.IsBusy);
        Assert.True(Get<GameObject[]>(area, "breakingObjects")[0].activeSelf);
        // An engine spot left open for 15.1 s costs one of the two lives, leaving one reactor bar,
        // now yellow, and two active slots.
        Program.Run(15.1f);
        Assert.Equal(1, LevelManager.Instance.CurrentLives);
        Assert.Equal(1, Bars("reactorBars").Count(b => b.enabled));
        Assert.Equal(new Color(255, 255, 0), Bars("reactorBars")[0].color);
        Assert.Equal(2, Scenes.Slots.Count(s => s.activeSelf));
        Assert.Contains("sound: engine break", Heard);
        Assert.True(area.IsBroken);
        Assert.True(Get<GameObject[]>(area, "brokenObjs")[0].activeSelf);
    }

    [Fact]
    public void OpenHullSpotsDrainOxygenUntilTheGameIsLost()
    {
        Level();
        Spawn(0);
        Spawn(0);
        Program.Run(4.1f);
        // Two hull spots open for 4.1 s leave oxygen between 0.8 and 0.85, which at one bar per
        // tenth lights 8 bars.
        Assert.InRange(Scenes.OxygenBar.fillAmount, 0.8f, 0.85f);
        Assert.Equal(8, Bars("oxygenBars").Count(b => b.enabled));
        Assert.True(Get<UnityEngine.Rendering.PostProcessing.Vignette>(Scenes.Hud, "vignette").intensity.value > 0.5f);
        Assert.Equal(0, Scenes.Black.color.a);
        // 14 s more and the black overlay starts to show; 7.5 s after that the level is
        // respawning.
        Program.Run(14);
        Assert.True(Scenes.Black.color.a > 0);
        Program.Run(7.5f);
        Assert.Equal(LevelManagerState.Respawning, LevelManager.Instance.State);
    }

    [Fact]
    public void GameOverResetsTheLevel()
    {
        Level();
        var hull = Spawn(0);
        Spawn(1);
        Spawn(1);
        Scenes.Player.transform.position = new Vector3(3, 0, 0);
        Program.Run(15.1f);
        // 15.1 s with one hull spot and two engine spots ends the game: the counter shows "[404]"
        // and the death sound plays.
        Assert.Equal("[404]", Scenes.Counter.text);
        Assert.Contains("sound: death", Heard);
        Program.Run(0.6f);
        // 0.6 s later the camera is running a coroutine, and one second after that the reset has
        // happened.
        Assert.NotNull(Get<Coroutine>(Object.FindObjectOfType<GameCamera>(), "routine"));
        Program.Run(1f);
        Assert.Contains("log: Called reset!", Heard);
        Assert.Equal("5/5", Scenes.Counter.text);
        Assert.Equal(2, LevelManager.Instance.CurrentLives);
        // The reset destroys the hull spot, returns the player to x 0, restores every area's main
        // object and refills oxygen to 1.
        Assert.False(hull);
        Assert.Equal(0, Scenes.Player.transform.position.x);
        Assert.True(Object.FindObjectsOfType<RepairArea>().All(a => Get<GameObject>(a, "mainObj").activeSelf));
        Assert.Equal(1, Get<StateController>(Scenes.Hud, "oxygen").getState());
        Program.Run(1.5f);
        // 1.5 s after the reset the level is running again and the fade is fully clear.
        Assert.Equal(LevelManagerState.Running, LevelManager.Instance.State);
        Assert.Equal(0, Scenes.Fade.alpha);
    }

    [Fact]
    public void TabOpensAndClosesTheHud()
    {
        Level();
        var hud = Get<Animator>(Scenes.Hud, "hud");
        Program.Play("tab");
        Assert.Equal("enter", hud.values["trigger"]);
        Assert.Equal("sound: hud open", Heard[^1]);
        Program.Play("tab");
        Assert.Equal("exit", hud.values["trigger"]);
        Assert.Equal("sound: hud close", Heard[^1]);
    }

    [Fact]
    public void LightsFollowEnergy()
    {
        Level();
        Spawn(1);
        Program.Run(2);
        var energy = Get<StateController>(Scenes.Hud, "energy").getState();
        Assert.True(energy < 1);
        // Once an engine spot has brought energy below 1, every light's intensity matches the
        // energy state to four decimal places.
        Assert.All(Object.FindObjectsOfType<Light>(), light => Assert.Equal(energy, light.intensity, 4));
    }

    [Fact]
    public void EscapePausesAndThePauseMenuMutesAndLeaves()
    {
        Level();
        Program.Play("esc");
        Assert.True(Scenes.Pause.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("sound: pause open", Heard[^1]);
        Program.Play("esc");
        Assert.False(Scenes.Pause.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("sound: pause close", Heard[^1]);
        Program.Play("esc");
        Program.Play("mute");
        Assert.True(Ambience.mute);
        Assert.Equal("sound off", Get<Image>(Scenes.Pause.GetComponent<PauseMenu>(), "muteButton").sprite.name);
        Program.Play("menu");
        Program.Run(Time.fixedDeltaTime);
        Assert.Equal("Menu", Host.Scene);
        // Leaving for the menu from a pause restores a time scale of 1, and exactly one
        // SoundManager exists afterwards.
        Assert.Equal(1, Time.timeScale);
        Assert.Single(Object.FindObjectsOfType<SoundManager>());
    }

    [Fact]
    public void AmbientSoundEnabledWhileSfxIsOffStartsMuted()
    {
        Level();
        var ambience = Ambience;
        ambience.gameObject.SetActive(false);
        SoundManager.Instance.SfxOn = false;
        // The ambience picks up the off setting when it is enabled again.
        ambience.gameObject.SetActive(true);
        Assert.True(ambience.mute);
    }

    [Fact]
    public void WalkAndRepairEventsPlayAClipOfTheirCollection()
    {
        Level();
        Heard.Clear();
        Scenes.Player.PlayWalkSound();
        Scenes.Player.PlayRepairSound(1);
        Scenes.Player.PlayRepairSound(2);
        // Three calls give two lines, a step clip and the wrench clip, so one of the two repair
        // calls is expected to play nothing.
        Assert.Equal(2, Heard.Count);
        Assert.StartsWith("sound: step", Heard[0]);
        Assert.Equal("sound: wrench", Heard[1]);
    }

    [Fact]
    public void WaitUntilRunsOnceAfterTheConditionAndDelay()
    {
        Menu();
        var ready = false;
        var runs = 0;
        Scenes.MenuScripts.WaitUntil(() => ready, 0.5f, () => runs++);
        Program.Run(1);
        ready = true;
        // The condition turns true only after 1 s, so 0.4 s later the 0.5 s delay has not yet
        // passed and nothing has run; one second more runs the action exactly once.
        Program.Run(0.4f);
        Assert.Equal(0, runs);
        Program.Run(1);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void EditorCommandsFillLightsAreasAndSources()
    {
        Level();
        // The HUD's two lights, room 0's two repair areas and the ambient source must already be
        // filled in when the level starts.
        Assert.Equal(2, Get<Light[]>(Scenes.Hud, "lights").Length);
        Assert.Equal(2, Get<RepairArea[]>(Scenes.Rooms[0], "repairAreas").Length);
        Assert.Same(Ambience, Get<AudioSource>(Object.FindObjectOfType<AmbientSound>(), "source"));
    }

    [Fact]
    public void RepairEquipmentNeverGoesBelowZero()
    {
        Level();
        var oxygen = Get<StateController>(Scenes.Hud, "oxygen");
        oxygen.SetDamagedEquipment(1);
        oxygen.repairEquipment();
        oxygen.repairEquipment();
        Assert.Equal(0, Get<int>(oxygen, "damagedEquipment"));
    }
}
