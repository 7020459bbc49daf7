/*
 * Tests of the number rules behind the HUD bars, oxygen and room choice, started through
 * Game.Level and driven with Program.Run and Program.Play.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;
using static Scenes;

public class RuleTests
{
    [Fact]
    public void HudBarsLightOnePerTenthAndBlinkOnceWhileRed()
    {
        Level();
        var hud = Get<HudController>(Scenes.Hud, "oxygenBars");
        var group = hud.GetComponent<CanvasGroup>();
        // 47 lights 4 bars in yellow and 65 turns them green; at 34 they go red and the blink
        // hides the group.
        hud.setState(47);
        Assert.Equal(4, Bars("oxygenBars").Count(b => b.enabled));
        Assert.Equal(new Color(255, 255, 0), Bars("oxygenBars")[0].color);
        hud.setState(65);
        Assert.Equal(new Color(0, 255, 0), Bars("oxygenBars")[0].color);
        hud.setState(34);
        var blink = Get<Coroutine>(Get<Blink>(hud, "blink"), "routine");
        Assert.Equal(new Color(255, 0, 0), Bars("oxygenBars")[0].color);
        Assert.Equal(0, group.alpha);
        hud.setState(20);
        // Dropping further to 20 keeps the same blink coroutine, and 90 shows the group again.
        Assert.Same(blink, Get<Coroutine>(Get<Blink>(hud, "blink"), "routine"));
        hud.setState(90);
        Assert.Equal(1, group.alpha);
    }

    [Fact]
    public void OxygenDrainsByOpenHullSpotsAndRefillsWhenNoneIsOpen()
    {
        Level();
        var oxygen = Get<StateController>(Scenes.Hud, "oxygen");
        Spawn(0);
        Spawn(0);
        Program.Run(1);
        // Two open hull spots take oxygen from 1 to 0.96 in one second, 0.04 a second for the
        // pair.
        Assert.Equal(0.96f, oxygen.getState(), 2);
        Scenes.Player.transform.position = new Vector3(-6, 0, 0);
        Program.Play("1");
        Program.Run(1.1f);
        var drained = oxygen.getState();
        Program.Run(0.5f);
        // Once no hull spot is open, oxygen refills 0.025 in half a second, which is 0.05 a
        // second.
        Assert.Equal(drained + 0.025f, oxygen.getState(), 3);
    }

    [Fact]
    public void ARoomWhoseOnlyUsableAreaWasJustRepairedIsBusy()
    {
        Level();
        Spawn(1);
        Program.Run(21.2f);
        var spot = Object.FindObjectsOfType<RepairSpot>().Single(s => s.transform.position.x > 0);
        Reach(spot);
        Program.Play("2");
        Program.Run(7);
        Assert.True(Scenes.Rooms[1].IsBusy);
    }
}
