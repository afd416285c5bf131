/*
 * Drives each job of the game end to end through Play. Every test loads a scene with chosen saved
 * values, then gives player commands or whole-second frames, then reads the texts, colours, scales
 * and sounds a player would meet. Play.park moves the ship out of the field and freezes the units
 * at one far spot, so a test can bring chosen units onto the ship with Play.hit. Since unit i has
 * mode i % 7, its index fixes its colour and points.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each job of the game, played from the start's scenes.
/// </summary>
public class JobTests
{
    [Fact]
    public void titleShowsLaunchCountAndInstructionsThenAClickLoadsTheGame()
    {
        // A saved launch count of 4 shows as 5, and the shadow text must match the instructions
        // exactly.
        Play.load("TitleScene", "lunargravx_launchcount=4");
        Assert.Equal("Launch Count: 5", Play.shows("LaunchCount"));
        Assert.Contains("Throttle Control - Space Bar", Play.shows("Instructions"));
        Assert.Equal(Play.shows("Instructions"), Play.shows("InstructionsShadowText"));

        // The click leaves the title: its LaunchCount object is gone and the main scene's counter
        // reads its starting 21.
        Play.run("click");
        Assert.Null(GameObject.Find("LaunchCount"));
        Assert.Equal("21 unit", Play.shows("Count"));
    }

    [Fact]
    public void newGameHasTwentyOneUnitsInSevenColoursAndSavesTheLaunch()
    {
        // Twenty-one units in seven colours, three of each. The saved count 2 is written back as
        // 3, and the high score 1234 is shown padded to seven digits.
        Play.load("MainScene", "lunargravx_launchcount=2\nlunargravx_highscore=1234");
        Color[] colours = Play.units().Select(u => u.getModeColor()).ToArray();
        Assert.Equal(21, colours.Length);
        Assert.Equal(7, colours.Distinct().Count());
        Assert.All(colours.GroupBy(c => c), g => Assert.Equal(3, g.Count()));
        Assert.Equal("21 unit", Play.shows("Count"));
        Assert.Equal("300 kWh", Play.shows("Power"));
        Assert.Equal("05m 00s", Play.shows("Remaining"));
        Assert.Equal("0001234", Play.shows("HighScore"));
        // A new game starts with music, radar and effects on, with tracking and pause off, and
        // with the target change button hidden at zero scale.
        Assert.True(Play.on("MusicSwitch") && Play.on("RadarSwitch") && Play.on("SfxSwitch"));
        Assert.False(Play.on("TrackSwitch") || Play.on("PauseSwitch"));
        Assert.Equal(0f, Play.scale("TargetChangeButton"));
        Assert.Contains("lunargravx_launchcount=3", Play.saved());
    }

    [Fact]
    public void keyboardTurnsAndThrustsTheShipWhilePowerDrains()
    {
        Play.load("MainScene");
        Play.park();
        // With the units parked only input moves the readouts, and holding right through 'wait 30'
        // turns the heading to 90 degrees.
        Play.run("press right", "wait 30");
        Assert.Equal("90 deg", Play.shows("Direction"));

        // Thrusting through 'wait 60' reaches 20 m/s along 90 degrees and spends 6 kWh, from 300
        // to 294.
        Play.run("release right", "press space", "wait 60");
        Assert.True(Play.exhaust());
        Assert.True(Play.sounding("EngineSound"));
        Assert.Equal("20 m/s", Play.shows("Speed"));
        Assert.Equal("90 deg", Play.shows("Vector"));
        Assert.Equal("294 kWh", Play.shows("Power"));

        // Coasting through 'wait 120' stops the exhaust and the engine sound and wins back 1 kWh,
        // to 295.
        Play.run("release space", "wait 120");
        Assert.False(Play.exhaust());
        Assert.False(Play.sounding("EngineSound"));
        Assert.Equal("295 kWh", Play.shows("Power"));
    }

    [Fact]
    public void touchControlsThrustAndTurnWhileAFingerIsOnThem()
    {
        // On a handheld the on-screen Throttle and Clockwise controls work. While held they light
        // cyan and yellow, and the turn still reaches 90 degrees.
        Play.load("MainScene", handheld: true);
        Play.park();
        Play.run("touch Throttle", "touch Clockwise", "wait 30");
        Assert.True(Play.exhaust());
        Assert.Equal(new Color(0f, 1f, 1f), Play.colour("Throttle"));
        Assert.Equal(Color.yellow, Play.colour("Clockwise"));
        Assert.Equal("90 deg", Play.shows("Direction"));

        // One frame after the lift both fall back to dimmer versions of the same hues, and the
        // exhaust stops.
        Play.run("lift Throttle", "lift Clockwise", "wait");
        Assert.False(Play.exhaust());
        Assert.Equal(new Color(0f, 0.7058824f, 0.7058824f), Play.colour("Throttle"));
        Assert.Equal(new Color(0.7058824f, 0.7058824f, 0f), Play.colour("Clockwise"));
    }

    [Fact]
    public void readoutPointsAtTheClosestUnitInItsColour()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        AlienBrain target = parked[5].GetComponent<AlienBrain>();
        // The readout still puts the ship at the origin, so this unit is 5 units away and shows as
        // 50 m. Its bearing is atan2(4, 3), about 53.13°, and the pointer expects 53.13 − 90
        // wrapped into 0–360, about 323.13°. Index 5 is blue, so the arrow and the radar mark are
        // blue.
        parked[5].transform.position = new Vector3(3f, 4f, -1.25f);
        Play.run("wait 2");

        Assert.Equal("50 m", Play.shows("TargetDis"));
        Assert.InRange(GameObject.Find("Pointer").transform.localEulerAngles.z, 323.1f, 323.2f);
        Assert.Equal(Color.blue, Play.colour("Arrow"));
        Assert.Equal(Color.blue, Play.colour("RadarTarget"));
        // The heading readout must agree with the unit's own heading cut to a whole number.
        Assert.Equal((int)target.getHeading() + " deg", Play.shows("TargetHeading"));
    }

    [Fact]
    public void flyingIntoAUnitScoresItsPointsAndGivesPower()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        // Ten seconds of thrust first drain power. Red unit 1 then scores 150 and leaves power at
        // 275 kWh.
        Play.run("press space");
        Play.seconds(10);
        Play.run("release space");

        Play.hit(parked[1]);
        Assert.Equal("0000150", Play.shows("Score"));
        Assert.Equal("20 unit", Play.shows("Count"));
        Assert.Equal("275 kWh", Play.shows("Power"));
        Assert.True(Play.sounding("HitSound") && Play.sounding("RemoveSound"));
        Assert.Equal(new[] { "+150    points" }, Play.bubbles());
        // The unit is removed from Engine.objects, not just hidden.
        Assert.DoesNotContain(parked[1], Engine.objects);

        // Two more hits in one frame bring power back to the starting 300 kWh.
        Play.hit(parked[2], parked[3]);
        Assert.Equal("300 kWh", Play.shows("Power"));
    }

    [Fact]
    public void switchesMuteHideShowSilenceAndPause()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        // One click each turns music, radar and effects off and tracking on. Radar off brings the
        // x2 bubble, and tracking shows the target change button.
        Play.run("click MusicSwitch", "click RadarSwitch", "click TrackSwitch", "click SfxSwitch");
        Assert.False(Play.sounding("Music") || Play.on("MusicSwitch"));
        Assert.Equal(0f, Play.scale("RadarFrame"));
        Assert.Equal(new[] { "x2 BONUS ON" }, Play.bubbles());
        Assert.Equal(1f, Play.scale("TargetChangeButton"));
        Play.hit(parked[0]);
        // With effects off even a hit plays no HitSound.
        Assert.False(Play.sounding("HitSound"));

        // Once paused, five whole-second frames with right held change neither the clock nor the
        // heading.
        Play.run("click PauseSwitch", "press right");
        string remaining = Play.shows("Remaining");
        string direction = Play.shows("Direction");
        Play.seconds(5);
        Assert.Equal(remaining, Play.shows("Remaining"));
        Assert.Equal(direction, Play.shows("Direction"));
    }

    [Fact]
    public void resetStartsANewGameAtZeroAndAbortQuits()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        Play.hit(parked[0]);
        Play.seconds(20);

        // Reset puts the score at zero and the units back to 21, with the clock at 04m 59s.
        Play.run("click ResetLevel");
        Assert.Equal("0000000", Play.shows("Score"));
        Assert.Equal("21 unit", Play.shows("Count"));
        Assert.Equal("04m 59s", Play.shows("Remaining"));
        Assert.True(Play.sounding("ResetSound"));

        // Load clears Application.quitRequested, so this reading comes from the Abort click alone.
        Play.run("click Abort");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void whenTimeRunsOutANewHighScoreIsSavedAndTheGameStaysOver()
    {
        Play.load("MainScene", "lunargravx_highscore=50");
        GameObject[] parked = Play.park();
        // White unit 0 scores 100, which beats the saved 50. After the full 300 s the clock stops
        // at zero in red, and the new best is saved and shown as 0000100.
        Play.hit(parked[0]);
        Play.seconds(300);

        Assert.Equal("00m 00s", Play.shows("Remaining"));
        Assert.Equal(Color.red, Play.text("Remaining").color);
        Assert.True(Play.sounding("HighScoreSound"));
        Assert.Contains("lunargravx_highscore=100", Play.saved());
        Assert.Equal("0000100", Play.shows("HighScore"));

        // Once over, the game stays frozen: pause cannot be turned on, and the time scale stays 0
        // through input and frames.
        Play.run("click PauseSwitch", "press right", "wait 10");
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Play.on("PauseSwitch"));
    }

    [Fact]
    public void eachUnitModeHasItsColourPointsAndShape()
    {
        Play.load("MainScene");
        // Each row gives a mode's colour, its points (from 100, rising by 50 a mode) and the name
        // of its one visible shape.
        var modes = new[]
        {
            (Color.white, 100, "Plus"), (Color.red, 150, "Sphere"), (new Color(1f, 0.647f, 0f), 200, "Cube"),
            (Color.yellow, 250, "Cone"), (Color.green, 300, "Sphere"), (Color.blue, 350, "Cube"),
            (new Color(0.5f, 0f, 0.5f), 400, "Cone"),
        };
        foreach (AlienBrain unit in Play.units())
        {
            (Color colour, int points, string shape) = modes[unit.getMode()];
            Assert.Equal(colour, unit.getModeColor());
            Assert.Equal(colour, unit.gameObject.GetComponentsInChildren<Light>().Single().color);
            Assert.Equal(points, unit.getPoints());
            SpriteRenderer[] shapes = unit.gameObject.GetComponentsInChildren<SpriteRenderer>();
            // Other shape children sit at zero x scale, so exactly one named shape shows.
            Assert.Equal(new[] { shape }, shapes.Where(s => s.transform.localScale.x > 0f).Select(s => s.gameObject.name));
        }
    }

    [Fact]
    public void craterAreScatteredTouchControlsHiddenAndTheLogoSpins()
    {
        Play.load("MainScene");
        GameObject[] craters = Engine.objects.Where(o => o.name == "Crater(Clone)").ToArray();
        // Exactly three craters are spawned, each within −50 to 50 in local x.
        Assert.Equal(3, craters.Length);
        Assert.All(craters, c => Assert.InRange(c.transform.localPosition.x, -50f, 50f));
        // On a desktop the touch controls are shrunk to zero.
        Assert.Equal(0f, Play.scale("TouchControls"));

        Play.load("TitleScene");
        // After 'wait 15' the title logo must stand at 48°, at a scale of about 1.198 and a height
        // of 3.
        Play.run("wait 15");
        Transform logo = GameObject.Find("Logo").transform;
        Assert.Equal(48f, logo.localEulerAngles.z, 3);
        Assert.Equal(1.1978f, logo.localScale.x, 3);
        Assert.Equal(3f, logo.localPosition.y);
    }
}
