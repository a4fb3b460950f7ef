using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's scenes; each name is the scene name LevelLoader asks for.
/// </summary>
public enum GameLevels
{
    SplashScreen,
    MainLevel,
    SkinSelector
}

/// <summary>
/// Loads the game's scenes by GameLevels name. beforeLevelLoad is raised before the request and
/// afterLevelLoad, then the caller's callback, once the engine reports the scene loaded. Both
/// events pass the level name.
/// </summary>
public class LevelLoader : VELTEREL_WB_Singleton<LevelLoader>
{
    public static event Action<string> beforeLevelLoad;
    public static event Action<string> afterLevelLoad;

    /// <summary>
    /// Faded in before and out after a load that asks for it. Without one, such loads go straight
    /// ahead.
    /// </summary>
    public UILevelLoading LoadingScreen;

    /// <summary>
    /// The level being left by the load in progress, or by the last load; the game starts in the
    /// splash screen.
    /// </summary>
    public GameLevels prevLevel = GameLevels.SplashScreen;

    private GameLevels currLevel = GameLevels.SplashScreen;

    private string pendingLevelName;
    private Action pendingCallBack;
    private bool pendingHideLoading;

    public void LoadLevel(GameLevels level, bool showLoading = false, Action callBack = null)
    {
        if (showLoading && LoadingScreen != null)
        {
            LoadingScreen.ShowLoading(() =>
            {
                StartLoading(level, true, callBack);
            });
        }
        else
        {
            StartLoading(level, false, callBack);
        }
    }

    private void StartLoading(GameLevels level, bool hideLoading, Action callBack)
    {
        prevLevel = currLevel;
        currLevel = level;

        string levelName = level.ToString();

        if (beforeLevelLoad != null)
        {
            beforeLevelLoad(levelName);
        }

        // A newer request replaces one still waiting, so only its callback runs.
        pendingLevelName = levelName;
        pendingCallBack = callBack;
        pendingHideLoading = hideLoading;

        // Subscribed last, so the other sceneLoaded listeners have set up the scene before
        // afterLevelLoad and the callback run.
        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
        SceneManager.sceneLoaded += SceneManager_sceneLoaded;

        SceneManager.LoadScene(levelName);
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (pendingLevelName == null || !scene.name.Equals(pendingLevelName))
        {
            return;
        }

        SceneManager.sceneLoaded -= SceneManager_sceneLoaded;

        string levelName = pendingLevelName;
        Action callBack = pendingCallBack;
        bool hideLoading = pendingHideLoading;
        pendingLevelName = null;
        pendingCallBack = null;

        if (hideLoading && LoadingScreen != null)
        {
            LoadingScreen.HideLoading();
        }

        if (afterLevelLoad != null)
        {
            afterLevelLoad(levelName);
        }

        if (callBack != null)
        {
            callBack();
        }
    }
}
