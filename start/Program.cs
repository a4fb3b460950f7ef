// The start example: does the engine's part of a boot. It builds the splash scene's objects as
// the engine would load them (UISplashScreen with its canvas groups and slider, SingletonsParent
// with one child per singleton), loads that scene and runs frames until the splash asks for the
// main level, whose scene is not part of the source.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class SplashScene
{
    /// <summary>The singletons in the order their Init calls need: data first, the game last.</summary>
    public static readonly Type[] Singletons =
    {
        typeof(CharacterDataManager), typeof(GameDataManager), typeof(VELTEREL.Store.Store), typeof(GameDifficultyManager),
        typeof(ScoringSystem), typeof(AudioManager), typeof(SpritesManager), typeof(VELTEREL_DR_ObjectivesManager),
        typeof(EnvironmentGenerator), typeof(AdmobManager), typeof(AdColonyManager), typeof(VELTEREL_AdManager),
        typeof(SocialPlatformManager), typeof(VELTEREL_LocalNotificationsManager), typeof(UnityIAPManager), typeof(GameManager),
    };

    public static TextAsset DataFile(string name) =>
        new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", name))) { name = name };

    /// <summary>Where a test hands the pool its prefabs, as the scene's pool would hold them.</summary>
    public static Action<System.Collections.Generic.List<GameObject>> AddPoolPrefabs;

    /// <summary>Registers the splash scene with the engine stand-in; it is built when loaded.</summary>
    public static void AddToBuild() => SceneManager.AddToBuild(GameLevels.SplashScreen.ToString(), Build);

    public static void Build()
    {
        var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };

        var splashGO = new GameObject("UISplashScreen");
        splashGO.SetActive(false);
        var splash = splashGO.AddComponent<UISplashScreen>();
        splash.logoCG = new GameObject("Logo").AddComponent<CanvasGroup>();
        splash.fadeCG = new GameObject("Fade").AddComponent<CanvasGroup>();
        splash.LoadingBarSlider = new GameObject("LoadingBar").AddComponent<Slider>();

        var parent = new GameObject("SingletonsParent") { tag = Tags.GetTagFor(Tags.GameTags.PersistenObject) };
        parent.SetActive(false);
        parent.AddComponent<PersistentObject>();
        splash.SingletonsParent = parent;
        foreach (Type type in Singletons) AddChild(parent, type);
        AddChild(parent, typeof(LevelLoader));
        AddChild(parent, typeof(ObjectPool));

        var data = parent.GetComponentInChildren<CharacterDataManager>(true);
        data.CharactersXML = DataFile("Characters.xml");
        data.GlovesXML = DataFile("Gloves.xml");
        parent.GetComponentInChildren<EnvironmentGenerator>(true).InfEnvBlocksXML = DataFile("InfEnvBlocks.xml");
        var mixer = new AudioMixer { name = "Master" };
        var audio = parent.GetComponentInChildren<AudioManager>(true);
        audio.masterMixer = mixer;
        audio.musicGroup = mixer.FindMatchingGroups("Music")[0];
        audio.soundEffectsGroup = mixer.FindMatchingGroups("SFX")[0];
        audio.InitialPoolSize = 4;
        var scoring = parent.GetComponentInChildren<ScoringSystem>(true);
        scoring.distanceScoringObj = new GameObject("DistanceScoring");
        scoring.scoringType = ScoringSystemType.Continuous;
        var game = parent.GetComponentInChildren<GameManager>(true);
        // The punch is strongest at the meter's centre; the move step shrinks as the force drains.
        game.ForceCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        game.ForceMoveCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
        game.PathMat = new Material(); game.BGMat = new Material(); game.WaterMat = new Material();
        game.WaterBoundsMat = new Material(); game.ColorEnvMat = new Material();
        game.boostLoop = game.gameObject.AddComponent<AudioSource>();

        AddPoolPrefabs?.Invoke(parent.GetComponentInChildren<ObjectPool>(true).Prefabs);
        parent.SetActive(true);
        splashGO.SetActive(true);
    }

    static void AddChild(GameObject parent, Type type)
    {
        var child = new GameObject(type.Name);
        child.transform.SetParent(parent.transform);
        child.AddComponent(type);
    }
}

public static class Program
{
    public static int Main()
    {
        Console.WriteLine("Save folder: " + Application.persistentDataPath);
        SplashScene.AddToBuild();
        SceneManager.LoadScene(GameLevels.SplashScreen.ToString());
        LevelLoader.beforeLevelLoad += level => Console.WriteLine("beforeLevelLoad: " + level);
        Slider bar = null;
        float shown = -1;
        bool asked = Frames.RunUntil(() =>
        {
            bar = bar ?? UnityEngine.Object.FindObjectOfType<UISplashScreen>()?.LoadingBarSlider;
            if (bar != null && bar.value != shown)
            {
                shown = bar.value;
                Console.WriteLine($"Loading bar: {shown} of {bar.maxValue}");
            }
            return SceneManager.requested.Contains(GameLevels.MainLevel.ToString());
        }, 10000);
        Console.WriteLine(asked ? "The splash asked for the main level." : "The splash never asked for the main level.");
        return asked ? 0 : 1;
    }
}
