/*
 * Builds the title and main scenes out of plain GameObjects and components, and registers the two
 * builders by name so Engine.Load can run one after clearing the old objects. Small helpers make a
 * named object under an optional parent at a local position and add a Text, SpriteRenderer or
 * Collider2D to it. The builders then fill the scripts' public fields with the objects they made.
 * Prefabs are built inactive and are reached only through those fields.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The two scenes that the scripts expect, built as objects in code. Missing art is a blank
/// SpriteRenderer.
/// </summary>
public static class Scenes
{
    static readonly Vector3 zero = new Vector3(0f, 0f, 0f);

    public static void register()
    {
        // The builders are only stored here, so register must run before the first Load looks a
        // scene up by name.
        SceneManager.scenes["TitleScene"] = title;
        SceneManager.scenes["MainScene"] = main;
    }

    static GameObject make(string name, Transform parent = null, float x = 0f, float y = 0f)
    {
        GameObject obj = new GameObject(name);
        obj.transform.parent = parent;
        // x and y are local, so the stub's position adds them to the parent's: Throttle at (-10,
        // 0) under TouchControls at (0, -150) sits at (-10, -150).
        obj.transform.localPosition = new Vector3(x, y, 0f);
        return obj;
    }

    // Prefabs are inactive, so they never run and are never found.
    static GameObject prefab(string name)
    {
        GameObject obj = make(name);
        // Engine.copy makes the root of a copy active, so only the copies run.
        obj.SetActive(false);
        return obj;
    }

    static GameObject text(string name, Transform parent, string s = "")
    {
        GameObject obj = make(name, parent);
        obj.AddComponent<Text>().text = s;
        return obj;
    }

    static GameObject sprite(string name, Transform parent)
    {
        GameObject obj = make(name, parent);
        obj.AddComponent<SpriteRenderer>();
        return obj;
    }

    // Controls and switches stand in a row outside the field.
    static GameObject control(string name, Transform parent, float x, float y)
    {
        GameObject obj = sprite(name, parent);
        obj.transform.localPosition = new Vector3(x, y, 0f);
        // The default 1 by 1 box is centred on the object, so any point less than 0.5 from (x, y)
        // on each axis falls inside it.
        obj.AddComponent<Collider2D>();
        return obj;
    }

    static GameObject flipSwitch(string name, float x)
    {
        GameObject obj = make(name, null, x, 150f);
        obj.AddComponent<FlipSwitch>();
        obj.AddComponent<Collider2D>();
        sprite("Down", obj.transform);
        sprite("Up", obj.transform);
        return obj;
    }

    static void title()
    {
        const string touchText = "Capture the rogue mining units before time runs out.\n\nTouch to begin.";
        text("LaunchCount", null);
        GameObject instructions = text("Instructions", null, touchText);
        // The shadow's Text is on a child, so deactivating InstructionsShadow also takes the child
        // out of the live objects.
        GameObject shadow = make("InstructionsShadow");
        text("InstructionsShadowText", shadow.transform, touchText);
        GameObject oneMoment = text("OneMoment", null, "One moment...");
        // A zero scale keeps these texts live, so the host still prints "One moment..." for both.
        oneMoment.transform.localScale = zero;
        GameObject oneMomentShadow = text("OneMomentShadow", null, "One moment...");
        oneMomentShadow.transform.localScale = zero;

        OpenGame openGame = make("Title").AddComponent<OpenGame>();
        openGame.instructions = instructions;
        openGame.instructionsShadow = shadow;
        openGame.oneMoment = oneMoment;
        openGame.oneMomentShadow = oneMomentShadow;
        make("Logo", null, 0f, 3f).AddComponent<Spin>();
    }

    static void main()
    {
        GameObject background = make("Background");
        background.AddComponent<BgScroll>();
        GameObject crater = prefab("Crater");
        crater.AddComponent<SpriteRenderer>();
        // Only the inactive Crater prefab goes into the array, so craters exist only as copies.
        background.AddComponent<StartFunctions>().craterTypes = new[] { crater };

        GameObject alien = prefab("Alien");
        // Both the Alien root and its Hitbox are tagged Target. FindGameObjectsWithTag skips them
        // while the prefab is inactive, so only live copies are counted.
        alien.tag = "Target";
        AlienBrain brain = alien.AddComponent<AlienBrain>();
        alien.AddComponent<BgScroll>();
        GameObject light = make("Light", alien.transform);
        light.AddComponent<Light>();
        // When the alien is copied, Engine.copy repoints these arrays, so each copy's lights,
        // spheres, cubes, cones and pluses refer to its own children.
        brain.lights = new[] { light };
        brain.spheres = new[] { sprite("Sphere", alien.transform) };
        brain.cubes = new[] { sprite("Cube", alien.transform) };
        brain.cones = new[] { sprite("Cone", alien.transform) };
        brain.pluses = new[] { sprite("Plus", alien.transform) };
        GameObject hitbox = make("Hitbox", alien.transform);
        hitbox.tag = "Target";
        // The alien root has no collider, so this 1 by 1 box at the alien's position is its only
        // collider.
        hitbox.AddComponent<Collider2D>();

        GameObject scoreBubble = prefab("ScoreBubble");
        scoreBubble.AddComponent<Text>();
        scoreBubble.AddComponent<GrowUp>();

        GameObject canvas = make("Canvas");
        text("Speed", canvas.transform, "0 m/s");
        text("Power", canvas.transform);
        text("Score", canvas.transform, "0000000");
        text("HighScore", canvas.transform);
        text("Direction", canvas.transform, "180 deg");
        text("Vector", canvas.transform, "180 deg");
        foreach (string name in new[] { "TargetHeading", "Count", "TargetVel", "TargetDir", "TargetDis", "Remaining" })
        {
            text(name, canvas.transform);
        }

        // Switches stand at x -40 to 0 and controls at 10 to 30, all on y 150 and 10 apart, so
        // their 1 by 1 boxes never overlap.
        GameObject musicSwitch = flipSwitch("MusicSwitch", -40f);
        GameObject radarSwitch = flipSwitch("RadarSwitch", -30f);
        GameObject trackSwitch = flipSwitch("TrackSwitch", -20f);
        GameObject sfxSwitch = flipSwitch("SfxSwitch", -10f);
        GameObject pauseSwitch = flipSwitch("PauseSwitch", 0f);
        GameObject resetLevel = control("ResetLevel", null, 10f, 150f);
        GameObject abort = control("Abort", null, 20f, 150f);
        GameObject targetChange = control("TargetChangeButton", null, 30f, 150f);
        GameObject touchControls = make("TouchControls", null, 0f, -150f);
        // A TouchControls that is inactive makes Throttle, CounterClockwise and Clockwise inactive
        // too, because activeInHierarchy checks the parents.
        touchControls.AddComponent<VisibleOnMobile>();
        GameObject throttle = control("Throttle", touchControls.transform, -10f, 0f);
        GameObject counterClockwise = control("CounterClockwise", touchControls.transform, 0f, 0f);
        GameObject clockwise = control("Clockwise", touchControls.transform, 10f, 0f);

        GameObject music = make("Music");
        // Play runs while the scene is being built, so "sound: Music" is printed before the main
        // scene's first frame.
        music.AddComponent<AudioSource>().Play();
        music.AddComponent<PauseMusic>();
        // Named for what Player plays each one for; 0 and 10 are not played.
        GameObject sounds = make("Sounds");
        string[] soundNames = { "SpareSound0", "RemoveSound", "AllClearSound", "LowPowerSound", "NoPowerSound", "HitSound", "EngineSound", "SadTromboneSound", "TimeAlarmSound", "ResetSound", "SpareSound10", "HighScoreSound", "TopSpeedSound", "NotInThisModeSound" };
        // Select keeps the array order, so each index in sources matches soundNames: sources[5] is
        // HitSound and sources[13] is NotInThisModeSound.
        AudioSource[] sources = soundNames.Select(n => make(n, sounds.transform).AddComponent<AudioSource>()).ToArray();

        GameObject radarFrame = make("RadarFrame", null, 60f, -60f);
        // The stub's position ignores a parent's scale, so RadarTarget starts at (60, -60) despite
        // the 57.4 scale.
        radarFrame.transform.localScale = new Vector3(57.4f, 57.4f, 57.4f);
        GameObject radarTarget = sprite("RadarTarget", radarFrame.transform);
        GameObject pointer = make("Pointer");
        sprite("Arrow", pointer.transform);

        GameObject ship = make("Ship");
        // The ship's box sits at the origin, which is also where a bare "click" lands.
        ship.AddComponent<Collider2D>();
        Player player = ship.AddComponent<Player>();
        sprite("ShipSprite", ship.transform);
        make("Exhaust", ship.transform).AddComponent<ParticleSystem>();
        // All these fields are set before any frame runs, so Player's Awake and Start see them
        // filled.
        player.background = background;
        player.alien = alien;
        player.pointer = pointer;
        player.sounds = sources;
        player.throttleControl = throttle;
        player.counterClockwiseControl = counterClockwise;
        player.clockwiseControl = clockwise;
        player.resetLevelControl = resetLevel;
        player.abortControl = abort;
        player.targetChangeControl = targetChange;
        player.backgroundMusic = music;
        player.radarTarget = radarTarget;
        player.radarSwitch = radarSwitch;
        player.trackSwitch = trackSwitch;
        player.musicSwitch = musicSwitch;
        player.sfxSwitch = sfxSwitch;
        player.pauseSwitch = pauseSwitch;
        player.scoreBubble = scoreBubble;
        player.canvas = canvas;
        player.radarFrame = radarFrame;
    }
}
