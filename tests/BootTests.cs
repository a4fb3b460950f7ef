/*
 * Boots the splash scene frame by frame and checks three things: its loading bar steps once for
 * each entry in SplashScene.Singletons, LevelLoader asks for the main level exactly once, and a
 * GameManager instance exists afterwards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests
{
    [Fact]
    public void SplashRunsEachInitOnceInOrderThenAsksForTheMainLevel()
    {
        TestWorld.Reset();
        SplashScene.AddToBuild();
        SceneManager.LoadScene(GameLevels.SplashScreen.ToString());
        Frames.Run();
        var readings = new List<float>();
        var bar = Object.FindObjectOfType<UISplashScreen>().LoadingBarSlider;
        // The listener is added only after the first frame, yet every value from 1 to n is
        // expected below, so the bar must not move during that first frame.
        bar.onValueChanged.AddListener(readings.Add);
        var levels = new List<string>();
        LevelLoader.beforeLevelLoad += levels.Add;

        Assert.True(Frames.RunUntil(() => SceneManager.requested.Contains("MainLevel"), 5000));

        int n = SplashScene.Singletons.Length;
        Assert.Equal(n, bar.maxValue);
        var expected = new List<float>();
        // For n = 3, the readings must be 1, 2, 3 in that order, each once, because the slider
        // raises onValueChanged only when its value changes.
        for (int i = 1; i <= n; i++) expected.Add(i);
        Assert.Equal(expected, readings);
        Assert.Equal(new[] { "MainLevel" }, levels);
        Assert.NotNull(VELTEREL_WB_Singleton<GameManager>.Instance);
    }
}
