using System;
using System.Collections.Generic;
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

    /// <summary>Loads the splash scene (its pool holding the given prefabs) and runs frames until it
    /// asks for the main level.</summary>
    public static void Boot(bool newSaveFolder = true, Action<List<GameObject>> prefabs = null)
    {
        Reset(newSaveFolder);
        SplashScene.AddPoolPrefabs = prefabs;
        SplashScene.AddToBuild();
        SceneManager.LoadScene(GameLevels.SplashScreen.ToString());
        Assert.True(Frames.RunUntil(() => SceneManager.requested.Contains(GameLevels.MainLevel.ToString()), 5000));
    }

    /// <summary>A prefab as the pool holds it: inactive, kept across scene loads, tagged and named.</summary>
    public static GameObject Prefab(string name, Tags.GameTags tag, params Type[] components)
    {
        var go = new GameObject(name) { tag = Tags.GetTagFor(tag) };
        go.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(go);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }
}
