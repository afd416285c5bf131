using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine is global state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays a scene of the start as a user does: the example's scene table, its commands, the frame
/// call; and reads what a player sees.
/// </summary>
static class Play
{
    // Loads a scene with the saved values given (key=value lines) and runs its first frame.
    public static void load(string scene, string saved = "", bool handheld = false)
    {
        // A hit counts as a chain against the time of the last one, so the clock starts past 5 s.
        while (Time.time < 5f)
        {
            Engine.Frame(1f);
        }
        PlayerPrefs.path = Path.GetTempFileName();
        File.WriteAllText(PlayerPrefs.path, saved);
        SystemInfo.deviceType = handheld ? DeviceType.Handheld : DeviceType.Desktop;
        Time.timeScale = 1f;
        Input.buttons.Clear();
        Input.axes.Clear();
        Input.touches.Clear();
        Application.quitRequested = false;
        Scenes.register();
        Engine.Load(scene);
        Engine.Frame(1f / 60f);
    }

    public static void run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Assert.True(Program.command(command), command);
        }
    }

    // Frames of a whole second each, for long stretches.
    public static void seconds(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame(1f);
        }
    }

    public static Text text(string name) => GameObject.Find(name).GetComponent<Text>();

    public static string shows(string name) => text(name).text;

    public static Color colour(string name) => GameObject.Find(name).GetComponent<SpriteRenderer>().color;

    public static bool sounding(string name) => GameObject.Find(name).GetComponent<AudioSource>().isPlaying;

    public static bool exhaust() => GameObject.Find("Exhaust").GetComponent<ParticleSystem>().emission.enabled;

    public static float scale(string name) => GameObject.Find(name).transform.localScale.x;

    // A switch is on when its up graphic (child 1) is shown.
    public static bool on(string name) => GameObject.Find(name).transform.GetChild(1).localScale.x > 0f;

    public static string[] bubbles() => Engine.objects.Where(o => o.name == "ScoreBubble(Clone)").Select(o => o.GetComponent<Text>().text).ToArray();

    public static AlienBrain[] units() => GameObject.FindGameObjectsWithTag("Target").Select(o => o.GetComponent<AlienBrain>()).Where(b => b != null).ToArray();

    // Units spawn and move at random, so the ship is taken out of their way, outside the field;
    // the readout still takes it to be at the origin. Then the units start and are placed far from
    // the origin and, unless moving, held still. Unit i has mode i % 7.
    public static GameObject[] park(bool moving = false)
    {
        GameObject.Find("Ship").transform.position = new Vector3(0f, 300f, 0f);
        run("wait");
        GameObject[] parked = units().Select(u => u.gameObject).ToArray();
        foreach (GameObject unit in parked)
        {
            unit.transform.position = new Vector3(45f, 45f, -1.25f);
            unit.SetActive(moving);
        }
        return parked;
    }

    // Brings parked units onto the ship for one frame.
    public static void hit(params GameObject[] parked)
    {
        foreach (GameObject unit in parked)
        {
            unit.SetActive(true);
            unit.transform.position = GameObject.Find("Ship").transform.position;
        }
        run("wait");
    }

    public static int score() => int.Parse(shows("Score"));

    public static string[] saved() => File.ReadAllLines(PlayerPrefs.path);
}
