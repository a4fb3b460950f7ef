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

    /// <summary>Fills a component of the game as a scene prefab has it: its public and [SerializeField]
    /// arrays and lists start empty, as the engine's serializer gives them, and its empty object
    /// references are child objects (a referenced component itself filled in turn).</summary>
    public static void Fill(Component c)
    {
        if (c.GetType().Assembly != typeof(GameManager).Assembly) return;
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                Type ft = f.FieldType;
                object v = f.GetValue(c);
                if (ft.IsArray && v == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && v == null) f.SetValue(c, Activator.CreateInstance(ft));
                else if (ft == typeof(GameObject) && (UnityEngine.Object)v == null) f.SetValue(c, Child(c.gameObject, f.Name, typeof(RectTransform)));
                else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && (UnityEngine.Object)v == null)
                {
                    GameObject child = Child(c.gameObject, f.Name, typeof(RectTransform));
                    Component added = ft == typeof(Transform) || ft == typeof(RectTransform) ? child.transform : child.AddComponent(ft);
                    f.SetValue(c, added);
                    Fill(added);
                }
            }
    }

    /// <summary>A child object of parent holding the given components, each filled.</summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        foreach (Type t in components) Fill(go.AddComponent(t));
        return go;
    }

    /// <summary>A child object holding a T (named after T unless named).</summary>
    public static T Child<T>(GameObject parent, string name = null) where T : Component => Child(parent, name ?? typeof(T).Name).AddComponent<T>();
}
