/*
 * Flies a ship that stays in place while a scrolling background carries its velocity, and the
 * player rams targets spawned as children of that background for points. Each frame Update reads
 * touch input on handheld devices, or the keyboard and mouse elsewhere, then runs the engine to
 * drain or recharge power, counts down the level clock and refreshes the HUD, pointer arrow and
 * radar for the current target. A collision with an object tagged Target scores the hit and
 * removes its parent from three dictionaries keyed by instance ID. When none remain, the next
 * collision handler call spawns a fresh wave of 21. Start must cache every component and call
 * setLevel before Update runs, because Update reads the current target that setLevel picks, and
 * endGame freezes play through Time.timeScale and stores the high score in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Turn rate for both input paths, scaled by frame time and input direction and then negated,
    /// so a positive direction rotates clockwise.
    /// </summary>
    public float degreesPerSecond = 180f;
    /// <summary>
    /// Cap on the background velocity's magnitude, applied with Vector2.ClampMagnitude in engine.
    /// With metersConversion 10, the cap of 5 reads as 50 m/s, which equals
    /// maxSpeedInMetersPerSecond and turns the speed readout red.
    /// </summary>
    public float maxVelocity = 5f;
    public GameObject background;
    public GameObject alien;
    public GameObject pointer;
    /// <summary>
    /// Used by fixed slot. Slot 6 is the engine loop, which turnEngineOn starts and turnEngineOff
    /// stops. The array needs at least 14 entries because slot 13 is played.
    /// </summary>
    public AudioSource[] sounds;
    public GameObject throttleControl;
    public GameObject counterClockwiseControl;
    public GameObject clockwiseControl;
    public GameObject resetLevelControl;
    public GameObject abortControl;
    public GameObject targetChangeControl;
    public GameObject backgroundMusic;
    public GameObject radarTarget;
    public GameObject radarSwitch;
    public GameObject trackSwitch;
    public GameObject musicSwitch;
    public GameObject sfxSwitch;
    public GameObject pauseSwitch;
    public GameObject scoreBubble;
    public GameObject canvas;
    public GameObject radarFrame;

    Text velocityDisplay;
    Text fuelDisplay;
    Text scoreDisplay;
    Text highScoreDisplay;
    Text headingDisplay;
    Text vectorDisplay;
    Text targetHeadingDisplay;
    Text countDisplay;
    Text targetVelocityDisplay;
    Text targetVectorDisplay;
    Text targetDistanceDisplay;
    Text remainingTimeDisplay;

    /// <summary>
    /// The background's BgScroll holds the ship's motion: its velocity is the ship velocity, and
    /// its position negated is the ship position that getAlienData measures from.
    /// </summary>
    BgScroll bgScroll;
    /// <summary>
    /// Reset to zero only by the reset control; wave changes keep it.
    /// </summary>
    int score = 0;
    int levelBeginScore = 0;
    GameObject currentTarget;
    GameObject psGameObject;
    ParticleSystem ps;
    AlienBrain currentTargetAlienBrain;
    BgScroll currentTargetBgScroll;
    SpriteRenderer arrow;
    /// <summary>
    /// lowPower latches the low power sound so it plays on entry below 20 only. lastLowPower is
    /// refreshed on every frame under 20, so a repeat needs power to climb back over 20 and fall
    /// again more than 10 seconds after the last frame spent under 20.
    /// </summary>
    bool lowPower = false;
    float lastLowPower;
    /// <summary>
    /// Same scheme as lowPower, for power below 1.
    /// </summary>
    bool powerGone = false;
    float lastPowerGone;
    float centerX;
    float centerY;
    bool engineOn = false;

    Vector2 velocity = new Vector2(0f, 0f);
    /// <summary>
    /// World units per second squared, added along the ship's facing while the engine runs.
    /// </summary>
    float acceleration = 2f;

    /// <summary>
    /// power is spent at drain per second while the engine is on and regained at regain per second
    /// while it is off. setLevel overwrites power and maxPower on every wave.
    /// </summary>
    float power = 100f;
    float drain = 5f;
    float maxPower = 100f;
    float regain = 0.5f;

    int level = 1;

    /// <summary>
    /// Three parallel maps keyed by GetInstanceID. addAlien and removeAlien keep them in step, so
    /// any key in aliens is also in scrolls and brains. getAlienData indexes scrolls, so a target
    /// must be registered before it is measured.
    /// </summary>
    Dictionary<int, GameObject> aliens = new Dictionary<int, GameObject>();
    Dictionary<int, BgScroll> scrolls = new Dictionary<int, BgScroll>();
    Dictionary<int, AlienBrain> brains = new Dictionary<int, AlienBrain>();

    Collider2D throttleCollider;
    SpriteRenderer throttleRenderer;
    Color throttleColor = new Color(0f, 1f, 1f);
    Color noThrottleColor = new Color(0f, 0.7058824f, 0.7058824f);

    Collider2D counterClockwiseCollider;
    SpriteRenderer ccwRenderer;

    Collider2D clockwiseCollider;
    SpriteRenderer cwRenderer;

    Collider2D resetLevelCollider;
    SpriteRenderer resetLevelRenderer;

	Collider2D abortCollider;
    SpriteRenderer abortRenderer;
    Color abortColor = Color.red;
    Color noAbortColor = new Color(0.7058824f, 0f, 0f);

    Collider2D targetChangeCollider;
    SpriteRenderer targetChangeRenderer;
    Color turnColor = Color.yellow;
    Color noTurnColor = new Color(0.7058824f, 0.7058824f, 0f);
    Color menuColor = Color.white;
    Color noMenuColor = new Color(0.7058824f, 0.7058824f, 0.7058824f);
    Color resetColor = Color.green;
    /// <summary>
    /// Chosen once in Start; selects touch handling or keyboard plus mouse for the whole session.
    /// </summary>
    bool touchDevice = false;
    bool paused = false;

    /// <summary>
    /// levelStartTime is set only for a new game, so the clock runs on across waves; setLevel
    /// replaces maxTimeAllowed at that point.
    /// </summary>
    float levelStartTime;
    float maxTimeAllowed = 50f;

    /// <summary>
    /// Once set, resumeGame refuses to unpause. Only setLevel clears it.
    /// </summary>
    bool levelFailed = false;
    float lastTimeAlarm;

    PauseMusic pauseMusic;
    SpriteRenderer radarTargetRenderer;

    Collider2D musicCollider;
    Collider2D radarCollider;
    Collider2D trackCollider;
    Collider2D sfxCollider;
    Collider2D pauseCollider;

    FlipSwitch musicSwitchControl;
    FlipSwitch radarSwitchControl;
    FlipSwitch trackSwitchControl;
    FlipSwitch sfxSwitchControl;
    FlipSwitch pauseSwitchControl;

    /// <summary>
    /// These flags mirror what the FlipSwitch controls show and are flipped together with them.
    /// radarOn false doubles hit points. trackOn true keeps a target until it is hit or changed;
    /// false re-picks the closest target every frame.
    /// </summary>
    bool musicOn = true;
    bool radarOn = true;
    bool trackOn = true;
    bool sfxOn = true;

    GameObject targetChangeButton;

    /// <summary>
    /// chainMult grows by one for each hit within 5 seconds of the previous one, and lastHitTime
    /// holds the scaled time of the last hit.
    /// </summary>
    int chainMult = 1;
    float lastHitTime;

    /// <summary>
    /// Converts world units into the metres shown on the speed, target speed and distance readouts.
    /// </summary>
    float metersConversion = 10f;
    int maxSpeedInMetersPerSecond = 50;
    /// <summary>
    /// Latches the top-speed sound so it plays once per arrival at the cap.
    /// </summary>
    bool errorSoundPlayed = false;

    /// <summary>
    /// Selects 7 colour modes, 300 seconds and 300 power; otherwise 3 modes, 150 seconds and 150
    /// power. In the other mode the switch controls play slot 13 instead of toggling.
    /// </summary>
    bool fullMode;


    // Start is called before the first frame update
    void Start()
    {
        // GameObject.Find returns null when no object has the name, so every HUD object named here
        // must exist or the GetComponent call throws.
        bgScroll = background.GetComponent<BgScroll>();

        pauseMusic = backgroundMusic.GetComponent<PauseMusic>();
        targetChangeButton = GameObject.Find("TargetChangeButton");
        velocityDisplay = GameObject.Find("Speed").GetComponent<Text>();
        fuelDisplay = GameObject.Find("Power").GetComponent<Text>();
        scoreDisplay = GameObject.Find("Score").GetComponent<Text>();
        highScoreDisplay = GameObject.Find("HighScore").GetComponent<Text>();
        headingDisplay = GameObject.Find("Direction").GetComponent<Text>();
        vectorDisplay = GameObject.Find("Vector").GetComponent<Text>();
        targetHeadingDisplay = GameObject.Find("TargetHeading").GetComponent<Text>();
        countDisplay = GameObject.Find("Count").GetComponent<Text>();
        targetVelocityDisplay = GameObject.Find("TargetVel").GetComponent<Text>();
        targetVectorDisplay = GameObject.Find("TargetDir").GetComponent<Text>();
        targetDistanceDisplay = GameObject.Find("TargetDis").GetComponent<Text>();
        remainingTimeDisplay = GameObject.Find("Remaining").GetComponent<Text>();
        throttleCollider = throttleControl.GetComponent<Collider2D>();
        throttleRenderer = throttleControl.GetComponent<SpriteRenderer>();
        counterClockwiseCollider = counterClockwiseControl.GetComponent<Collider2D>();
        ccwRenderer = counterClockwiseControl.GetComponent<SpriteRenderer>();
        clockwiseCollider = clockwiseControl.GetComponent<Collider2D>();
        cwRenderer = clockwiseControl.GetComponent<SpriteRenderer>();
        resetLevelCollider = resetLevelControl.GetComponent<Collider2D>();
        resetLevelRenderer = resetLevelControl.GetComponent<SpriteRenderer>();
        abortCollider = abortControl.GetComponent<Collider2D>();
        abortRenderer = abortControl.GetComponent<SpriteRenderer>();
        targetChangeCollider = targetChangeControl.GetComponent<Collider2D>();
        targetChangeRenderer = targetChangeControl.GetComponent<SpriteRenderer>();

        radarTargetRenderer = radarTarget.GetComponent<SpriteRenderer>();

        musicCollider = musicSwitch.GetComponent<Collider2D>();
        radarCollider = radarSwitch.GetComponent<Collider2D>();
        trackCollider = trackSwitch.GetComponent<Collider2D>();
        sfxCollider = sfxSwitch.GetComponent<Collider2D>();
        pauseCollider = pauseSwitch.GetComponent<Collider2D>();

        musicSwitchControl = musicSwitch.GetComponent<FlipSwitch>();
        radarSwitchControl = radarSwitch.GetComponent<FlipSwitch>();
        trackSwitchControl = trackSwitch.GetComponent<FlipSwitch>();
        sfxSwitchControl = sfxSwitch.GetComponent<FlipSwitch>();
        pauseSwitchControl = pauseSwitch.GetComponent<FlipSwitch>();

        // Child index 1 must hold the exhaust ParticleSystem, which turn rotates together with the
        // ship.
        psGameObject = transform.GetChild(1).gameObject;
        ps = psGameObject.GetComponent<ParticleSystem>();
        // The pointer's first child is the arrow sprite, which Update tints with the current
        // target's mode colour.
        arrow = pointer.transform.GetChild(0).gameObject.GetComponent<SpriteRenderer>();

        centerX = Screen.width / 2.0f;
        centerY = Screen.height / 2.0f;

        touchDevice = SystemInfo.deviceType == DeviceType.Handheld;

        // determine if this is low power brick mode
        fullMode = true;

        // Runs after all caching, because setLevel uses the renderers, displays and bgScroll.
        // trackOn still holds its initial true here, so the first target is picked at random
        // before the switch reset below turns tracking off.
        setLevel(21, true);

        // reset switches
        musicSwitchControl.on();
        musicOn = true;
        radarSwitchControl.on();
        radarOn = true;
        trackSwitchControl.off();
        trackOn = false;
        // Tracking starts off, so the target-change button is hidden by scaling it to zero.
        targetChangeButton.transform.localScale = new Vector3(0f, 0f, 0f);
        sfxSwitchControl.on();
        sfxOn = true;
        pauseSwitchControl.off();
        paused = false;

        // Counts launches in PlayerPrefs, one per Start.
        int launchCount = PlayerPrefs.GetInt("lunargravx_launchcount", 0);
        launchCount++;
        PlayerPrefs.SetInt("lunargravx_launchcount", launchCount);
        PlayerPrefs.Save(); // save preferences right away, just in case
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate key, so each object can be registered
    /// only once.
    /// </summary>
    void addAlien(GameObject obj) {
        aliens.Add(obj.GetInstanceID(), obj);
        scrolls.Add(obj.GetInstanceID(), obj.GetComponent<BgScroll>());
        brains.Add(obj.GetInstanceID(), obj.GetComponent<AlienBrain>());
    }

    /// <summary>
    /// Remove on an absent key is a no-op, so removing an unregistered object changes nothing.
    /// </summary>
    void removeAlien(GameObject obj) {
        aliens.Remove(obj.GetInstanceID());
        scrolls.Remove(obj.GetInstanceID());
        brains.Remove(obj.GetInstanceID());
    }

    bool hasAlien(GameObject obj) {
        return aliens.ContainsKey(obj.GetInstanceID());
    }

    int countAliens() {
        return aliens.Count;
    }

    /// <summary>
    /// Empties the maps first, then destroys every scene object carrying the Target tag. Destroy
    /// takes effect at the end of the frame.
    /// </summary>
    void clearAliens() {
        aliens.Clear();
        scrolls.Clear();
        brains.Clear();

        GameObject[] allTargets = GameObject.FindGameObjectsWithTag("Target");
        foreach (GameObject obj in allTargets) {
            Destroy(obj);
        }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so the index runs from 0 to Count-1. Needs
    /// at least one target, because an empty map makes the list index throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    GameObject getRandomAlien() {
        List<GameObject> alienList = aliens.Values.ToList();
        int randomIndex = UnityEngine.Random.Range(0, alienList.Count);

        return alienList[randomIndex];
    }

    /// <summary>
    /// Linear count over all brains. The collision handler calls it before removing the hit target,
    /// so a result of 1 means that target is the last of its colour.
    /// </summary>
    int countAliensByMode(int mode) {
        int sum = 0;
        List<AlienBrain> brainList = brains.Values.ToList();
        for (int b = 0; b < brainList.Count; b++) {
            if (brainList[b].getMode() == mode) {
                sum++;
            }
        }

        return sum;
    }

    /// <summary>
    /// Linear scan starting from 9999.99. After wrapping, each axis gap is at most 50, so any
    /// distance is at most about 70.7 and a non-empty map always yields a target. An empty map
    /// returns null.
    /// </summary>
    GameObject getClosestAlien() {
        List<GameObject> alienList = aliens.Values.ToList();

        float minDistance = 9999.99f;
        GameObject closest = null;
        for (int i = 0; i < alienList.Count; i++) {
            GameObject a = alienList[i];
            TargetData td = getAlienData(a);

            if (td.dist < minDistance) {
                minDistance = td.dist;
                closest = a;
            }
        }

        return closest;
    }

    /// <summary>
    /// Returns angle and distance from the ship to a target on a field that wraps every 100 units.
    /// Ship motion is applied to the background scroll, so the ship's own position is the negated
    /// background position. Each axis is wrapped so the gap is at most 50. Example: ship x 40 and
    /// target x -45 give a gap of 85, so the target moves to 55 and the gap becomes 15.
    /// </summary>
    TargetData getAlienData(GameObject target) {
        Vector2 thisPos = bgScroll.getPosition();
        float thisX = -thisPos.x;
        float thisY = -thisPos.y;

        Vector2 targetPos = scrolls[target.GetInstanceID()].getPosition();
        float x = targetPos.x;
        float y = targetPos.y;

        if (thisX > x) {
            if (thisX - x > 50f) {
                x += 100f;
            }
        }
        else if (x - thisX > 50f) {
            x -= 100f;
        }

        if (thisY > y) {
            if (thisY - y > 50f) {
                y += 100f;
            }
        }
        else if (y - thisY > 50f) {
            y -= 100f;
        }

        // Atan2 measures from the +x axis. Subtracting 90 measures from +y instead, which is what
        // the pointer's z rotation uses. Example: a target straight above gives 90, which becomes
        // 0.
        float rads = Mathf.Atan2(y - thisY, x - thisX);
        float degs = rads * Mathf.Rad2Deg;
        degs -= 90f;

        // Brings negative results into range. Example: a target straight below gives -90 - 90 =
        // -180, which becomes 180.
        if (degs < 0f) {
            degs += 360f;
        }
        
        if (degs > 360f) {
            degs -= 360f;
        }

        float dist = Mathf.Sqrt((y - thisY) * (y - thisY) + (x - thisX) * (x - thisX));

        // rads is kept unrotated because updateRadar places the blip with plain cosine and sine.
        return new TargetData { radAngleToTarget = rads, angleToTarget = degs, dist = dist };
    }

    /// <summary>
    /// Requires at least 1 power. The loop sound starts only when emission was off and the sound is
    /// not already playing, so holding the throttle does not restart it.
    /// </summary>
    void turnEngineOn() {
        if (power >= 1) {
            throttleRenderer.color = throttleColor;
            engineOn = true;
            var emission = ps.emission;
            if (!emission.enabled && sfxOn && !sounds[6].isPlaying) {
                sounds[6].Play();
            }
            emission.enabled = true; // engine on
        }
    }

    /// <summary>
    /// Stops the loop even when sfxOn is false, so no sound outlives the engine.
    /// </summary>
    void turnEngineOff() {
        engineOn = false;
        throttleRenderer.color = noThrottleColor;
        var emission = ps.emission;
        emission.enabled = false; // engine off
        sounds[6].Stop();
    }

    /// <summary>
    /// The heading readout adds 180 to the z rotation and wraps at 360, so it stays within 0 to
    /// 359. Example: z 0 shows 180, and z 270 gives 450, which shows 90.
    /// </summary>
    void turn(float deltaTime, float direction) {
        transform.Rotate(0f, 0f, (deltaTime * degreesPerSecond * direction) * -1);
        float deg = transform.localEulerAngles.z + 180;
        if (deg >= 360f) {
            deg -= 360f;
        }
        headingDisplay.text = (int)deg + " deg";

        // match the particle direction
        psGameObject.transform.Rotate(0f, 0f, (deltaTime * degreesPerSecond * direction) * -1);
    }

    /// <summary>
    /// With timeScale 0, Time.time and Time.deltaTime stop, which freezes engine, turning and the
    /// clock, while Update keeps running for input.
    /// </summary>
    void pauseGame() {
        Time.timeScale = 0f;
        paused = true;
    }

    /// <summary>
    /// Does nothing after failure, so the end-of-game freeze lasts until a reset.
    /// </summary>
    void resumeGame() {
        if (!levelFailed) {
            Time.timeScale = 1f;
            paused = false;
        }
    }

    /// <summary>
    /// Acts only on the frame the left button goes down. The mouse position is converted to a world
    /// point and compared with each control's collider; the first match in this chain wins.
    /// Throttle and turning are left to moveShipByKeyboard.
    /// </summary>
    void mouseControls() {
        if (Input.GetMouseButtonDown(0)) {
            var v3 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var v2 = new Vector2(v3.x, v3.y);

            if (musicCollider == Physics2D.OverlapPoint(v2)) {
                if (fullMode) {
                    pauseMusic.toggle();
                    if (musicOn) {
                        musicSwitchControl.off();
                        musicOn = false;
                    }
                    else {
                        musicSwitchControl.on();
                        musicOn = true;
                    }
                }
                else {
                    sounds[13].Play();
                }
            }
            else if (resetLevelCollider == Physics2D.OverlapPoint(v2)) {
                // The score is zeroed before setLevel, and newGame true restarts the clock.
                // timeScale is restored directly after setLevel clears levelFailed, because
                // resumeGame alone would refuse while a failed game is frozen.
                score = 0;
                scoreDisplay.text = score.ToString("D7");
                allStop();
                if (sfxOn) {
                    sounds[9].Play();
                }
                setLevel(21, true);
                Time.timeScale = 1f;
                paused = false;
                pauseSwitchControl.off();
            }
            else if (abortCollider == Physics2D.OverlapPoint(v2)) {
                Application.Quit();
            }
            else if (pauseCollider == Physics2D.OverlapPoint(v2)) {
                if (fullMode) {
                    if (!levelFailed) {
                        if (paused) {
                            pauseSwitchControl.off();
                            resumeGame();
                        }
                        else {
                            pauseSwitchControl.on();
                            pauseGame();
                        }
                    }
                }
                else {
                    sounds[13].Play();
                }
            }
            else if (radarCollider == Physics2D.OverlapPoint(v2)) {
                if (fullMode) {
                    // Hiding the radar frame scales it to zero and announces the x2 bonus,
                    // matching the doubled hit points. Turning it on restores scale 57.4.
                    if (radarOn) {
                        radarSwitchControl.off();
                        radarOn = false;
                        radarFrame.transform.localScale = new Vector3(0f, 0f, 0f);
                        showBonusOnMessage(2);
                    }
                    else {
                        radarSwitchControl.on();
                        radarOn = true;
                        radarFrame.transform.localScale = new Vector3(57.4f, 57.4f, 57.4f);
                        showBonusOffMessage();
                    }
                }
                else {
                    sounds[13].Play();
                }
            }
            else if (trackCollider == Physics2D.OverlapPoint(v2)) {
                if (fullMode) {
                    if (trackOn) {
                        trackSwitchControl.off();
                        trackOn = false;
                        targetChangeButton.transform.localScale = new Vector3(0f, 0f, 0f);
                    }
                    else {
                        trackSwitchControl.on();
                        trackOn = true;
                        targetChangeButton.transform.localScale = new Vector3(1f, 1f, 1f);
                    }
                }
                else {
                    sounds[13].Play();
                }
            }
            else if (sfxCollider == Physics2D.OverlapPoint(v2)) {
                if (fullMode) {
                    if (sfxOn) {
                        sfxSwitchControl.off();
                        sfxOn = false;
                    }
                    else {
                        sfxSwitchControl.on();
                        sfxOn = true;
                    }
                }
                else {
                    sounds[13].Play();
                }
            }
            else if (targetChangeCollider == Physics2D.OverlapPoint(v2) && !paused && !levelFailed) {
                // May return the same target as before.
                setCurrentTarget(getRandomAlien());
            }
        }
    }

    /// <summary>
    /// Assumes every held control is released, then marks the ones a finger is on this frame. The
    /// code after the loop resets their colours and stops the engine if the throttle is untouched.
    /// Throttle and turn buttons act on every frame a finger rests on them. Toggles act only in
    /// TouchPhase.Began, so a held finger flips them once.
    /// </summary>
    void moveShipByTouch(float deltaTime) {
        int fingerCount = Input.touchCount;

        bool countercwBtnUp = true;
        bool cwBtnUp = true;
        bool throttleBtnUp = true;
        bool menuBtnUp = true;
        // With no fingers down the engine stops at once; the reset block after this one still
        // restores button colours.
        if (fingerCount > 0) {
            for (int i = 0; i < fingerCount; i++) {
                var touch = Input.GetTouch(i);
                var v3 = Camera.main.ScreenToWorldPoint(touch.position);
                var v2 = new Vector2(v3.x, v3.y);

                if (throttleCollider == Physics2D.OverlapPoint(v2)) {
                    if (!paused && !levelFailed) {
                        if (!engineOn) {
                            turnEngineOn();
                        }
                        throttleBtnUp = false;
                    }
                }
                else if (musicCollider == Physics2D.OverlapPoint(v2)) {
                    if (fullMode) {
                        if (touch.phase == TouchPhase.Began) {
                            pauseMusic.toggle();
                            if (musicOn) {
                                musicSwitchControl.off();
                                musicOn = false;
                            }
                            else {
                                musicSwitchControl.on();
                                musicOn = true;
                            }
                        }
                    }
                    else {
                        sounds[13].Play();
                    }
                }
                else if (resetLevelCollider == Physics2D.OverlapPoint(v2)) {
                    // Began-only, so a held finger does not restart the game every frame.
                    if (touch.phase == TouchPhase.Began) {
                        resetLevelRenderer.color = menuColor;
                        score = 0;
                        scoreDisplay.text = score.ToString("D7");
                        allStop();
                        if (sfxOn) {
                            sounds[9].Play();
                        }
                        setLevel(21, true);
                        Time.timeScale = 1f;
                        paused = false;
                        pauseSwitchControl.off();
                    }
                }
                else if (abortCollider == Physics2D.OverlapPoint(v2)) {
                    if (touch.phase == TouchPhase.Began) {
                        abortRenderer.color = abortColor;
                        Application.Quit();
                    }
                }
                else if (pauseCollider == Physics2D.OverlapPoint(v2)) {
                    if (fullMode) {
                        if (!levelFailed && touch.phase == TouchPhase.Began) {
                            if (paused) {
                                pauseSwitchControl.off();
                                resumeGame();
                            }
                            else {
                                pauseSwitchControl.on();
                                pauseGame();
                            }
                        }
                    }
                    else {
                        sounds[13].Play();
                    }
                }
                else if (counterClockwiseCollider == Physics2D.OverlapPoint(v2)) {
                    if (!paused && !levelFailed) {
                        ccwRenderer.color = turnColor;
                        // Direction -1 undoes the negation in turn, giving a counterclockwise
                        // rotation.
                        turn(deltaTime, -1f);
                        countercwBtnUp = false;
                    }
                }
                else if (clockwiseCollider == Physics2D.OverlapPoint(v2)) {
                    if (!paused && !levelFailed) {
                        cwRenderer.color = turnColor;
                        turn(deltaTime, 1f);
                        cwBtnUp = false;
                    }
                }
                else if (radarCollider == Physics2D.OverlapPoint(v2)) {
                    if (fullMode) {
                        if (touch.phase == TouchPhase.Began) {
                            if (radarOn) {
                                radarSwitchControl.off();
                                radarOn = false;
                                radarFrame.transform.localScale = new Vector3(0f, 0f, 0f);
                                showBonusOnMessage(2);
                            }
                            else {
                                radarSwitchControl.on();
                                radarOn = true;
                                radarFrame.transform.localScale = new Vector3(57.4f, 57.4f, 57.4f);
                                showBonusOffMessage();
                            }
                        }
                    }
                    else {
                        sounds[13].Play();
                    }
                }
                else if (trackCollider == Physics2D.OverlapPoint(v2)) {
                    if (fullMode) {
                        if (touch.phase == TouchPhase.Began) {
                            if (trackOn) {
                                trackSwitchControl.off();
                                trackOn = false;
                                targetChangeButton.transform.localScale = new Vector3(0f, 0f, 0f);
                            }
                            else {
                                trackSwitchControl.on();
                                trackOn = true;
                                // Resets the button colour when it reappears, so it does not show
                                // a stale pressed tint.
                                targetChangeRenderer.color = noMenuColor;
                                targetChangeButton.transform.localScale = new Vector3(1f, 1f, 1f);
                            }
                        }
                    }
                    else {
                        sounds[13].Play();
                    }
                }
                else if (sfxCollider == Physics2D.OverlapPoint(v2)) {
                    if (fullMode) {
                        if (touch.phase == TouchPhase.Began) {
                            if (sfxOn) {
                                sfxSwitchControl.off();
                                sfxOn = false;
                            }
                            else {
                                sfxSwitchControl.on();
                                sfxOn = true;
                            }
                        }
                    }
                    else {
                        sounds[13].Play();
                    }
                }
                else if (targetChangeCollider == Physics2D.OverlapPoint(v2) && touch.phase == TouchPhase.Began && !paused && !levelFailed) {
                    targetChangeRenderer.color = menuColor;
                    setCurrentTarget(getRandomAlien());
                    menuBtnUp = false;
                }
            }
        }
        else {
            if (engineOn) {
                turnEngineOff();
            }
        }

        if (countercwBtnUp) {
            ccwRenderer.color = noTurnColor;
        }
        if (cwBtnUp) {
            cwRenderer.color = noTurnColor;
        }
        // Only the throttle keeps the engine running; lifting that finger stops it even if other
        // fingers remain.
        if (throttleBtnUp && engineOn) {
            turnEngineOff();
        }
        if (menuBtnUp) {
            targetChangeRenderer.color = noMenuColor;
        }
    }

    /// <summary>
    /// The Horizontal axis runs from -1 to 1; right is positive and turns clockwise. Time.deltaTime
    /// is 0 while paused, so rotation stops then. The Jump button must be held to keep the engine
    /// on.
    /// </summary>
    void moveShipByKeyboard(float deltaTime) {
        float turn = Input.GetAxis("Horizontal");
        transform.Rotate(0f, 0f, (deltaTime * degreesPerSecond * turn) * -1);
        float deg = transform.localEulerAngles.z + 180;
        if (deg >= 360f) {
            deg -= 360f;
        }
        headingDisplay.text = (int)deg + " deg";

        // match the particle direction
        psGameObject.transform.Rotate(0f, 0f, (deltaTime * degreesPerSecond * turn) * -1);

        if (Input.GetButton("Jump")) {
            if (!engineOn) {
                turnEngineOn();
            }
        }
        else if (engineOn) {
            turnEngineOff();
        }
    }

    /// <summary>
    /// Clamps at maxPower, which setLevel sets to the wave's starting power.
    /// </summary>
    void recharge(float deltaTime) {
        power += (deltaTime * regain);
        if (power >= maxPower) {
            power = maxPower;
        }
    }

    /// <summary>
    /// Zeroes the background velocity. The vector readout then shows the ship's heading, using the
    /// same 180 offset as turn.
    /// </summary>
    void allStop() {
        turnEngineOff();
        bgScroll.setVelocity(new Vector2(0f, 0f));
        velocityDisplay.text = "0 m/s";
        float deg = transform.localEulerAngles.z + 180;
        if (deg >= 360f) {
            deg -= 360f;
        }
        vectorDisplay.text = (int)deg + " deg";
    }

    /// <summary>
    /// While on, power falls by drain times frame time. If it drops below zero the engine stops,
    /// and power stays slightly negative until recharge raises it. Recharge runs only on frames
    /// with the engine off.
    /// </summary>
    void engine(float deltaTime) {
        if (engineOn) {
            // drain
            power -= (deltaTime * drain);
            if (power < 0f) {
                turnEngineOff();
            }
            else {
                // accelerate
                float radAngle = transform.localEulerAngles.z * (Mathf.PI / 180f);
                // Thrust points along the z rotation angle. Example: at z 0 the ship adds 2 units
                // per second to x, which after one second reads 20 m/s.
                Vector2 toAdd = new Vector2(Mathf.Cos(radAngle) * acceleration * deltaTime, Mathf.Sin(radAngle) * acceleration * deltaTime);
                bgScroll.setVelocity(Vector2.ClampMagnitude(bgScroll.getVelocity() + toAdd, maxVelocity));

                Vector2 totalVelocity = bgScroll.getVelocity();
                // Rounds half up by adding 0.5 before the int cast.
                int speedInMetersPerSecond = (int)((totalVelocity.magnitude * metersConversion) + 0.5f);
                velocityDisplay.text = speedInMetersPerSecond + " m/s";

                // Exact equality works because the clamp tops out at 5: 5 * 10 + 0.5 = 50.5, which
                // casts to 50. Any speed from 4.95 upward also rounds to 50. The latch clears as
                // soon as the rounded speed drops below 50.
                if (speedInMetersPerSecond == maxSpeedInMetersPerSecond) {
                    velocityDisplay.color = Color.red;
                    if (!errorSoundPlayed) {
                        sounds[12].Play();
                        errorSoundPlayed = true;
                    }
                }
                else {
                    velocityDisplay.color = Color.green;
                    errorSoundPlayed = false;
                }

                float rads = Mathf.Atan2(totalVelocity.y, totalVelocity.x);
                float degs = rads * Mathf.Rad2Deg;
                // Adds 180 to match the heading readout. Example: motion along +x, at 0 degrees,
                // shows 180.
                vectorDisplay.text = (int)(degs + 180) + " deg";
            }
        }
        else {
            recharge(deltaTime);
        }
    }

    /// <summary>
    /// Input runs even while paused, so pause and reset stay usable. Engine, clock and target
    /// readouts run only when not paused.
    /// </summary>
    void Update()
    {
        if (touchDevice) {
            moveShipByTouch(Time.deltaTime);
        }
        else {
            moveShipByKeyboard(Time.deltaTime);
            mouseControls();
        }

        if (!paused) {
            engine(Time.deltaTime);

            fuelDisplay.text = (int)power + " kWh";
            // Thresholds are 20 for low power and 1 for no power. The under-1 branch is reached
            // only once lowPower is already latched, that is from the second frame under 20
            // onward.
            if (power < 20f) {
                fuelDisplay.color = Color.red;
                if (!lowPower) {
                    lowPower = true; // turn on low power sound once
                    if (Time.time - lastLowPower > 10f) {
                        // only play sound 10 seconds or more since last played
                        if (sfxOn) {
                            sounds[3].Play();
                        }
                    }
                }
                else if (power < 1f) {
                    if (!powerGone) {
                        powerGone = true; // turn on no power sound once per each instance of power going to zero
                        if (Time.time - lastPowerGone > 10f) {
                            if (sfxOn) {
                                sounds[4].Play();
                            }
                        }
                    }
                    // Refreshed on every frame under 1, so the no-power sound repeats only when
                    // power falls under 1 again more than 10 seconds after it was last there.
                    lastPowerGone = Time.time;
                }
                else {
                    powerGone = false;
                }
                lastLowPower = Time.time;
            }
            else {
                lowPower = false;
                fuelDisplay.color = Color.green;
            }

            // timer
            // Time.time is scaled time, so the clock stops while paused.
            float elapsedTime = Time.time - levelStartTime;
            // Example: 300 allowed and 290 elapsed leave 10, which turns the readout red. The
            // alarm repeats at most every 12 seconds, so it sounds no more than once within the
            // final ten.
            float remainingTime = maxTimeAllowed - elapsedTime;
            if (remainingTime <= 0f) {
                remainingTime = 0f;
                levelFailed = true;
            }
            if (remainingTime <= 10f) {
                remainingTimeDisplay.color = Color.red;
                if (Time.time - lastTimeAlarm > 12f) {
                    if (sfxOn) {
                        sounds[8].Play();
                    }
                    lastTimeAlarm = Time.time;
                }
            }
            else {
                remainingTimeDisplay.color = Color.green;
            }

            // conver to minutes:seconds
            int minutes = ((int)remainingTime) / 60;
            int seconds = (int)remainingTime % 60;
            remainingTimeDisplay.text = minutes.ToString("D2") + "m " + seconds.ToString("D2") + "s";

            // endGame pauses, so the next frame skips this block and endGame runs once per
            // failure.
            if (levelFailed) {
                endGame();
            }
            else { // activity
                // Any exception thrown while updating the target readouts is logged with
                // Debug.Log, and the rest of this block is skipped for the frame.
                try {
                    Vector2 targetSpeed = currentTargetAlienBrain.getVelocity();
                    targetVelocityDisplay.text = (int)((targetSpeed.magnitude * metersConversion) + 0.5f) + " m/s";

                    // Brings Atan2's result into 0 to 360 with no 180 offset, unlike the ship's
                    // vector readout. Example: -90 becomes 270.
                    float degTargetVector = Mathf.Atan2(targetSpeed.y, targetSpeed.x) * Mathf.Rad2Deg;
                    if (degTargetVector < 0f) {
                        degTargetVector += 360f;
                    }
                    else if (degTargetVector >= 360f) {
                        degTargetVector -= 360f;
                    }

                    targetVectorDisplay.text = (int)degTargetVector + " deg";

                    targetHeadingDisplay.text = (int)currentTargetAlienBrain.getHeading() + " deg";

                    TargetData targetData = getAlienData(currentTarget);

                    arrow.color = currentTargetAlienBrain.getModeColor();
                    pointer.transform.localEulerAngles = new Vector3(0f, 0f, targetData.angleToTarget);

                    targetDistanceDisplay.text = (int)(targetData.dist * metersConversion) + " m";

                    // radar
                    updateRadar(targetData.radAngleToTarget, targetData.dist, degTargetVector);

                    // With tracking off and more than one target left, the closest target is
                    // re-chosen every frame.
                    if (!trackOn && countAliens() > 1) {
                        setCurrentTarget(getClosestAlien());
                    }
                }
                catch (System.Exception e) {
                    Debug.Log(e);
                }
            }
        }
    }

    /// <summary>
    /// Stops the engine and freezes time, then compares the score with the stored high score. A
    /// higher score is saved only in fullMode.
    /// </summary>
    void endGame() {
        turnEngineOff();
        pauseGame();

        resetLevelRenderer.color = resetColor;

        // check high score
        int savedHighScore = PlayerPrefs.GetInt("lunargravx_highscore", 0);
        if (score > savedHighScore) {
            if (sfxOn) {
                sounds[11].Play(); // high score sound
            }
            if (fullMode) {
                PlayerPrefs.SetInt("lunargravx_highscore", score);
                PlayerPrefs.Save(); // save preferences right away, just in case
                highScoreDisplay.text = score.ToString("D7");
            }
        }
        else {
            if (sfxOn) {
                sounds[7].Play(); // sad trombone
            }
        }
    }

    /// <summary>
    /// Scales the ship-to-target offset so 50 world units span 0.93 radar units from the point a
    /// zero distance maps to, (-0.29, -0.87). Example: a target 25 units straight right gives x =
    /// -0.29 + 0.465 = 0.175 and y = -0.87.
    /// </summary>
    void updateRadar(float radAngleToTarget, float dist, float angle) {
        float x = -0.29f + (dist * Mathf.Cos(radAngleToTarget) / 50f * 0.93f);
        float y = -0.87f + (dist * Mathf.Sin(radAngleToTarget) / 50f * 0.93f);

        float z = radarTarget.transform.localPosition.z;
        radarTarget.transform.localPosition = new Vector3(x, y, z);
        radarTargetRenderer.color = currentTargetAlienBrain.getModeColor();

        // Turns the blip to the target's velocity angle, which Update passes in.
        radarTarget.transform.localEulerAngles = new Vector3(0f, 0f, angle);
    }

    /// <summary>
    /// Records the score at the start of the wave and shows the stored high score. It destroys old
    /// targets before spawning, resets chaining and refills power, and restarts the clock only when
    /// newGame is true. Ends by picking a target and clearing levelFailed.
    /// </summary>
    void setLevel(int levelToSet, bool newGame) {
        levelBeginScore = score;

        // get the high score
        int savedHighScore = PlayerPrefs.GetInt("lunargravx_highscore", 0);
        highScoreDisplay.text = savedHighScore.ToString("D7");

        clearAliens();
        turnEngineOff(); // restart low fuel
        ccwRenderer.color = noTurnColor;
        cwRenderer.color = noTurnColor;

        level = levelToSet;
        chainMult = 1;
        lastHitTime = 0f;
        countDisplay.text = level + " unit";
        for (int i = 0; i < level; i++) {
            // Parenting to the background makes each target scroll with it.
            GameObject instance = Instantiate(alien, background.transform);
            // Modes cycle by index, so 21 targets give three of each of 7 modes, or seven of each
            // of 3.
            int mode = i % (fullMode ? 7 : 3);
            instance.GetComponent<AlienBrain>().setMode(mode);
            addAlien(instance);
        }

        if (newGame) {
            maxTimeAllowed = fullMode ? 300f : 150f;
            levelStartTime = Time.time;
        }

        // Power and its cap are refilled on every wave, not only on a new game.
        power = fullMode ? 300f : 150f;
        maxPower = power;

        if (trackOn) {
            setCurrentTarget(getRandomAlien());
        }
        else {
            setCurrentTarget(getClosestAlien());
        }

        resetLevelRenderer.color = noMenuColor;
        levelFailed = false;
    }

    /// <summary>
    /// Caches the target's components. A null obj makes the GetComponent call throw
    /// NullReferenceException.
    /// </summary>
    void setCurrentTarget(GameObject obj) {
        currentTarget = obj;
        currentTargetAlienBrain = currentTarget.GetComponent<AlienBrain>();
        currentTargetBgScroll = currentTarget.GetComponent<BgScroll>();
    }

    void showDelayedScoreBubble(int s) {
        StartCoroutine(delayedChainBonus(s));
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a pause postpones the chain bonus. The points are added
    /// when the wait ends, not when the hit happens.
    /// </summary>
    IEnumerator delayedChainBonus(int s) {
        yield return new WaitForSeconds(0.75f);

        score += s;
        scoreDisplay.text = score.ToString("D7");
        GameObject obj = Instantiate(scoreBubble, canvas.transform);
        obj.GetComponent<Text>().text = "+" + s + "    CHAIN";
    }

    void showDelayedBubble(string s, float t) {
        StartCoroutine(delayedBubble(s, t));
    }

    /// <summary>
    /// Same scaled wait as delayedChainBonus; only the text bubble appears afterwards.
    /// </summary>
    IEnumerator delayedBubble(string s, float t) {
        yield return new WaitForSeconds(t);

        GameObject obj = Instantiate(scoreBubble, canvas.transform);
        obj.GetComponent<Text>().text = s;
    }

    void showBubble(string s) {
        GameObject obj = Instantiate(scoreBubble, canvas.transform);
        obj.GetComponent<Text>().text = s;
    }

    /// <summary>
    /// Shows the hit value only; the caller has already added it to the score.
    /// </summary>
    void showScoreBubble(int s) {
        GameObject obj = Instantiate(scoreBubble, canvas.transform);
        obj.GetComponent<Text>().text = "+" + s + "    points";
    }

    void showBonusOnMessage(int multiplier) {
        GameObject obj = Instantiate(scoreBubble, canvas.transform);
        obj.GetComponent<Text>().text = "x" + multiplier + " BONUS ON";
    }

    void showBonusOffMessage() {
        GameObject obj = Instantiate(scoreBubble, canvas.transform);
        obj.GetComponent<Text>().text = "BONUS OFF";
    }

    /// <summary>
    /// The tagged collider belongs to a child, and the registered target is its parent. Scoring
    /// order is base points (doubled with radar off), a delayed chain bonus of 1000 times
    /// chainMult, ten times base points for the last of a colour, then the all-clear doubling.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision) {
        if (collision.gameObject.tag == "Target") {
            // collision on target
            if (sfxOn) {
                sounds[5].Play();
            }
            GameObject hitObj = collision.gameObject.transform.parent.gameObject;
            AlienBrain hitBrain = hitObj.GetComponent<AlienBrain>();

            int thisScore = hitBrain.getPoints();
            
            if (radarOn) {
                score += thisScore;
                showScoreBubble(thisScore);
            }
            else {
                // score is doubled with radar off
                score += (thisScore * 2);
                showScoreBubble(thisScore * 2);
            }

            scoreDisplay.text = score.ToString("D7");

            // check for chain hits
            bool multiplied = false;
            // Example: hits 2 seconds apart award 1000 on the second hit and 2000 on the third,
            // leaving chainMult at 3. lastHitTime is 0 after setLevel, so any hit while Time.time
            // is under 5 also counts as a chain.
            if (Time.time - lastHitTime < 5f) {
                showDelayedScoreBubble(1000 * chainMult);
                chainMult++;
                multiplied = true;
            }
            else {
                chainMult = 1;
            }
            lastHitTime = Time.time;

            // check for switch target
            bool switchTarget = false;
            // Checked before removal, so only the current target's loss triggers a new pick.
            if (hitObj.GetInstanceID() == currentTarget.GetInstanceID()) {
                switchTarget = true;
            }

            // check for last of its color
            if (countAliensByMode(hitBrain.getMode()) == 1) {
                score += (thisScore * 10);
                scoreDisplay.text = score.ToString("D7");
                // Staggers the bubbles: chain at 0.75, colour at 0.75 or 1.5, and all clear at 1.5
                // or 2.25, depending on whether a chain bubble is queued.
                float colorBubbleDelay = multiplied ? 1.5f : 0.75f;

                string modeStr = "WHITE";
                // Maps modes 0 to 6 to names; any other value falls back to WHITE.
                switch (hitBrain.getMode()) {
                    case 0:
                        modeStr = "WHITE";
                        break;
                    case 1:
                        modeStr = "RED";
                        break;
                    case 2:
                        modeStr = "ORANGE";
                        break;
                    case 3:
                        modeStr = "YELLOW";
                        break;
                    case 4:
                        modeStr = "GREEN";
                        break;
                    case 5:
                        modeStr = "BLUE";
                        break;
                    case 6:
                        modeStr = "VIOLET";
                        break;
                    default:
                        modeStr = "WHITE";
                        break;
                }

                showDelayedBubble("+" + (thisScore * 10) + " ALL " + modeStr, colorBubbleDelay);
            }

            // managing aliens
            removeAlien(hitObj);
            Destroy(hitObj);

            // add power
            power += 25;
            if (power >= maxPower) {
                power = maxPower;
            }
            fuelDisplay.text = ((int)power) + " kWh";

            // check for done
            int aliensLeft = countAliens();
            // Doubles everything scored so far, including this hit and its colour bonus, but not a
            // chain bonus still waiting in delayedChainBonus.
            if (aliensLeft == 0) {
                // check for all clear
                score *= 2;
                scoreDisplay.text = score.ToString("D7");
                float clearBubbleDelay = multiplied ? 2.25f : 1.5f;
                showDelayedBubble("x2 ALL CLEAR", clearBubbleDelay);

                if (sfxOn) {
                    sounds[2].Play();
                }
                // newGame false keeps the score and lets the clock carry on into the fresh wave.
                setLevel(21, false);
            }
            else {
                if (sfxOn) {
                    sounds[1].Play(); // point removal sound
                }
                countDisplay.text = aliensLeft + " unit";
                // When the hit target was not the current one, the current target is kept.
                if (switchTarget) {
                    if (trackOn) {
                        setCurrentTarget(getRandomAlien());
                    }
                    else {
                        setCurrentTarget(getClosestAlien());
                    }
                }
            }
        }
    }
}
