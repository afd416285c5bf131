/*
 * Pins down the single rules the jobs rest on, through Play: point bonuses and chains, limits on
 * power and speed, the end of the clock, switching by touch and by mouse, the life of the score
 * bubble, unit motion and the wrapped field. A unit's points follow its mode (index i % 7), from
 * white 100 up by 50 to purple 400. So each expected score can be traced from which units are hit
 * and how many seconds apart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules and branches that the jobs rest on.
/// </summary>
public class RuleTests
{
    [Fact]
    public void titleOnAHandheldKeepsItsTouchTextAndATouchLoadsTheGame()
    {
        Play.load("TitleScene", handheld: true);
        // On a handheld the space-bar line is left out, and touching the logo starts the game.
        Assert.DoesNotContain("Space Bar", Play.shows("Instructions"));

        Play.run("touch Logo", "wait 2");
        Assert.Equal("21 unit", Play.shows("Count"));
    }

    [Fact]
    public void radarOffDoublesThePoints()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        Play.run("click RadarSwitch");
        Play.hit(parked[2]);
        // Unit 2 is orange, worth 200; with radar off it scores 400.
        Assert.Equal(400, Play.score());
    }

    [Fact]
    public void hitsWithinFiveSecondsChainABonusThatLandsLater()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        // Load starts the clock past 5 s, so this first hit scores a plain 100. Red 150 one second
        // later makes 250 and a chain. Its 1000 bonus is not in after 'wait 30' but is after 60,
        // along with its CHAIN bubble.
        Play.hit(parked[0]);
        Play.seconds(1);
        Play.hit(parked[1]);
        Assert.Equal(250, Play.score());
        Play.run("wait 30");
        Assert.Equal(250, Play.score());
        Play.run("wait 30");
        Assert.Equal(1250, Play.score());
        Assert.Contains("+1000    CHAIN", Play.bubbles());

        // Orange 200 inside the window again: 1250 + 200 + 2000 = 3450, so the bonus grows with
        // the chain.
        Play.hit(parked[2]);
        Play.seconds(1);
        Assert.Equal(3450, Play.score());

        // After a five-second gap, yellow 250 adds no bonus: 3450 + 250 = 3700.
        Play.seconds(5);
        Play.hit(parked[3]);
        Play.seconds(1);
        Assert.Equal(3700, Play.score());
    }

    [Fact]
    public void theLastOfAColourScoresTenTimes()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        // Units 0, 7 and 14 are the three whites, hit six seconds apart so no chain forms. They
        // score 100 + 100 = 200, then the last white adds 100 plus ten times 100, making 1300 at
        // once. The ALL WHITE bubble follows within a second.
        Play.hit(parked[0]);
        Play.seconds(6);
        Play.hit(parked[7]);
        Play.seconds(6);
        Assert.Equal(200, Play.score());
        Play.hit(parked[14]);
        Assert.Equal(1300, Play.score());
        Play.seconds(1);
        Assert.Contains("+1000 ALL WHITE", Play.bubbles());
    }

    [Fact]
    public void clearingAllUnitsDoublesTheScoreAndBringsANewWave()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        // The first 20 units go in one frame, and the six-second wait ends any chain before the
        // last.
        Play.hit(parked.Take(20).ToArray());
        Play.seconds(6);
        int before = Play.score();
        Play.hit(parked[20]);

        // Unit 20 is the third purple: 400 plus its 4000 last-of-colour bonus, then the score
        // doubles, so 10000 before gives 28800. The counter is 21 at once, and the new units exist
        // one frame later.
        Assert.Equal((before + 4400) * 2, Play.score());
        Assert.Equal("21 unit", Play.shows("Count"));
        Assert.True(Play.sounding("AllClearSound"));
        Play.run("wait");
        Assert.Equal(21, Play.units().Length);
    }

    [Fact]
    public void topSpeedTurnsTheDisplayRedAndWarnsOnce()
    {
        Play.load("MainScene");
        Play.park();
        Play.run("press space");
        // Two seconds of thrust reach 40 m/s in green. Two more would pass 50, but the speed holds
        // at 50, turns red and sounds the warning.
        Play.seconds(2);
        Assert.Equal("40 m/s", Play.shows("Speed"));
        Assert.Equal(Color.green, Play.text("Speed").color);
        Play.seconds(2);
        Assert.Equal("50 m/s", Play.shows("Speed"));
        Assert.Equal(Color.red, Play.text("Speed").color);
        Assert.True(Play.sounding("TopSpeedSound"));
    }

    [Fact]
    public void runningOutOfPowerWarnsCutsTheEngineThenRecharges()
    {
        Play.load("MainScene");
        Play.park();
        Play.run("press space");
        // After 56 s of thrust there is no warning. At 57 s power is 15 kWh in red and the
        // low-power sound plays. The no-power sound comes by 60 s while the exhaust still runs,
        // and by 61 s the exhaust is out.
        Play.seconds(56);
        Assert.False(Play.sounding("LowPowerSound"));
        Play.seconds(1);
        Assert.Equal("15 kWh", Play.shows("Power"));
        Assert.Equal(Color.red, Play.text("Power").color);
        Assert.True(Play.sounding("LowPowerSound"));
        Play.seconds(3);
        Assert.True(Play.sounding("NoPowerSound"));
        Assert.True(Play.exhaust());
        Play.seconds(1);
        Assert.False(Play.exhaust());

        // Holding space keeps the engine dead. Only after release does power recharge, to 10 kWh
        // in 20 s.
        Play.seconds(10);
        Assert.False(Play.exhaust());
        Play.run("release space");
        Play.seconds(20);
        Assert.Equal("10 kWh", Play.shows("Power"));
    }

    [Fact]
    public void theClockAlarmsInTheLastTenSecondsAndAnUnbeatenScoreGetsTheTrombone()
    {
        Play.load("MainScene", "lunargravx_highscore=500");
        Play.park();
        // After 289 s, 11 s remain and the clock is green. By 291 s, 9 s remain, the clock is red
        // and the alarm sounds.
        Play.seconds(289);
        Assert.Equal(Color.green, Play.text("Remaining").color);
        Assert.False(Play.sounding("TimeAlarmSound"));
        Play.seconds(2);
        Assert.Equal(Color.red, Play.text("Remaining").color);
        Assert.True(Play.sounding("TimeAlarmSound"));

        // The time ends with a score of 0, below the saved 500. The trombone plays instead of the
        // high score sound, and the save keeps 500.
        Play.seconds(10);
        Assert.True(Play.sounding("SadTromboneSound"));
        Assert.False(Play.sounding("HighScoreSound"));
        Assert.Contains("lunargravx_highscore=500", Play.saved());

        // Reset after the game is over restarts the clock, and 'wait 60' takes it down by one
        // second.
        Play.run("click ResetLevel");
        Assert.Equal(0, Play.score());
        Assert.Equal("04m 59s", Play.shows("Remaining"));
        Play.run("wait 60");
        Assert.Equal("04m 58s", Play.shows("Remaining"));
    }

    [Fact]
    public void switchesActByTouchOnceAFingerGoesDown()
    {
        Play.load("MainScene", handheld: true);
        Play.park();
        foreach (string name in new[] { "MusicSwitch", "RadarSwitch", "TrackSwitch", "SfxSwitch", "PauseSwitch" })
        {
            // Each switch is held for 3 frames and then lifted, and must toggle exactly once.
            Play.run("touch " + name, "wait 3", "lift " + name);
        }
        Assert.False(Play.on("MusicSwitch") || Play.on("RadarSwitch") || Play.on("SfxSwitch"));
        Assert.True(Play.on("TrackSwitch") && Play.on("PauseSwitch"));
        Assert.False(Play.sounding("Music"));
        Assert.Equal(new[] { "x2 BONUS ON" }, Play.bubbles());
        Assert.Equal(1f, Play.scale("TargetChangeButton"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void switchesTurnBackOnByMouse()
    {
        Play.load("MainScene");
        Play.park();
        // After a paused 'wait 60', the second round of clicks brings the radar frame back to its
        // 57.4 scale, ends the bonus, hides the target change button and unpauses.
        Play.run("click RadarSwitch", "click TrackSwitch", "click PauseSwitch", "wait 60");
        Play.run("click RadarSwitch", "click TrackSwitch", "click PauseSwitch");
        Assert.Equal(57.4f, Play.scale("RadarFrame"));
        Assert.Contains("BONUS OFF", Play.bubbles());
        Assert.Equal(0f, Play.scale("TargetChangeButton"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void musicMutedAndStoppedApartUnmutingWhilePausedStaysSilent()
    {
        Play.load("MainScene");
        Play.park();
        // Muting and unmuting while paused leaves the music silent until the pause ends. Muting
        // and then pausing and unpausing keeps it silent.
        Play.run("click PauseSwitch", "click MusicSwitch", "click MusicSwitch");
        Assert.False(Play.sounding("Music"));
        Play.run("click PauseSwitch");
        Assert.True(Play.sounding("Music"));

        Play.run("click MusicSwitch", "click PauseSwitch", "click PauseSwitch");
        Assert.False(Play.sounding("Music"));
    }

    [Fact]
    public void scoreBubbleGrowsFadesAndGoesAfterASecond()
    {
        Play.load("MainScene");
        Play.park();
        // The radar click's bubble is at full size (78) and opaque red after 'wait 29', near half
        // alpha 15 frames later, and gone after 17 more.
        Play.run("click RadarSwitch", "wait 29");
        Text bubble = GameObject.Find("ScoreBubble(Clone)").GetComponent<Text>();
        Assert.Equal(78, bubble.fontSize);
        Assert.Equal(new Color(1f, 0f, 0f, 1f), bubble.color);
        Play.run("wait 15");
        Assert.InRange(bubble.color.a, 0.4f, 0.6f);
        Play.run("wait 17");
        Assert.Null(GameObject.Find("ScoreBubble(Clone)"));
    }

    [Fact]
    public void unitsThrustAlongTheirHeadingAndBrakeInCycles()
    {
        Play.load("MainScene");
        // Here the units run free. After 'wait 59', units 0, 3 and 1 are at different points of
        // their cycle: stopped, at speed 1 and slowing.
        Play.park(moving: true);
        Play.run("wait 59");
        AlienBrain[] units = Play.units();
        Assert.Equal(0f, units[0].getVelocity().magnitude);
        Assert.InRange(units[3].getVelocity().magnitude, 0.99f, 1.01f);
        Assert.InRange(units[1].getVelocity().magnitude, 0.01f, 0.4f);
    }

    [Fact]
    public void bgScrollMovesByItsVelocityAndWrapsAtFifty()
    {
        Play.load("MainScene");
        GameObject field = GameObject.Find("Background");
        // One 1/60 s frame moves the field by (18, −6)/60 = (0.3, −0.1). So x goes to 50.3, passes
        // 50 and wraps by 100 to −49.7, while y goes to −10.1.
        field.GetComponent<BgScroll>().velocity = new Vector2(18f, -6f);
        field.transform.localPosition = new Vector3(50f, -10f, 2f);
        Play.run("wait");
        Assert.Equal(-49.7f, field.transform.localPosition.x, 3);
        Assert.Equal(-10.1f, field.transform.localPosition.y, 3);
    }

    [Fact]
    public void theReadoutMeasuresAcrossTheWrap()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        // With the Background at −40 and the unit at local −45, the expected 150 m and 270° fit a
        // unit 85 units to the left, read across the 100-wide wrap as 15 to the right: atan2(0,
        // 15) is 0°, less 90 is 270°.
        GameObject.Find("Background").transform.localPosition = new Vector3(-40f, 0f, 0f);
        parked[3].transform.localPosition = new Vector3(-45f, 0f, -1.25f);
        Play.run("wait 2");
        Assert.Equal("150 m", Play.shows("TargetDis"));
        Assert.Equal(270f, GameObject.Find("Pointer").transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void withTrackingOnTheTargetStaysWhenAnotherUnitComesCloser()
    {
        Play.load("MainScene");
        GameObject[] parked = Play.park();
        parked[5].transform.position = new Vector3(3f, 4f, -1.25f);
        // Tracking is turned on once blue unit 5 is the target at 50 m, so unit 2 moved closer
        // does not take over the readout.
        Play.run("wait 2", "click TrackSwitch");
        parked[2].transform.position = new Vector3(1f, 1f, -1.25f);
        Play.run("wait 2");
        Assert.Equal("50 m", Play.shows("TargetDis"));
    }
}
