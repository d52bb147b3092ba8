// Stand-in of the Unity engine's player loop and scene loading: a plain replacement, not the engine's
// code. The example drives it: it registers the scenes, feeds the input and runs the frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        private static bool loading;
        private static string nextScene;
        private static string outlined = "";

        /// <summary>
        /// The scenes of the build, by name, each with the code that builds it.
        /// </summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        /// <summary>
        /// The project's layer names; a layer's number is its place in this list.
        /// </summary>
        public static readonly List<string> Layers = new List<string> { "Default" };

        // The input of the coming frame; the keys, the click and the mouse movement last one frame.
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static Vector2 Pointer;
        public static bool Clicked;
        public static bool ClickOnUI;
        public static bool Quit;

        /// <summary>
        /// Starts the game afresh with the named scene.
        /// </summary>
        public static void Begin(string scene)
        {
            Axes.Clear();
            EndInput();
            Quit = false;
            Load(scene);
        }

        /// <summary>
        /// One frame: a scene asked for is loaded, then pending Starts run, then Updates, then tweens.
        /// </summary>
        public static void Frame()
        {
            if (nextScene != null)
            {
                Load(nextScene);
            }
            List<MonoBehaviour> behaviours = All().OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.live && !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.live && b.started))
            {
                Call(behaviour, "Update");
            }
            Tween.StepAll(Time.deltaTime);
            string now = string.Join(", ", All().OfType<Outline>().Where(o => o.live).Select(o => o.name));
            if (now != outlined)
            {
                outlined = now;
                Show("outlined: " + (now == "" ? "nothing" : now));
            }
            EndInput();
        }

        /// <summary>
        /// What a player would see change on the screen.
        /// </summary>
        internal static void Show(string change)
        {
            if (!loading)
            {
                Console.WriteLine("[screen] " + change);
            }
        }

        internal static void LoadLater(string scene)
        {
            if (!Scenes.ContainsKey(scene))
            {
                Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Show("loading scene: " + scene);
            nextScene = scene;
        }

        internal static IEnumerable<Component> All()
        {
            return roots.ToList().SelectMany(r => r.GetComponentsInChildren<Component>());
        }

        /// <summary>
        /// Brings the behaviours of an object and those below it in line with what is active: Awake
        /// the first time (not while a scene is being built), then OnEnable or OnDisable.
        /// </summary>
        internal static void Sync(GameObject target)
        {
            foreach (Behaviour behaviour in target.GetComponentsInChildren<Behaviour>())
            {
                bool active = behaviour.gameObject.activeInHierarchy;
                if (active && !behaviour.awoken && !loading)
                {
                    behaviour.awoken = true;
                    Call(behaviour, "Awake");
                }
                bool live = behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
                if (live != behaviour.live)
                {
                    behaviour.live = live;
                    Call(behaviour, live ? "OnEnable" : "OnDisable");
                }
            }
        }

        private static void Load(string scene)
        {
            nextScene = null;
            roots.Clear();
            Tween.running.Clear();
            loading = true;
            Scenes[scene]();
            loading = false;
            Show("scene: " + scene);
            foreach (GameObject root in roots.ToList())
            {
                Sync(root);
            }
        }

        private static void EndInput()
        {
            KeysDown.Clear();
            Clicked = ClickOnUI = false;
            Axes.Remove("Mouse X");
            Axes.Remove("Mouse Y");
        }

        private static void Call(Behaviour behaviour, string method)
        {
            MethodInfo found = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            try
            {
                found?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                // As in the engine, a script's exception is logged and the game goes on.
                Debug.LogError(e.InnerException);
            }
        }
    }
}
