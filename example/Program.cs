/*
 * Drives the game from a console: Main optionally seeds UnityEngine.Random, starts Host on the
 * Scenes build list, runs one frame and prints Status, then handles one command per input line
 * until input ends or a quit is requested. Play checks the loaded scene and the pause object
 * before it picks a handler, then runs frames. Status reads game state, much of it private,
 * through Scenes.Get reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The host's part: loads the menu, turns typed commands into key presses and button clicks, runs
/// the frames (50 a second) and prints what the screen shows after each command.
/// </summary>
public static class Program
{
    private static readonly Dictionary<string, KeyCode> keys = new Dictionary<string, KeyCode>
    {
        ["1"] = KeyCode.Alpha1, ["2"] = KeyCode.Alpha2, ["3"] = KeyCode.Alpha3, ["tab"] = KeyCode.Tab, ["esc"] = KeyCode.Escape
    };
    private static readonly Dictionary<string, (string, float)> axes = new Dictionary<string, (string, float)>
    {
        ["left"] = ("Horizontal", -1), ["right"] = ("Horizontal", 1), ["down"] = ("Vertical", -1), ["up"] = ("Vertical", 1)
    };
    /// <summary>
    /// Advanced only in the Level with time running, since &amp;&amp; stops before ++frames
    /// otherwise; it is never reset, so the every-20th count carries across Run calls and scene
    /// loads.
    /// </summary>
    private static int frames;

    public static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[0]));
        }
        Host.Start(Scenes.BuildList);
        Run(Time.fixedDeltaTime);
        Console.WriteLine(Status());
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Play(line);
            if (!Host.QuitRequested)
            {
                Console.WriteLine(Status());
            }
        }
    }

    public static void Play(string command)
    {
        // Appending an empty word makes words[1] always exist: "left 2" gives {"left", "2", ""},
        // "left" gives {"left", ""}, and a blank line gives {""}, which reaches the default case.
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append("").ToArray();
        var menu = Host.Scene == "Menu";
        // The && stops before Scenes.Pause is touched in the menu, where it is null until the
        // Level has been built once.
        var paused = !menu && Scenes.Pause.activeSelf;
        var seconds = float.TryParse(words[1], out var s) ? s : 0.5f;
        // Guarded cases are tried in order: "mute" reaches the menu handler or the pause menu's,
        // and in the Level while not paused it matches no guard, key or axis, so it falls to the
        // default message.
        switch (words[0])
        {
            case "start" when menu:
                Scenes.MenuScripts.StartGame();
                break;
            case "mute" when menu:
                Scenes.MenuScripts.isGameMuted();
                break;
            case "mute" when paused:
                Scenes.Pause.GetComponent<PauseMenu>().MuteToggle();
                break;
            case "quit" when menu:
                Scenes.MenuScripts.QuitGame();
                break;
            case "scene" when menu:
                Scenes.Button.changeScene(words[1]);
                break;
            case "menu" when paused:
                Scenes.Pause.GetComponent<PauseMenu>().MainMenu();
                break;
            case "wait":
                Run(seconds);
                return;
            case var key when keys.ContainsKey(key):
                Host.Press(keys[key]);
                break;
            case var direction when axes.ContainsKey(direction):
                Host.Hold(axes[direction].Item1, axes[direction].Item2);
                Run(seconds);
                Host.Hold(axes[direction].Item1, 0);
                return;
            default:
                Console.WriteLine($"no '{words[0]}' here; try start, mute, quit, scene NAME, 1, 2, 3, tab, esc, menu, left/right/up/down [SECONDS], wait SECONDS");
                return;
        }
        // Two frames, so that a scene loaded at the end of the first has started before the next command.
        Run(2 * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Runs the frames; every 0.4 s of animation it raises the player's walk and repair sound events
    /// as the animation clips would.
    /// </summary>
    public static void Run(float seconds)
    {
        // The frame count is seconds over the fixed step, rounded: at 50 frames a second 0.5 s
        // gives 25 frames, while 0.01 s gives 0.5, which Math.Round takes to 0, so no frame runs.
        for (var i = 0; i < Math.Round(seconds / Time.fixedDeltaTime) && !Host.QuitRequested; i++)
        {
            Host.Frame();
            // values is null outside the Level, while timeScale is 0, on 19 frames of 20, and
            // until the Animator's first parameter is set; the ?. checks below then play neither
            // sound.
            var values = Host.Scene == "Level" && Time.timeScale > 0 && ++frames % 20 == 0 ? Scenes.Player.GetComponent<Animator>().values : null;
            if (values?.GetValueOrDefault("Movement") is float movement && movement > 0.1f)
            {
                Scenes.Player.PlayWalkSound();
            }
            if (values?.GetValueOrDefault("Fixing") is true)
            {
                // ToolID is set with SetFloat and boxed as a float, so it must be unboxed as float
                // before the int cast; unboxing straight to int would throw.
                Scenes.Player.PlayRepairSound((int)(float)values["ToolID"]);
            }
        }
    }

    public static string Status()
    {
        if (Host.Scene == "Menu")
        {
            var fade = Scenes.Get<Animator>(Scenes.MenuScripts, "fadeAnim").values?.GetValueOrDefault("state");
            var catches = Scenes.Get<Image>(Scenes.MenuScripts, "fadeImage").raycastTarget ? ", catching clicks" : "";
            return $"[Menu] sound icon: {Scenes.Get<Image>(Scenes.MenuScripts, "mutedImg").sprite.name} | fade: {fade ?? "none"}{catches}";
        }
        // Only components of active scene objects are found, so the prefab spot is not listed;
        // each spot's first Image is its Fill child and its second its Outline, in build order.
        var spots = UnityEngine.Object.FindObjectsOfType<RepairSpot>().Select(spot =>
        {
            var images = spot.GetComponentsInChildren<Image>();
            var type = (DamageType)(float)spot.GetComponent<Animator>().values["Id"];
            return $"{type} spot at {Place(spot.transform)} {images[0].fillAmount:P0}{(images[1].enabled ? " in reach" : "")}";
        });
        var hud = Scenes.Get<bool>(Scenes.Hud, "hudActive") ? "open" : "closed";
        var vignette = Scenes.Get<Vignette>(Scenes.Hud, "vignette").intensity.value;
        return string.Join(" | ", $"[Level] {Scenes.Counter.text}", $"lives {Bars("reactorBars")}, slots {Scenes.Slots.Count(s => s.activeSelf)}",
            $"oxygen {Scenes.OxygenBar.fillAmount:P0}, HUD {Bars("oxygenBars")}", $"energy HUD {Bars("energyBars")}",
            $"danger: {string.Join(", ", Scenes.Warnings.Where(w => w.activeSelf).Select(w => w.name))}",
            $"lights {string.Join(" ", UnityEngine.Object.FindObjectsOfType<Light>().Select(l => l.intensity.ToString("0.00")))}",
            $"vignette {vignette:0.00}, dark {Scenes.Black.color.a:0.00}", $"player {Place(Scenes.Player.transform)}",
            $"camera {Place(UnityEngine.Object.FindObjectOfType<GameCamera>().transform)}",
            $"spots: {string.Join("; ", spots)}", $"HUD {hud}{(Scenes.Pause.activeSelf ? " | PAUSED" : "")}", $"transition {Scenes.Fade.alpha:0.00}");
    }

    private static string Place(Transform t) => $"({t.position.x:0.0}, {t.position.z:0.0})";

    private static string Bars(string name)
    {
        var hud = Scenes.Get<HudController>(Scenes.Hud, name);
        var bars = Scenes.Get<Image[]>(hud, "Bars");
        // The first bar's colour decides: red and green both above 0 give yellow, red alone gives
        // red, and no red gives green; for example (1, 0.5, 0) is yellow.
        var colour = bars[0].color.r > 0 ? (bars[0].color.g > 0 ? "yellow" : "red") : "green";
        var blinking = Scenes.Get<Coroutine>(Scenes.Get<Blink>(hud, "blink"), "routine") != null ? " blinking" : "";
        return $"{bars.Count(b => b.enabled)}/{bars.Length} {colour}{blinking}";
    }
}
