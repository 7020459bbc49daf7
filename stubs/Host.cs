// Stand-in for the Unity player's loop: the build list of scenes, scene loading, frames,
// coroutines, Invoke and input. Only the example and the tests call its public members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public static Action<string> Output = Console.WriteLine;
        public static bool QuitRequested;
        public static string Scene;

        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour behaviour, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        internal static readonly HashSet<GameObject> destroyQueue = new HashSet<GameObject>();
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static double time, realtime;
        internal static int frameCount;

        private static (string name, Action build)[] buildList;
        private static object pendingScene;
        private static bool building;

        /// <summary>
        /// Throws away whatever ran before, takes the build list and loads its first scene.
        /// </summary>
        public static void Start(params (string name, Action build)[] scenes)
        {
            foreach (var c in components)
            {
                c.destroyed = c.gameObject.destroyed = true;
            }
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            keys.Clear();
            axes.Clear();
            time = realtime = 0;
            Time.timeScale = 1;
            QuitRequested = false;
            pendingScene = null;
            buildList = scenes;
            Load(0);
        }

        public static void Press(KeyCode key) => keys.Add(key);

        public static void Hold(string axis, float value) => axes[axis] = value;

        /// <summary>
        /// Marks a built object as an asset: it leaves the scene, gets no callbacks and is not found.
        /// </summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (var c in Tree(go, false))
            {
                components.Remove(c);
            }
            return go;
        }

        internal static void RequestLoad(object scene)
        {
            if (buildList.Any(s => s.name.Equals(scene)) || scene is int i && i >= 0 && i < buildList.Length)
            {
                pendingScene = scene;
            }
            else
            {
                Output($"Scene '{scene}' couldn't be loaded because it has not been added to the build settings");
            }
        }

        public static void Frame()
        {
            frameCount++;
            time += Time.deltaTime;
            realtime += Time.unscaledDeltaTime;
            var live = Live();
            // Start runs for every live component not yet started, including one added after
            // loading whose Awake never ran; Unity always calls Awake first.
            foreach (var c in live.Where(c => !c.started))
            {
                c.started = true;
                Call(c, "Start");
            }
            // FixedUpdate runs exactly once per frame while time runs, whereas Unity runs as many
            // fixed steps as the elapsed time calls for, possibly none.
            if (Time.timeScale > 0)
            {
                Run(live, "FixedUpdate");
            }
            Run(live, "Update");
            Resume(false);
            foreach (var invoke in invokes.Where(i => i.time <= time + 1e-4).ToList())
            {
                invokes.Remove(invoke);
                if (invoke.behaviour)
                {
                    Call(invoke.behaviour, invoke.method);
                }
            }
            Resume(true);
            foreach (var go in destroyQueue.ToList())
            {
                Remove(Tree(go, false));
            }
            destroyQueue.Clear();
            if (pendingScene != null)
            {
                var index = pendingScene as int? ?? Array.FindIndex(buildList, s => s.name.Equals(pendingScene));
                pendingScene = null;
                Load(index);
            }
            keys.Clear();
        }

        private static void Load(int index)
        {
            Remove(components.Where(c => !Root(c.gameObject).kept).ToList());
            Scene = buildList[index].name;
            building = true;
            buildList[index].build();
            building = false;
            Toggle(components.Where(c => !c.awoken && c.gameObject.activeInHierarchy).ToList(), true);
        }

        private static GameObject Root(GameObject go) => go.transform.parent ? Root(go.transform.parent.gameObject) : go;

        private static List<Component> Live() =>
            components.Where(c => c.gameObject.activeInHierarchy && (c as Behaviour)?.enabled != false)
                .OrderBy(c => c.GetType().GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0).ToList();

        private static void Run(List<Component> live, string method)
        {
            foreach (var c in live.Where(c => c && c.gameObject.activeInHierarchy))
            {
                Call(c, method);
            }
        }

        private static void Remove(List<Component> gone)
        {
            Toggle(gone.Where(c => c.gameObject.activeInHierarchy).ToList(), false);
            foreach (var c in gone)
            {
                c.destroyed = c.gameObject.destroyed = true;
                components.Remove(c);
                if (c is Transform t)
                {
                    t.parent = null;
                }
            }
        }

        private static void Resume(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                var wait = c.routine.Current;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(c);
                }
                else if (endOfFrame == wait is WaitForEndOfFrame && (endOfFrame || c.frame < frameCount) && (wait is WaitForSecondsRealtime ? realtime : time) >= c.until - 1e-4)
                {
                    Step(c);
                }
            }
        }

        internal static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                coroutines.Remove(c);
                return;
            }
            c.frame = frameCount;
            var seconds = (c.routine.Current as WaitForSeconds)?.seconds ?? 0;
            c.until = (c.routine.Current is WaitForSecondsRealtime ? realtime : time) + seconds;
        }

        internal static List<Component> Tree(GameObject go, bool activeOnly = true) =>
            go.components.Where(c => !activeOnly || go.activeInHierarchy)
                .Concat(go.transform.children.SelectMany(t => Tree(t.gameObject, activeOnly))).ToList();

        /// <summary>
        /// Awake (once) and OnEnable when objects come alive, OnDisable when they go.
        /// </summary>
        internal static void Toggle(List<Component> list, bool on)
        {
            if (building)
            {
                return;
            }
            foreach (var c in list.Where(c => components.Contains(c)))
            {
                if (on && !c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (c.awoken && (c as Behaviour)?.enabled != false)
                {
                    Call(c, on ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static void Call(Component c, string method)
        {
            var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                m?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                // Unlike Unity, which logs an exception from a callback and carries on, this
                // rethrows it with its own stack trace, ending the frame and the caller's loop.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
