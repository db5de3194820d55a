/*
 * Starts each test from a fresh engine with build index 3 loaded, then checks the level's start
 * sequence, the timed commercial break with its rating prompt, the pause and fail dialogs, and
 * scene changes. LevelTest resets the engine, installs the level and loads scene 3 before each
 * test body; Play then waits past the start-up freeze and calls StartGame. Tests read the UI
 * through Level's handles, time through Time.timeScale and Time.time, stored counters through
 * PlayerPrefs, and ad and analytics calls through strings in Engine.Log.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the player afresh and loads the level scene, as the game starts it.</summary>
public abstract class LevelTest
{
    /// <summary>
    /// This is the level loaded for this test; after a reload Level.Current is a new Level and this
    /// field still holds the old one.
    /// </summary>
    protected readonly Level level;

    protected LevelTest()
    {
        // Reset comes first, so the level is installed and scene 3 loaded on a clean engine rather
        // than on what the previous test left.
        Engine.Reset();
        Level.Install();
        level = Level.Load(3);
    }

    /// <summary>Runs to the PlayButton and taps Play.</summary>
    protected void Play()
    {
        // At 0.6 s time has frozen and the Play button is showing, which the start test checks
        // between 0.4 s and 0.6 s.
        Engine.Run(0.6f);
        level.Manager.StartGame();
    }

    protected static void StepUntil(System.Func<bool> done)
    {
        // The condition is checked before each of at most 2000 steps; the final assert fails the
        // test if it never held, so a wait that never ends can't pass.
        for (int i = 0; i < 2000 && !done(); i++) Engine.Step();
        Assert.True(done());
    }
}

public class LevelFlowTests : LevelTest
{
    [Fact]
    public void LevelStartStopsMusicThenFreezesTimeAndShowsPlay()
    {
        AudioSource music = Camera.main.GetComponent<AudioSource>();
        // By 0.4 s the music has stopped while time still runs; between 0.4 s and 0.6 s timeScale
        // drops to 0 and Play appears.
        Engine.Run(0.4f);
        Assert.False(music.isPlaying);
        Assert.Equal(1, Time.timeScale);
        Assert.False(level.Manager.PlayButton.activeSelf);
        Engine.Run(0.2f);
        Assert.Equal(0, Time.timeScale);
        Assert.True(level.Manager.PlayButton.activeSelf);
    }

    [Fact]
    public void PlayShowsControlsAndRunsTime()
    {
        Play();
        Assert.Equal(1, Time.timeScale);
        Assert.True(level.Dialogs.GameControls.activeSelf);
        Assert.True(level.Dialogs.mobileControls.activeSelf);
        Assert.True(level.PauseBtn.activeSelf);
        float before = Time.time;
        Engine.Run(1);
        // The 0.9 margin allows for the 1 s run ending on a step boundary.
        Assert.True(Time.time > before + 0.9f);
    }
}

public class BreakTests : LevelTest
{
    [Fact]
    public void BreakCountsDownThenShowsCommercialAndAdAfterClose()
    {
        Play();
        // The break timer is still hidden after 24.9 s of play. The loop then steps until the
        // commercial shows, requiring the fill never to rise and collecting each distinct
        // countdown text, which must be exactly 4, 3, 2, 1 in that order.
        Engine.Run(24.9f);
        Assert.False(level.Manager.TimerParent.activeSelf);
        var shown = new System.Collections.Generic.List<string>();
        float lastFill = 1;
        while (!level.Manager.CAdd.activeSelf)
        {
            Engine.Step();
            Assert.True(level.Manager.TimerImg.fillAmount <= lastFill);
            lastFill = level.Manager.TimerImg.fillAmount;
            if (level.Manager.TimerTxt.text != null && !shown.Contains(level.Manager.TimerTxt.text)) shown.Add(level.Manager.TimerTxt.text);
        }
        Assert.Equal(new[] { "4", "3", "2", "1" }, shown);
        Assert.True(lastFill < 0.1f);
        Assert.Equal(0, Time.timeScale);
        Assert.False(level.Dialogs.GameControls.activeSelf);
        Assert.False(level.PauseBtn.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Break"));

        // The ad waits on game time, which the break holds still.
        Engine.Run(1);
        Assert.DoesNotContain("Flurry event Commercial break", Engine.Log);
        // Closing restores the controls and time at once; the analytics event and interstitial are
        // logged within the next 0.6 s.
        level.Manager.closeCAdds();
        Assert.True(level.Dialogs.GameControls.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Engine.Run(0.6f);
        Assert.Contains("Flurry event Commercial break", Engine.Log);
        Assert.Contains("MoPub ad shown: interstitial", Engine.Log);
    }

    /// <summary>Plays up to a break that comes after one second, with the given counts stored.</summary>
    void RunToBreak(int breaks, int seen)
    {
        // The counters are written before Play, and TimeDelay set to 1, so the break falls within
        // the 1.1 s run.
        PlayerPrefs.SetInt("Break", breaks);
        PlayerPrefs.SetInt("Rate Seen", seen);
        level.Manager.TimeDelay = 1;
        Play();
        Engine.Run(1.1f);
    }

    [Fact]
    public void RatingPromptOnThirdBreakOpensStoreAndNeverReturns()
    {
        RunToBreak(3, 0);
        Assert.True(level.Manager.Rate.activeSelf);
        Assert.False(level.Manager.CAdd.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("Rate Seen"));

        level.Manager.OnRate();
        Assert.Contains(Engine.Log, l => l.StartsWith("OpenURL market://"));
        Assert.False(level.Manager.Rate.activeSelf);
        Assert.True(level.Dialogs.mobileControls.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(5, PlayerPrefs.GetInt("Rate Seen"));
    }

    [Theory]
    [InlineData(3, 3, false)] // seen often enough
    [InlineData(8, 2, true)]
    [InlineData(4, 0, false)] // not a rating break
    public void RatingPromptOnlyOnBreaksThreeAndEightWhileSeenUnderThree(int breaks, int seen, bool prompt)
    {
        // Break 8 with 2 seen prompts, break 3 with 3 seen does not, and break 4 never does; in
        // every row the stored Break count still rises by one.
        RunToBreak(breaks, seen);
        Assert.Equal(prompt, level.Manager.Rate.activeSelf);
        Assert.Equal(!prompt, level.Manager.CAdd.activeSelf);
        Assert.Equal(breaks + 1, PlayerPrefs.GetInt("Break"));
    }

    [Fact]
    public void LaterClosesRatingAndShowsTheBreak()
    {
        RunToBreak(3, 0);
        level.Manager.OnLater();
        Assert.False(level.Manager.Rate.activeSelf);
        Assert.True(level.Manager.CAdd.activeSelf);
    }
}

public class DialogTests : LevelTest
{
    [Fact]
    public void PauseFreezesAndShowsAdResumeRunsAndAsksBanner()
    {
        Play();
        // Pause hides the controls and pause button, freezes time, shows the dialog and logs an
        // interstitial at once; Resume restores time and controls and logs a banner request.
        level.Manager.OnTapPause();
        Assert.False(level.Manager.Controls.activeSelf);
        Assert.False(level.PauseBtn.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.True(level.PausedDialog.activeSelf);
        Assert.Contains("MoPub ad shown: interstitial", Engine.Log);

        level.Manager.OnTapResume();
        Assert.Equal(1, Time.timeScale);
        Assert.Contains("Smart banner requested", Engine.Log);
        Assert.False(level.PausedDialog.activeSelf);
        Assert.True(level.Dialogs.GameControls.activeSelf);
    }

    [Fact]
    public void FailAfterDelayOnGameTimeAndSuccessOpensLevel()
    {
        Play();
        // The fail delay runs on game time: 3 s paused leaves the dialog hidden, while 2.1 s after
        // resuming shows it and logs Game Over.
        level.Manager.OnFailAfter(2);
        level.Manager.OnTapPause();
        Engine.Run(3);
        Assert.False(level.FailedDialog.activeSelf);
        level.Manager.OnTapResume();
        Engine.Run(2.1f);
        Assert.Contains("Flurry event Game Over", Engine.Log);
        Assert.True(level.FailedDialog.activeSelf);
        Assert.False(level.PauseBtn.activeSelf);

        // With LevelOpen at 3 and level 3 loaded, success stores 4.
        PlayerPrefs.SetInt("LevelOpen", 3);
        level.Manager.OnSuccess();
        Assert.True(level.SuccessDialog.activeSelf);
        Assert.Equal(4, PlayerPrefs.GetInt("LevelOpen"));
    }
}

public class SceneTests : LevelTest
{
    /// <summary>
    /// This is the build index of the scene that the stub's SceneManager last loaded at the end of
    /// a frame.
    /// </summary>
    static int ActiveIndex => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;

    [Fact]
    public void RestartReloadsWithTimeRunningMainAndNextChangeScene()
    {
        Play();
        level.Manager.OnTapPause();
        // Restart puts time back to 1 at once, but the reload waits for the end of the step, which
        // destroys the old objects (level.Robot reads false) and brings a new Level for index 3.
        level.Manager.OnTapRestart();
        Assert.Equal(1, Time.timeScale);
        Engine.Step();
        Assert.NotSame(level, Level.Current);
        Assert.False(level.Robot);
        Assert.Equal(3, ActiveIndex);

        // Next goes from 3 to 4 and from 4 to 2; Main from 3 goes to 2 and leaves no current
        // Level.
        Level.Current.Manager.OnTapNext();
        Engine.Step();
        Assert.Equal(4, ActiveIndex);
        Level.Current.Manager.OnTapNext();
        Engine.Step();
        Assert.Equal(2, ActiveIndex);

        Level.Load(3).Manager.OnTapMain();
        Engine.Step();
        Assert.Equal(2, ActiveIndex);
        Assert.Null(Level.Current);
    }

    [Fact]
    public void ReleasingRReloadsAndQuitStoresInventoryFlag()
    {
        // Releasing R reloads scene 3 after one step; after a further step, Quit stores
        // InventoryStoredToLoad as 1.
        Input.ReleaseKey(KeyCode.R);
        Engine.Step();
        Assert.NotSame(level, Level.Current);
        Assert.Equal(3, ActiveIndex);

        Engine.Step();
        Engine.Quit();
        Assert.Equal(1, PlayerPrefs.GetInt("InventoryStoredToLoad"));
    }
}
