/*
 * Drives the title screen. It shows the stored launch count plus one, puts desktop control text on
 * non-handheld devices, and on any touch or left mouse press swaps the instructions for a wait
 * message and loads the main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class OpenGame : MonoBehaviour
{
    /// <summary>
    /// Replaces the instructions and every shadow copy on non-handheld devices; handheld devices
    /// keep the text the scene already holds.
    /// </summary>
    [TextArea(10, 20)]
    public string desktopInstructions = "Lunar GravX 7400D Vehicle\n\nThrottle Control - Space Bar\nSpin Controls - Left/Right Arrows (or A/D)\nMenu Control - Click switches, Upper Center\n\nUse throttle sparingly, limited power available. Make use of frictionless\ninertia.\n\nCapture rogue mining units within time limit. Captured units provide more\npower. Power also self-regenerates - slowly.\n\nClick to begin.";
    public GameObject instructions;
    public GameObject instructionsShadow;
    public GameObject oneMoment;
    public GameObject oneMomentShadow;
    private Text launchCountDisplay;
    private int launchCount;

    private void Awake()
    {
        // Keeps the screen from dimming while the title waits for input.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // Start is called before the first frame update
    void Start()
    {
        launchCountDisplay = GameObject.Find("LaunchCount").GetComponent<Text>();
        // A missing key gives 0, so the first launch shows 1.
        launchCount = PlayerPrefs.GetInt("lunargravx_launchcount", 0);
        launchCount++;
        launchCountDisplay.text = "Launch Count: " + launchCount;
        if (SystemInfo.deviceType != DeviceType.Handheld)
        {
            instructions.GetComponent<Text>().text = desktopInstructions;
            // The shadow may have several Text children, and all get the same string so they match
            // the main text.
            Text[] shadows = instructionsShadow.GetComponentsInChildren<Text>();
            foreach (Text txt in shadows)
            {
                txt.text = desktopInstructions;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        bool pressed = false;
        if (Input.touchCount > 0)
        {
            pressed = true;
        } else if (Input.GetMouseButton(0))
        {
            pressed = true;
        }
        if (pressed)
        {
            // The instructions are hidden and the wait message shown before LoadScene is called.
            instructions.transform.localScale = new Vector3(0, 0, 0);
            instructionsShadow.transform.localScale = new Vector3(0, 0, 0);
            oneMoment.transform.localScale = new Vector3(0.7f, 0.7f, 1);
            oneMomentShadow.transform.localScale = new Vector3(1, 1, 1);
            SceneManager.LoadScene("MainScene");
        }
    }
}
