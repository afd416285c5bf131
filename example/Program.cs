/*
 * Drives the game from the console. It registers the scene builders, loads the title scene, runs
 * one frame and prints the texts, then reads one command per line until input ends or the game
 * calls Quit. Each command sets the static Input state, and wait and click also step Engine.Frame
 * by a fixed 1/60 second. The touch and lift commands share the fingers map, so a finger is lifted
 * by the position it was put down at.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the host's part. Loads the title, runs the frames, turns typed commands into
/// keys, clicks and touches, and prints the texts on screen after each command.
/// </summary>
public static class Program
{
    /// <summary>
    /// Every frame is the same step, so "wait 60" moves game time on by one second while timeScale
    /// is 1.
    /// </summary>
    const float frame = 1f / 60f;
    // Fingers by the name they were put on, so a finger can be lifted after its object has gone.
    static readonly Dictionary<string, Vector2> fingers = new Dictionary<string, Vector2>();

    public static void Main(string[] args)
    {
        // Set before the scenes exist and before any frame, so scripts read the handheld device
        // type from their first Awake or Start on.
        if (args.Contains("--handheld"))
        {
            SystemInfo.deviceType = DeviceType.Handheld;
        }
        Scenes.register();
        // Load only builds the objects; the Frame after it runs their Awake and Start, so the
        // first texts printed already reflect the scripts.
        Engine.Load("TitleScene");
        Engine.Frame(frame);
        showTexts();
        string line;
        // quitRequested is checked before each read, so the loop ends without another read once a
        // command's frames call Quit.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            if (!command(line))
            {
                Console.WriteLine("unknown command, key or name: " + line);
            }
            showTexts();
        }
    }

    // Runs one command; false when the command, key or name is unknown.
    public static bool command(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A bare command such as "wait" or "click" leaves arg null.
        string arg = words.Length > 1 ? words[1] : null;
        switch (words.FirstOrDefault())
        {
            case "wait":
                // A bare "wait" runs one frame. "wait 0" or a negative count runs none but still
                // counts as a known command.
                int frames = 1;
                if (arg != null && !int.TryParse(arg, out frames))
                {
                    return false;
                }
                for (int i = 0; i < frames; i++)
                {
                    Engine.Frame(frame);
                }
                return true;
            case "press":
            case "release":
                bool press = words[0] == "press";
                if (arg is "left" or "a" or "right" or "d")
                {
                    // Both left keys give -1 and both right keys give +1. Releasing any of them
                    // sets 0, even while the opposite key is still pressed.
                    Input.axes["Horizontal"] = !press ? 0f : arg is "left" or "a" ? -1f : 1f;
                    return true;
                }
                if (arg == "space")
                {
                    if (press)
                    {
                        Input.buttons.Add("Jump");
                    }
                    else
                    {
                        Input.buttons.Remove("Jump");
                    }
                    return true;
                }
                return false;
            case "click":
                // A bare "click" clicks the origin (0, 0, 0); a name that is unknown or inactive
                // fails instead.
                GameObject target = arg == null ? null : GameObject.Find(arg);
                if (arg != null && target == null)
                {
                    return false;
                }
                Input.mousePosition = target == null ? new Vector3() : target.transform.position;
                // The button is held for one frame and released for the next; endFrame records the
                // held state, so GetMouseButtonDown is true only in the first.
                Input.mouseButton = true;
                Engine.Frame(frame);
                Input.mouseButton = false;
                Engine.Frame(frame);
                return true;
            case "touch":
                GameObject spot = arg == null ? null : GameObject.Find(arg);
                if (spot == null)
                {
                    return false;
                }
                // No frame runs here, so the touch stays Began through the next frame. Touching
                // one name twice adds two touches but keeps one finger entry, and one lift then
                // removes both.
                fingers[arg] = spot.transform.position;
                Input.touches.Add(new Touch { position = spot.transform.position, phase = TouchPhase.Began });
                return true;
            case "lift":
                if (arg == null || !fingers.Remove(arg, out Vector2 at))
                {
                    return false;
                }
                // Touches are matched by position, so any other touch at the same spot is lifted
                // too, and a moved object is still matched by where it was touched.
                Input.touches.RemoveAll(t => t.position.Equals(at));
                return true;
        }
        return false;
    }

    // Every live Text, one a line.
    static void showTexts()
    {
        // Only live objects are printed, in creation order; a zero scale does not hide a text
        // here.
        foreach (GameObject obj in Engine.objects.Where(o => o.activeInHierarchy))
        {
            Text text = obj.GetComponent<Text>();
            if (text != null)
            {
                Console.WriteLine(obj.name + ": " + text.text.Replace("\n", " | "));
            }
        }
    }
}
