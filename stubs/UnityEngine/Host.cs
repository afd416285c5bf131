// Stand-in for the Unity engine: the host's services (time, input, screen, device, saved values,
// quitting, the log, scene loading) and the attributes and yields that scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float unscaledTime { get; private set; }

        internal static void advance(float seconds)
        {
            deltaTime = seconds * timeScale;
            time += deltaTime;
            unscaledDeltaTime = seconds;
            unscaledTime += seconds;
        }
    }

    public enum TouchPhase { Began, Stationary }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        // Set by the host: held buttons, axis values, the left mouse button and its place, the fingers.
        public static readonly HashSet<string> buttons = new HashSet<string>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static bool mouseButton;
        public static Vector3 mousePosition;
        public static readonly List<Touch> touches = new List<Touch>();
        static bool mouseWasHeld;

        public static int touchCount => touches.Count;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetMouseButton(int button) => button == 0 && mouseButton;

        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !mouseWasHeld;

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;

        public static bool GetButton(string buttonName) => buttons.Contains(buttonName);

        // A button or touch that began this frame counts as held from the next.
        internal static void endFrame()
        {
            mouseWasHeld = mouseButton;
            for (int i = 0; i < touches.Count; i++)
            {
                touches[i] = new Touch { position = touches[i].position, phase = TouchPhase.Stationary };
            }
        }
    }

    public static class Screen
    {
        public static int width = 800;
        public static int height = 600;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public enum DeviceType { Handheld, Desktop }

    public static class SystemInfo
    {
        public static DeviceType deviceType = DeviceType.Desktop;
    }

    // Keys are kept in a plain text file, key=value a line.
    public static class PlayerPrefs
    {
        public static string path = "playerprefs.txt";
        static Dictionary<string, int> values;
        static string loadedFrom;

        static Dictionary<string, int> keys()
        {
            if (loadedFrom != path)
            {
                loadedFrom = path;
                values = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1])) : new Dictionary<string, int>();
            }
            return values;
        }

        public static int GetInt(string key, int defaultValue) => keys().TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            keys()[key] = value;
        }

        public static void Save()
        {
            File.WriteAllLines(path, keys().Select(kv => kv.Key + "=" + kv.Value));
        }
    }

    public static class Application
    {
        // Read by the host, which stops once it is set.
        public static bool quitRequested;

        public static void Quit()
        {
            quitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Scene builders by name, filled by the host.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        // The load happens at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            Engine.sceneToLoad = sceneName;
        }
    }
}
