// Stand-in of the Unity engine's input, cursor, application, time, log and scene-loading parts, with
// the Input System's mouse and the event system's pointer check: a plain replacement, not their code.
// The example feeds the input through Engine.
using System;

namespace UnityEngine
{
    public enum KeyCode
    {
        E,
        Escape
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.KeysDown.Contains(key);
        public static float GetAxis(string axisName) => Engine.Axes.TryGetValue(axisName, out float value) ? value : 0;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        private static CursorLockMode mode;

        public static bool visible { get; set; } = true;

        public static CursorLockMode lockState
        {
            get => mode;
            set
            {
                if (mode != value)
                {
                    Engine.Show(value == CursorLockMode.Locked ? "cursor locked" : "cursor freed");
                }
                mode = value;
            }
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.Show("the game quits");
            Engine.Quit = true;
        }
    }

    public static class Time
    {
        public static float deltaTime => 1f / 60;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
    }
}

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public ButtonControl leftButton { get; } = new ButtonControl();
        public Vector2Control position { get; } = new Vector2Control();
    }

    public class ButtonControl
    {
        public bool wasPressedThisFrame => Engine.Clicked;
    }

    public class Vector2Control
    {
        public Vector2 ReadValue() => Engine.Pointer;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; } = new EventSystem();

        /// <summary>
        /// True in a frame whose click went to a UI button.
        /// </summary>
        public bool IsPointerOverGameObject() => Engine.ClickOnUI;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene of that name replaces the current one at the start of the next frame.
        /// </summary>
        public static void LoadSceneAsync(string sceneName) => Engine.LoadLater(sceneName);
    }
}
