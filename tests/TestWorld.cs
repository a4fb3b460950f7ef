using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, game statics and save folder for each test, and the boot from the splash.</summary>
public static class TestWorld
{
    public static string SaveFolder;

    public static void Reset(bool newSaveFolder = true)
    {
        Frames.Reset();
        foreach (Type type in typeof(GameManager).Assembly.GetTypes())
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !type.ContainsGenericParameters) f.SetValue(null, null);
        if (newSaveFolder || SaveFolder == null)
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", SaveFolder);
        }
    }

    /// <summary>Loads the splash scene and runs frames until it asks for the main level.</summary>
    public static void Boot(bool newSaveFolder = true)
    {
        Reset(newSaveFolder);
        SplashScene.AddToBuild();
        SceneManager.LoadScene(GameLevels.SplashScreen.ToString());
        Assert.True(Frames.RunUntil(() => SceneManager.requested.Contains(GameLevels.MainLevel.ToString()), 5000));
    }
}
