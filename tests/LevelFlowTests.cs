using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the player afresh and loads the level scene, as the game starts it.</summary>
public abstract class LevelTest
{
    protected readonly Level level;

    protected LevelTest()
    {
        Engine.Reset();
        Level.Install();
        level = Level.Load(3);
    }

    /// <summary>Runs to the PlayButton and taps Play.</summary>
    protected void Play()
    {
        Engine.Run(0.6f);
        level.Manager.StartGame();
    }
}

public class LevelFlowTests : LevelTest
{
    [Fact]
    public void LevelStartStopsMusicThenFreezesTimeAndShowsPlay()
    {
        AudioSource music = Camera.main.GetComponent<AudioSource>();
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
        Assert.True(Time.time > before + 0.9f);
    }
}
