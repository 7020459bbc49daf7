/*
 * Builds each scene in code: Obj makes GameObjects on the ground plane, and Add attaches a
 * component and sets its fields by name through reflection. The builders keep handles in static
 * fields that Program reads. Host calls a builder while loading, and Awake and OnEnable run only
 * after the whole builder returns, so objects can be wired into components made earlier or later.
 * Rooms and their repair areas are made before the HUD, which takes the Engine room's areas.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The build list: the menu scene and the "Level" scene, built from the game's components as an
/// author would build them in the editor, with blank art (sprites and clips are named placeholders).
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Host.Start loads entry 0, and SceneManager.LoadScene picks an entry by name or index; these
    /// names are the ones Program compares with Host.Scene.
    /// </summary>
    public static readonly (string, Action)[] BuildList = { ("Menu", Menu), ("Level", Level) };

    /// <summary>
    /// Reassigned on each build: Level fields stay null until the Level first loads, and after a
    /// load the other scene's handles refer to destroyed objects.
    /// </summary>
    public static MenuScripts MenuScripts;
    public static ChangeScene Button;
    public static Text Counter;
    public static Image OxygenBar, Black;
    public static GameObject[] Slots, Warnings;
    public static RepairRoom[] Rooms;
    public static PlayerCharacter Player;
    public static GameObject Pause;
    public static GameController Hud;
    public static CanvasGroup Fade;

    private static void Menu()
    {
        var sound = Obj("Sound manager");
        Add<SoundManager>(sound, "sfxSource", sound.AddComponent<AudioSource>(), "trackSource", sound.AddComponent<AudioSource>());
        var canvas = Obj("Menu canvas");
        var icon = Obj("Mute icon", canvas).AddComponent<Image>();
        icon.sprite = new Sprite { name = "sound on" };
        var fade = Obj("Fade", canvas);
        MenuScripts = Add<MenuScripts>(canvas, "mutedImg", icon, "fadeImage", fade.AddComponent<Image>(), "fadeAnim", fade.AddComponent<Animator>(),
            "soundTrack", Clip("menu music"), "buttonSfx", Clip("button"), "soundImages", Sprites());
        Button = Obj("Credits button", canvas).AddComponent<ChangeScene>();
    }

    private static void Level()
    {
        Obj("Events").AddComponent<GameplayEvents>();

        var spot = Obj("Repair spot");
        spot.tag = "RepairSpot";
        spot.AddComponent<Collider>();
        Add<RepairSpot>(spot, "fillImage", Obj("Fill", spot).AddComponent<Image>(), "outline", Obj("Outline", spot).AddComponent<Image>(), "anim", spot.AddComponent<Animator>());
        // The spot, tagged to match the player's interactionTag, becomes a prefab: it gets no
        // callbacks and is not found, and the areas of both rooms receive it as pointPrefab.
        Host.Prefab(spot);
        Rooms = new[] { Room("Hull room", 0, DamageType.Hull, -6, spot), Room("Engine room", 1, DamageType.Engine, 6, spot) };

        var canvas = Obj("Canvas");
        Counter = Obj("Counter", canvas).AddComponent<Text>();
        OxygenBar = Obj("Oxygen bar", canvas).AddComponent<Image>();
        Slots = new[] { Obj("Slot 1", canvas), Obj("Slot 2", canvas), Obj("Slot 3", canvas) };
        Warnings = new[] { Obj("Hull danger", canvas), Obj("Engine danger", canvas) };
        Add<GameplayCanvas>(canvas, "output", Counter, "oxygenBar", OxygenBar, "slots", Slots, "dangerWarnings", Warnings);

        Add<LevelManager>(Obj("Level manager"), "minInterval", 3f, "maxInterval", 6f, "repairRooms", Rooms,
            "soundtrack", Clip("level music"), "impactSfx", Clip("impact"), "deathSfx", Clip("death"));

        // Pause is made inactive before its components exist, so loading skips their Awake and
        // OnEnable until it is activated; Program treats its activeSelf as the paused flag.
        Pause = Obj("Pause menu");
        Pause.SetActive(false);
        Add<PauseMenu>(Pause, "muteButton", Obj("Mute", Pause).AddComponent<Image>(), "muteSprites", Sprites(), "openSfx", Clip("pause open"), "closeSfx", Clip("pause close"));
        var player = Obj("Player");
        Player = Add<PlayerCharacter>(player, "rb", player.AddComponent<Rigidbody>(), "movementSpeed", 4f, "anim", player.AddComponent<Animator>(),
            "interactionTag", "RepairSpot", "interactionRadius", 3f, "interactionPivot", Vector3.up, "repairDuration", 1f, "repairDelay", 0.3f,
            "walkClip", Clips("step 1", "step 2"), "repairClips", new[] { Clips("welder"), Clips("wrench"), Clips() }, "pauseMenu", Pause);

        Add<GameCamera>(Obj("Camera", null, 0, -8), "player", player.transform, "intensity", 0.3f, "duration", 0.5f, "steeringDuration", 1f,
            "steeringCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)));

        var hud = Obj("HUD");
        // energyAreas comes from Rooms[1], the Engine room, so the rooms must be built first;
        // Black is stored in its static field and parented to the canvas in the same expression.
        Hud = Add<GameController>(hud, "hud", hud.AddComponent<Animator>(), "oxygenBars", Bars(hud, 10), "energyBars", Bars(hud, 10), "reactorBars", Bars(hud, 2),
            "oxygen", State(2f, 5f), "energy", State(4f, 10f), "openSfx", Clip("hud open"), "closeSfx", Clip("hud close"),
            "energyAreas", Rooms[1].GetComponentsInChildren<RepairArea>(), "blackImage", Black = Obj("Black", canvas).AddComponent<Image>());
        Hud.FetchLights();

        var transition = Obj("Transition");
        Fade = transition.AddComponent<CanvasGroup>();
        Fade.alpha = 0;
        Add<TransitionScreen>(transition, "group", Fade);

        var ambience = Obj("Ambience");
        ambience.tag = "AmbientSfx";
        var hum = ambience.AddComponent<AudioSource>();
        hum.clip = Clip("ship hum");
        hum.playOnAwake = true;
        ambience.AddComponent<AmbientSound>();
    }

    private static RepairRoom Room(string name, int id, DamageType type, float x, GameObject spot)
    {
        var room = Obj(name);
        // z takes -3 and then 1, and 5 ends the loop, so each room has two areas, each with an end
        // point 2 units past its start.
        for (var z = -3; z < 3; z += 4)
        {
            var area = Obj($"{type} area", room, x, z);
            var broken = Obj("Broken", area);
            var breaking = Obj("Breaking", area);
            broken.SetActive(false);
            breaking.SetActive(false);
            var breakSfx = area.AddComponent<AudioSource>();
            breakSfx.clip = Clip("engine break");
            Add<RepairArea>(area, "type", type, "pointPrefab", spot, "startPoint", Obj("Start", area, x, z).transform, "endPoint", Obj("End", area, x, z + 2).transform,
                "mainObj", Obj("Main", area), "breakSfx", breakSfx, "breakingObjects", new[] { breaking }, "brokenObjs", new[] { broken });
        }
        var alarm = room.AddComponent<AudioSource>();
        alarm.clip = Clip($"{type} alarm");
        // At volume 0 the source stays silent even while playing; raising the volume later prints
        // the alarm clip as it becomes audible.
        alarm.volume = 0;
        alarm.playOnAwake = true;
        Obj("Light", room, x).AddComponent<Light>().intensity = 1;
        // steerDirection is the sign of x: the Hull room at -6 gets (-1, 0, 0) and the Engine room
        // at 6 gets (1, 0, 0).
        return Add<RepairRoom>(room, "repairDuration", 15f, "steerDirection", new Vector3(Math.Sign(x), 0, 0), "steerAmount", 1f, "id", id,
            "alarmSource", alarm, "alarmLights", Obj("Alarm lights", room, x).transform);
    }

    private static HudController Bars(GameObject hud, int count)
    {
        var bars = Obj("Bars", hud);
        // The CanvasGroup sits on the same object as Blink, which fetches it in Awake and toggles
        // its alpha.
        bars.AddComponent<CanvasGroup>();
        return Add<HudController>(bars, "Bars", Enumerable.Range(0, count).Select(i => Obj("Bar", bars).AddComponent<Image>()).ToArray(),
            "blink", Add<Blink>(bars, "interval", 0.25f));
    }

    private static StateController State(float damageVel, float healVel) =>
        Add<StateController>(Obj("State"), "isOxygen", true, "max", 100f, "damageVel", damageVel, "healVel", healVel);

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    private static Sprite[] Sprites() => new[] { new Sprite { name = "sound off" }, new Sprite { name = "sound on" } };

    private static AudioClipCollection Clips(params string[] names)
    {
        var clips = ScriptableObject.CreateInstance<AudioClipCollection>();
        Set(clips, "audioClips", names.Select(Clip).ToArray());
        return clips;
    }

    private static GameObject Obj(string name, GameObject parent = null, float x = 0, float z = 0)
    {
        var go = new GameObject(name);
        go.transform.parent = parent?.transform;
        go.transform.position = new Vector3(x, 0, z);
        return go;
    }

    /// <summary>
    /// Adds a component and sets its serialized fields, as the scene loader would.
    /// </summary>
    private static T Add<T>(GameObject go, params object[] fields) where T : Component, new()
    {
        var component = go.AddComponent<T>();
        // fields alternate name and value; an odd count makes fields[i + 1] throw, and a value of
        // the wrong type makes SetValue throw.
        for (var i = 0; i < fields.Length; i += 2)
        {
            Set(component, (string)fields[i], fields[i + 1]);
        }
        return component;
    }

    /// <summary>
    /// Private fields of a base class are not returned for a derived type, so the search climbs
    /// BaseType; a name found nowhere ends with a null type and a NullReferenceException.
    /// </summary>
    private static FieldInfo Find(Type type, string name) =>
        type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? Find(type.BaseType, name);

    private static void Set(object o, string name, object value) => Find(o.GetType(), name).SetValue(o, value);

    public static T Get<T>(object o, string name) => (T)Find(o.GetType(), name).GetValue(o);
}
