/*
 * Runs the game session as a singleton. Init subscribes to scene, level, pickup, tutorial, punch
 * and boost events. Each main-level load then resets the weather, builds the environment, spawns
 * the player, and either starts a tutorial run or shows the menus and any offline reward. A run
 * starts when the punch animation ends. It gathers cash and gems from pickups and broken
 * obstacles, and it ends in EndGame, which pays a bonus and chains popups before reloading the
 * main level. Upgrade levels, balances, word progress and the offline timestamp are read and
 * written through GameDataManager and VirtualStorage.
 */
using UnityEngine.Events;
using System.Linq.Expressions;
using static Tags;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using MoreMountains.NiceVibrations;
using RalraTo;
using System;
using System.Linq;
using UnityEngine.SceneManagement;

/// <summary>
/// Reached through the VELTEREL_WB_Singleton base as GameManager.Instance, and started through Init
/// from the IInitCallBack interface.
/// </summary>
public class GameManager : VELTEREL_WB_Singleton<GameManager>, IInitCallBack
{
    /// <summary>
    /// Sampled only by GetForceMoveCurve, with the completion fraction the caller passes in.
    /// </summary>
    public AnimationCurve ForceMoveCurve;
    /// <summary>
    /// CalculateSliderVal samples this curve at one minus the interpolated slider value. The result
    /// then becomes the blend between the fuel-level minimum and maximum force.
    /// </summary>
    public AnimationCurve ForceCurve;
    public Material PathMat;
    /// <summary>
    /// The sky material. Its _TopColor, _MidColor and _BottomColor are set by SetDefaultWeather and
    /// faded by ChangeWeather. Mid and bottom are always given the same colour.
    /// </summary>
    public Material BGMat;
    public List<AudioClip> bgMusic = new List<AudioClip>();
    /// <summary>
    /// The looping boost sound. PlayBoostSFX starts it at volume 0.5 and StopBoostSFX fades it out.
    /// Every scene load also stops it at once, so the loop never carries into the next scene.
    /// </summary>
    public AudioSource boostLoop;
    /// <summary>
    /// Loaded from the NoVibrateToggle pref in Initialize. Each haptic call in this class checks it
    /// first.
    /// </summary>
    public bool canVibrate = true;
    /// <summary>
    /// Cached once in Initialize. CalculateSliderVal and OnBreakObstacle query HapticsSupported
    /// again instead of reading this field.
    /// </summary>
    public bool iosHapticSupported;
    /// <summary>
    /// WaterMat and WaterBoundsMat are always set to the same colour, both instantly and in every
    /// weather fade.
    /// </summary>
    public Material WaterMat;
    public Material WaterBoundsMat;
    public Material ColorEnvMat;
    public Color LightThemeColor;
    public Color DarkThemeColor;
    public ColorTheme ActiveTheme;



    /// <summary>
    /// The words spelled by alphabet pickups, in order. The saved currentWordIndex is a position in
    /// this list, so reordering or removing entries changes which word saved progress points to.
    /// </summary>
    List<string> PickupWordsList = new List<string> { "BONUS", "DASH", "WOW", "AWESOME", "GEMS", "PERFECT", "GLOVE", "RED",
        "JETPACK", "BREAK", "CAR", "PLANE", "WATER","PYRAMID", "FOG", "SNOW", "SPEED", "SEA", "CRYSTAL" };

    /// <summary>
    /// Only the first two entries of each sky list are read. Index 0 feeds the top band, and index
    /// 1 feeds both the mid and bottom bands.
    /// </summary>
    List<string> ClearSkyCols = new List<string>() { "0081FFFF", "D6F8FFFF", "D6F8FFFF" };
    List<string> EveningSkyCols = new List<string>() { "FFA400FF", "FFEED6FF", "FFEED6FF" };
    List<string> RainySkyCols = new List<string>() { "E3E3E3FF", "F8F8F8FF", "FFFFFFFF" };
    /// <summary>
    /// Water tints for each weather. Fog reuses the rainy tint, because ChangeWeather fades to
    /// rainyWaterCol when entering Fog.
    /// </summary>
    string clearWaterCol = "44C1FFFF", eveningWaterCol = "3192A5FF", rainyWaterCol = "639CB8FF";
    /// <summary>
    /// Read by GetColorForUpgrade. An UpgradeType with no entry here makes the indexer throw
    /// KeyNotFoundException.
    /// </summary>
    Dictionary<UpgradeType, string> bgColorForUpgradeType = new Dictionary<UpgradeType, string>
    {
        {UpgradeType.Fuel,"FF5A5AFF" },
        {UpgradeType.Money,"30CA47FF" },
        {UpgradeType.Offline,"AA67E5FF" }
    };



    /// <summary>
    /// Tint passed to the ColorSplash effect that EndGame places at water level under the player.
    /// </summary>
    string waterSplashColor = "3EA8F2FF";




    #region Vars
    /// <summary>
    /// Set by SpawnPlayer and ChangePlayerCharacter. StartGame, EndGame, obstacle handling and
    /// Show3DText all dereference it, so they need the main level to have loaded first.
    /// </summary>
    GameObject _localPlayer;
    GameObject mainGameUI;
    /// <summary>
    /// Owned by other code. EndGame returns it to the pool and clears it, so a finished run never
    /// leaves the tutorial overlay behind.
    /// </summary>
    public GameObject tutorialUI;
    public bool isResuming;

    /// <summary>
    /// True from StartGame until EndGame clears it, which happens before the end-of-run bonuses are
    /// worked out.
    /// </summary>
    public bool isGameInProgress;
    /// <summary>
    /// Drives the ChangeWeather cycle Clear → Rainy → Fog → Evening → Clear. SetDefaultWeather
    /// resets it to Clear on main-level and skin-selector loads.
    /// </summary>
    public WeatherType currWeather;
    /// <summary>
    /// A one-shot flag. The next main-level load skips the menus, starts a run at once as a
    /// tutorial level, and then clears the flag.
    /// </summary>
    public bool isTempTutorialLoad;
    /// <summary>
    /// Set to true when a level loads after the splash screen while the TutorialFinished pref is
    /// still 0. It is also set by the temporary tutorial load.
    /// </summary>
    public bool isTutorialLevel;
    public bool canTouchTutorialLevel;
    public EnvironmentColor CurrentEnvColor;
    /// <summary>
    /// Gems picked up in the current run. Cleared in StartGame and read by EndGame for the diamonds
    /// statistic.
    /// </summary>
    int _sessionGems;

    /// <summary>
    /// Set by QuitApplication so that the focus loss during quitting does not write the offline
    /// timestamp a second time.
    /// </summary>
    bool isQuitting;

    /// <summary>
    /// Keeps at most one objectives menu open. It is nulled on every scene load, so the next
    /// OpenObjectivesMenu fetches a new instance.
    /// </summary>
    GameObject objectivesMenu;
    /// <summary>
    /// The most recently shown pickup status UI. A tween callback clears it only if it still refers
    /// to the instance that callback returned.
    /// </summary>
    GameObject pickupWordStatusUI;
    /// <summary>
    /// Allows one continue per run. ContinueGame sets it when the continue menu is offered, and
    /// StartGame resets it.
    /// </summary>
    bool continueGameUsed;
    public bool playerEndedOutside;
    /// <summary>
    /// A one-shot flag. On the next main-level load it shows the level-up menu, and item unlock
    /// suggestions wait for that menu's callback.
    /// </summary>
    public bool showLevelUp;
    public RenderTexture screenshotRT;
    /// <summary>
    /// Mirrors the boost state raised by PlayerController.onBoostStatus and is exposed read-only
    /// through IsBoostActive.
    /// </summary>
    bool isBoostActive;
    /// <summary>
    /// The player's local position under the environment generator. Only SpawnPlayer applies it.
    /// </summary>
    Vector3 defaultPlayerPos = new Vector3(0f, 2f, 0f);
    [HideInInspector]
    public List<int> sessionPickupLetterIndices = new List<int>();

    #endregion

    public const int PickupLetterValue = 10;

    /// <summary>
    /// Every event below is raised only after a null check, so raising one with no subscribers does
    /// nothing. Because they are static, handlers stay attached until their owners unsubscribe.
    /// </summary>
    public static event Action onGameStart;
    public static event Action onGameEnd;
    public static event Action<bool> onHideWorld;
    public static event Action onApplicationQuit;
    public static event Action<ColorTheme> onThemeChange;
    public static event Action<SliderStopType, float> onSliderStop;
    public static event Action<UpgradeType> onUpgradeType;
    public static event Action<string> onCloseUIMenu;
    public static event Action<WeatherType> onWeatherChange;
    public bool invalidHop;

    /// <summary>
    /// Orthographic size applied to the main camera on each main-level load.
    /// </summary>
    const int DefCamOrthoSize = 4;
    const int EndGameCamOrthoSize = 7;

    public bool IsBoostActive
    {
        get
        {
            return isBoostActive;
        }

    }

    public GameObject LocalPlayer
    {
        get
        {
            return _localPlayer;
        }
    }


    #region Constants
    public const int OfflineGemsBaseValue = 5;
    public const int OfflineGemsIncreaseInLevel = 20;
    public const int OfflineGemsBaseCost = 200;
    /// <summary>
    /// ProcessOfflineReward caps elapsed seconds at this value, so one claim pays at most 24 times
    /// the hourly rate.
    /// </summary>
    public const int MaxOfflineRewardsTime = 86400; //24 hours max
    public const int ContinueGameTimeout = 5;

    public const float BigJumpTime = 4f;
    public const int ScoreIncreaseDuringBigJump = 25;
    public const int BigJumpDistanceBlks = 15;
    /// <summary>
    /// Cash per broken obstacle at money level 0. GetObstacleCashForLevel adds to it for each
    /// level.
    /// </summary>
    const int BaseEarningsAmount = 15;
    /// <summary>
    /// Score span for each player level and each score target. For example, a highscore of 999 is
    /// level 2 with a next target of 1000.
    /// </summary>
    const int targetScoreIncrement = 500;

    /// <summary>
    /// Cost of a level-0 upgrade. It is also the first-play cash top-up amount and the base of the
    /// gems-per-hour cost.
    /// </summary>
    const int BaseUpgradeCost = 200;
    /// <summary>
    /// The offline hourly reward is 70 plus 50 per offline upgrade level, before the fuel
    /// multiplier. Level 2 gives 170 before scaling.
    /// </summary>
    const int BaseOfflineRewardAmt = 70;
    const int OfflineRewardIncrement = 50;
    public const float MaxForceMin = 5.5f;
    public const float MaxForceMax = 9f;
    public const float MinForceMin = 4f;
    public const float MinForceMax = 6f;
    const float StrengthUpgradeMult = 0.1f;
    const float CashUpgradeAmtAddition = 1f;
    /// <summary>
    /// Compound growth rates for GetNextLevelUpgradeCost. The rate is picked by the running cost:
    /// below 5000, below 10000, below 30000, then the rest.
    /// </summary>
    const float UpgradeCostMult1 = 0.225f;
    const float UpgradeCostMult2 = 0.155f;
    const float UpgradeCostMult3 = 0.105f;
    const float UpgradeCostMult4 = 0.075f;
    #endregion

    #region Initialize
    // Use this for initialization
    public void Init(Action callBack)
    {
        // Init must run only once. The subscriptions below are never removed here, so a second
        // call would run every handler twice per event.
        Initialize();

        SceneManager.sceneLoaded += SceneManager_sceneLoaded;
        LevelLoader.beforeLevelLoad += LevelLoader_beforeLevelLoad;
        Pickup.onPickup += Pickup_onPickup;
        UITutorial.onTutorialStatus += UITutorial_onTutorialStatus;
        PlayerCharacter.onChargeAnimComplete += PlayerCharacter_onPunchAnimComplete;
        PlayerController.onBoostStatus += PlayerController_onBoostStatus;

        // The callback fires only after prefs are read and all handlers are attached.
        callBack();

        UISplashScreen.UnRegisterSingleton(gameObject);
    }


    /// <summary>
    /// Ending the punch animation is what starts a run. Non-perfect stops play the punch clip;
    /// perfect stops get slow motion and a success haptic from CalculateSliderVal instead.
    /// </summary>
    private void PlayerCharacter_onPunchAnimComplete(SliderStopType stopType, float forceVal)
    {
        StartGame();

        if (stopType != SliderStopType.Perfect)
        {
            AudioManager.Instance.PlayAudioClip("Punch", 1f, 1f, false, false, LeanTweenType.linear, 0);
        }
    }

    private void PlayerController_onBoostStatus(bool active)
    {
        isBoostActive = active;
    }

    /// <summary>
    /// A false status means the tutorial has ended. It is recorded as the TutorialFinished pref,
    /// which LevelLoader_beforeLevelLoad checks.
    /// </summary>
    private void UITutorial_onTutorialStatus(bool status)
    {
        if (!status)
        {
            PlayerPrefs.SetInt("TutorialFinished", 1);
        }
    }

    /// <summary>
    /// Gems and cash go through AddSessionCurrency, which adds to the run tally and to the stored
    /// balance at once. Alphabet pickups advance word progress. Other types are only logged.
    /// </summary>
    private void Pickup_onPickup(PickupType ptype, int amt, GameObject obj)
    {
        if (ptype == PickupType.Gem)
        {
            AddSessionCurrency(CurrencyType.Gems, amt);
        }
        else if (ptype == PickupType.Cash)
        {
            AddSessionCurrency(CurrencyType.Cash, amt);
        }
        else if (ptype == PickupType.Alphabet)
        {
            ProcessAlphabetPickup();
        }

        print("Picked up: " + ptype);
    }

    private void LevelLoader_beforeLevelLoad(string level)
    {
        // Skipped when the previous level was the splash screen, so the first load after the
        // splash keeps the music and the tutorial flags as they are.
        if (!VELTEREL_WB_Singleton<LevelLoader>.Instance.prevLevel.Equals(GameLevels.SplashScreen))
        {
            if (PlayerPrefs.GetInt("TutorialFinished", 0) == 0)
            {
                isTutorialLevel = true;
            }

            canTouchTutorialLevel = false;


            AudioManager.Instance.StopMusic(() => { });
        }
    }

    private void SceneManager_sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Cancels tweens still running on this object, such as weather fades or the perfect-stop
        // time-scale ramp, before the new scene is set up.
        LeanTween.cancel(gameObject);
        objectivesMenu = null;

        if (scene.name.Equals(GameLevels.MainLevel.ToString()))
        {
            // A missing level map is replaced with an empty LevelMap, so the environment generator
            // always has data.
            if (CurrentGame.currentLevelData == null)
            {
                CurrentGame.currentLevelData = new LevelMap();
            }

            // The order matters. SpawnPlayer parents the player under the generator and hands it
            // to the generator's defaultBlockObj, so it runs after the generator has been
            // initialised and started.
            SetDefaultWeather();
            EnvironmentGenerator.Instance.InitializeDefaultBlock();
            EnvironmentGenerator.Instance.StartEnvironmentGen(GameType.Highscore);
            SpawnPlayer();
            Camera.main.orthographicSize = DefCamOrthoSize;
            // The temporary tutorial path bypasses the main menu, HUD and unlock popups entirely.
            if (isTempTutorialLoad)
            {
                isTutorialLevel = true;
                StartGame();
                isTempTutorialLoad = false;
            }
            else
            {
                GameObject mainMenu = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_MainMenu");
                mainMenu.GetComponent<UIMainMenu>().Initialize();

                GameObject hud = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_Hud");
                // First-play onboarding. If this is play 1 and fuel is still level 0, cash is
                // topped up to exactly BaseUpgradeCost. For example, a balance of 150 gets 50,
                // making 200, which equals GetNextLevelUpgradeCost(0), so the first upgrade can be
                // afforded.
                if (GameStatistics.Instance.GetStatValue("STAT_PLAY_COUNT") == 1 &&
                    (GetCurrUpgradeLevelFor(UpgradeType.Fuel)) == 0)
                {
                    if (GetCurrencyBalance(CurrencyType.Cash) < BaseUpgradeCost)
                    {
                        GiveVirtualCurrency(CurrencyType.Cash, BaseUpgradeCost - GetCurrencyBalance(CurrencyType.Cash));
                    }
                    hud.GetComponent<UIHud>().ShowUpgradeTutorial();
                }

                hud.GetComponent<UIHud>().Init();

                // Item suggestions are held until the level-up menu's callback, so the two popups
                // do not open at once.
                if (showLevelUp)
                {
                    showLevelUp = false;
                    ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_LevelUpMenu").GetComponent<UILevelUpMenu>().Init(true, () =>
                    {
                        ProcessItemUnlocks();
                    });

                }
                else
                {
                    ProcessItemUnlocks();
                }
            }

            // Runs on every main-level load after the menus exist, followed by storing the
            // player-level statistic. The reward popup can stack on top of the menus.
            ProcessOfflineReward();
            SetCurrentPlayerLevel();

        }
        else if (scene.name.Equals(GameLevels.SkinSelector.ToString()))
        {
            SetDefaultWeather();
        }

        // Save runs on every scene load, main level or not.
        VELTEREL_WB_Singleton<GameDataManager>.Instance.Save();

        if (boostLoop.isPlaying)
        {
            boostLoop.Stop();
        }
    }
    #endregion

    #region ApplicationFocus
    /// <summary>
    /// Losing focus records the offline timestamp, except while quitting. Regaining focus pays out
    /// only when the main level is active.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (!hasFocus)
        {
            if (!isQuitting)
            {
                SetOfflineGemsTimeStamp();
            }
        }
        else
        {
            if (SceneManager.GetActiveScene().name.Equals(GameLevels.MainLevel.ToString()))
            {
                ProcessOfflineReward();
            }
        }
    }
    #endregion

    #region Init
    void Initialize()
    {
        if (PlayerPrefs.GetInt("FirstBoot", 0) == 0)
        {
            PlayerPrefs.SetInt("FirstBoot", 1);
        }

        // A NoVibrateToggle of 0, which is also the default when the key is missing, means
        // vibration is on.
        if (PlayerPrefs.GetInt("NoVibrateToggle", 0) == 0)
        {
            canVibrate = true;
        }
        else
        {
            canVibrate = false;
        }

        isQuitting = false;
        iosHapticSupported = MMVibrationManager.HapticsSupported();
        GameAnalytics.Initialize();
    }
    #endregion

    #region Game
    /// <summary>
    /// Environment and player start before the in-game UI is fetched. Session counters are reset
    /// before onGameStart fires, so listeners see a fresh run.
    /// </summary>
    public void StartGame()
    {
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "game");
        EnvironmentGenerator.Instance.StartGame();
        _localPlayer.GetComponent<PlayerController>().StartGame();
        mainGameUI = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_MainGame");
        mainGameUI.GetComponent<UIMainGame>().Initialize();

        _sessionGems = 0;
        _sessionCash = 0;

        obstacleBreakCount = 0;
        isGameInProgress = true;
        continueGameUsed = false;
        playerEndedOutside = false;
        GameManager.Instance.invalidHop = false;
        sessionPickupLetterIndices.Clear();

        if (onGameStart != null)
        {
            onGameStart();
        }

        VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.IsRewardedVideoAvailable();
    }

    /// <summary>
    /// The end-of-run bonus is based on the cash collected this session. The player-level
    /// percentage and the money-glove percentage both scale it before truncating to int. For
    /// example, 200 cash at 6% with no glove gives (int)12.0 = 12; a 20% glove makes it 52.
    /// </summary>
    public void EndGame()
    {
        // The colour splash is placed at water level (y = 0) under the player's current position.
        GameObject colSplash = ObjectPool.Instance.GetItemFromPool(GameTags.FX, "ColorSplash");
        Vector3 pos = LocalPlayer.transform.position;
        pos.y = 0;
        colSplash.transform.position = pos;
        colSplash.GetComponent<ColorSplashFX>().Init(VELTEREL_Utilities.hexToColor(waterSplashColor));
        EnvironmentGenerator.Instance.EndGame(true);

        isGameInProgress = false;

        // Session cash was already credited as it was picked up. Only the bonus is given here,
        // while the collect popup shows the sum of the two.
        int sessCurrencyCollected = GetSessionCurrency(CurrencyType.Cash);
        int sessDistance = ScoringSystem.Instance.GetSessionScore();
        // The selected glove adds its percentage only when its special attribute is Money. Other
        // glove types contribute 0 here.
        InGameItem gloveData = CharacterDataManager.Instance.GetGloveData(GameDataManager.Instance.GetCurrentSelectedGlove());
        UpgradeType gloveUpgradeType = gloveData._SpecialAttrType;
        int gloveValue = 0;
        if (gloveUpgradeType == UpgradeType.Money)
        {
            gloveValue = gloveData._SpecialAttrPercVal;
        }

        int bonusCurrency = (int)((sessCurrencyCollected * (GetBonusPercentForPlayerLevel(GetCurrentPlayerLevel()) / 100f)) + (sessCurrencyCollected * (((float)gloveValue) / 100)));
        GiveVirtualCurrency(CurrencyType.Cash, bonusCurrency);

        GameStatistics.Instance.LogIncreasingStat("STAT_DIAMONDS_COLLECTED", GetSessionCurrency(CurrencyType.Gems));

        // EndSession must run before isBest is read, so the result reflects this run's score.
        ScoringSystem.Instance.EndSession();
        bool isBest = ScoringSystem.Instance.isBest;

        // Fades the boost loop out over one second instead of cutting it.
        StopBoostSFX();

        if (onGameEnd != null)
        {
            onGameEnd();
        }

        if (tutorialUI != null)
        {
            ObjectPool.Instance.ReturnItemToPool(tutorialUI);
            tutorialUI = null;
        }


        PickupWordsData pickupData = GameDataManager.Instance.GetPickupWordsData();
        // Word progress UI runs first when letters were picked this run, or when the current word
        // is marked complete. Its completion callback then opens the score pointer. Otherwise the
        // pointer opens straight away. Both paths go pointer, then an optional ad, then the
        // collect popup, then a main-level reload.
        if (sessionPickupLetterIndices.Count > 0 || pickupData.currentWordIndex == pickupData.lastCompletedWordIndex)
        {
            GameObject pickupProcessor = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_PickupWordProcessor", () =>
                {
                    GameObject pointer = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_GameScorePointer");
                    Vector3 targetPos = LocalPlayer.transform.position;
                    targetPos.y = 0;
                    targetPos.z -= 0.1f;
                    pointer.transform.position = targetPos;
                    pointer.GetComponent<UIGameScorePointer>().Init(sessDistance, "m", isBest, () =>
                     {
                         if (VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.CanShowAd())
                         {
                             VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowAd(0.5f);
                         }
                         GameObject collectPopup = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_CollectPopUp");
                         collectPopup.GetComponent<UICollectPopUp>().Initialize(sessCurrencyCollected + bonusCurrency, isBest, () =>
                                                                                    {
                                                                                // Reloading the main level starts the next round
                                                                                // through SceneManager_sceneLoaded.
                                                                                VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel, true);
                                                                            }, false);
                     });
                });
            pickupProcessor.GetComponent<UIPickupWordProcessor>().Initialize();
        }
        else
        {
            GameObject pointer = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.UI, "UI_GameScorePointer");
            Vector3 targetPos = LocalPlayer.transform.position;
            targetPos.y = 0;
            targetPos.z -= 0.1f;
            pointer.transform.position = targetPos;
            pointer.GetComponent<UIGameScorePointer>().Init(sessDistance, "m", isBest, () =>
             {
                 if (VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.CanShowAd())
                 {
                     VELTEREL_WB_Singleton<VELTEREL_AdManager>.Instance.ShowAd(0.5f);
                 }
                         GameObject collectPopup = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_CollectPopUp");
                 collectPopup.GetComponent<UICollectPopUp>().Initialize(sessCurrencyCollected + bonusCurrency, isBest, () =>
                 {
                     VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel, true);
                 }, false);
             });
        }

        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "game", sessDistance);
    }

    /// <summary>
    /// Works in two phases on the generator's isWaitingForContinue flag. The first call sets it and
    /// offers a continue. A call while it is set clears it, restores time and ends the run.
    /// </summary>
    public void CheckForEndOrContinue()
    {
        if (EnvironmentGenerator.Instance.isBigJumping)
        {
            EnvironmentGenerator.Instance.isBigJumping = false;

        }

        if (EnvironmentGenerator.Instance.isWaitingForContinue)
        {
            EnvironmentGenerator.Instance.isWaitingForContinue = false;
            // Pending tweens are dropped without their completion callbacks, and time is put back
            // to normal before EndGame.
            LeanTween.cancel(gameObject);
            Time.timeScale = 1f;
            EndGame();

        }
        else
        {
            EnvironmentGenerator.Instance.isWaitingForContinue = true;
            // Tweens are cancelled with their completion callbacks run, so pending status-UI
            // returns still happen before ContinueGame freezes time.
            LeanTween.cancel(gameObject, true);
            ContinueGame(() =>
            {
                EndGame();
            });
        }


    }
    /// <summary>
    /// Freezes time with timeScale 0 first. A continue is offered only when SessionScore is at
    /// least 15 and none has been used this run. For example, a score of 14 restores timeScale to 1
    /// and calls negCallback at once.
    /// </summary>
    void ContinueGame(Action negCallback)
    {
        Time.timeScale = 0;
        bool scoreValidToContinue = true;
        if (ScoringSystem.Instance.SessionScore < 15)
        {
            scoreValidToContinue = false;
        }


        if (scoreValidToContinue && !continueGameUsed)
        {
            if (GameManager.Instance.canVibrate)
            {
                MMVibrationManager.Haptic(HapticTypes.MediumImpact);
            }

            // A second haptic pulse is scheduled by a 0.1 s tween after the first one.
            LeanTween.value(gameObject, 0, 1, 0.1f).setOnComplete(() =>
            {
                if (GameManager.Instance.canVibrate)
                {
                    MMVibrationManager.Haptic(HapticTypes.MediumImpact);
                }

            });
            continueGameUsed = true;
            // The menu receives negCallback, which is EndGame when called from
            // CheckForEndOrContinue, to run if the player declines.
            ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_ContinueGameMenu").GetComponent<UIContinueGameMenu>().Init(negCallback);
        }
        else
        {
            Time.timeScale = 1;
            if (negCallback != null)
            {
                negCallback();
            }
        }
    }

    /// <summary>
    /// Sets the clear-sky colours at once, without a tween. It sets currWeather to Clear so the
    /// next ChangeWeather goes to Rainy, then notifies listeners.
    /// </summary>
    public void SetDefaultWeather()
    {
        Color skyTopCol = VELTEREL_Utilities.hexToColor(ClearSkyCols[0]);
        Color skyMidBottomCol = VELTEREL_Utilities.hexToColor(ClearSkyCols[1]);
        Color waterCol = VELTEREL_Utilities.hexToColor(clearWaterCol);
        BGMat.SetColor("_TopColor", skyTopCol);
        BGMat.SetColor("_MidColor", skyMidBottomCol);
        BGMat.SetColor("_BottomColor", skyMidBottomCol);
        WaterMat.color = waterCol;
        WaterBoundsMat.color = waterCol;
        currWeather = WeatherType.Clear;

        if (onWeatherChange != null)
        {
            onWeatherChange(currWeather);
        }
    }

    /// <summary>
    /// Always spawns the pooled character named "Ball". It is parented under the environment
    /// generator, placed at defaultPlayerPos and handed to the default placeholder block before its
    /// controller is initialised.
    /// </summary>
    void SpawnPlayer()
    {
        string character = "Ball";
        _localPlayer = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.Player, character);
        _localPlayer.transform.SetParent(EnvironmentGenerator.Instance.gameObject.transform);
        _localPlayer.transform.localPosition = defaultPlayerPos;
        PlayerPlaceholderBlock defBlock = EnvironmentGenerator.Instance.defaultBlockObj.GetComponent<PlayerPlaceholderBlock>();
        defBlock.Initialize(_localPlayer, null);

        _localPlayer.GetComponent<PlayerController>().Initialize();
    }

    /// <summary>
    /// Does nothing until a player exists. The old character goes back to the pool and the new one
    /// is attached to the default block the same way as in SpawnPlayer.
    /// </summary>
    public void ChangePlayerCharacter(string newCharacterName)
    {
        if (_localPlayer != null)
        {
            ObjectPool.Instance.ReturnItemToPool(_localPlayer);
            _localPlayer = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(GameTags.Player, newCharacterName);
            _localPlayer.transform.SetParent(EnvironmentGenerator.Instance.gameObject.transform);
            PlayerPlaceholderBlock defBlock = EnvironmentGenerator.Instance.defaultBlockObj.GetComponent<PlayerPlaceholderBlock>();
            defBlock.Initialize(_localPlayer, null);

            _localPlayer.GetComponent<PlayerController>().Initialize();
        }
    }

    /// <summary>
    /// "Gems" maps to the StarIcon sprite. Any other ID is used as the sprite name unchanged.
    /// </summary>
    public string GetSpriteNameForVirtualItemID(string vid)
    {
        string spriteName = string.Empty;
        switch (vid)
        {
            case "Gems":
                spriteName = "StarIcon";
                break;
            default:
                spriteName = vid;
                break;
        }

        return spriteName;
    }

    /// <summary>
    /// Opens at most one instance. Repeated calls while it is open do nothing.
    /// </summary>
    public void OpenObjectivesMenu()
    {
        if (objectivesMenu == null)
        {
            objectivesMenu = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_ObjectivesMenu");
        }
    }

    public void CloseObjectivesMenu()
    {
        if (objectivesMenu != null)
        {
            ObjectPool.Instance.ReturnItemToPool(objectivesMenu);
            objectivesMenu = null;
        }
    }

    #endregion

    #region Currency

    public int GetGemsBalance()
    {
        return GetCurrencyBalance(CurrencyType.Gems);
    }

    /// <summary>
    /// Cash and Gems map to the VirtualStorage item names "Cash" and "Gems". Any other currency
    /// type reports 0.
    /// </summary>
    public int GetCurrencyBalance(CurrencyType ctype)
    {
        if (ctype == CurrencyType.Cash)
        {
            return VirtualStorage.GetItemBalance("Cash");
        }

        if (ctype == CurrencyType.Gems)
        {
            return VirtualStorage.GetItemBalance("Gems");
        }

        return 0;
    }

    /// <summary>
    /// The ChaChing clip plays for every call, whatever the currency type.
    /// </summary>
    public void ConsumeVirtualCurrency(CurrencyType ctype, int amt)
    {
        if (ctype == CurrencyType.Gems)
        {
            VirtualStorage.TakeItem("Gems", amt);
        }
        else if (ctype == CurrencyType.Cash)
        {
            VirtualStorage.TakeItem("Cash", amt);
        }
        AudioManager.Instance.PlayAudioClip("ChaChing");
    }

    public void GiveVirtualCurrency(CurrencyType ctype, int amt)
    {
        if (ctype == CurrencyType.Gems)
        {
            VirtualStorage.GiveItem("Gems", amt);
        }
        else if (ctype == CurrencyType.Cash)
        {
            VirtualStorage.GiveItem("Cash", amt);
        }
    }

    int _sessionCash;
    /// <summary>
    /// The run tally and the stored balance rise together, so EndGame only needs to add the bonus
    /// on top.
    /// </summary>
    public void AddSessionCurrency(CurrencyType type, int amount)
    {
        if (type == CurrencyType.Cash)
        {
            _sessionCash += amount;
            GiveVirtualCurrency(CurrencyType.Cash, amount);
        }
        else if (type == CurrencyType.Gems)
        {
            _sessionGems += amount;
            GiveVirtualCurrency(CurrencyType.Gems, amount);
        }
    }

    /// <summary>
    /// Returns the tallies that StartGame reset. Other currency types give 0.
    /// </summary>
    public int GetSessionCurrency(CurrencyType ctype)
    {
        if (ctype == CurrencyType.Cash)
        {
            return _sessionCash;
        }

        if (ctype == CurrencyType.Gems)
        {
            return _sessionGems;
        }

        return 0;
    }
    #endregion

    #region Pickup Word
    void ProcessWordPickupComplete()
    {
        PickupWordsData pickupData = GameDataManager.Instance.GetPickupWordsData();
    }

    /// <summary>
    /// Wraps an index past the end back to 0 and saves it. With 19 words, index 19 becomes 0 and
    /// "BONUS" is returned.
    /// </summary>
    public string GetCurrentPickupWord()
    {
        PickupWordsData pickupData = GameDataManager.Instance.GetPickupWordsData();
        if (pickupData.currentWordIndex > PickupWordsList.Count - 1)
        {
            pickupData.currentWordIndex = 0;
            GameDataManager.Instance.SetPickUpWordsData(pickupData);
        }
        return PickupWordsList[pickupData.currentWordIndex];
    }

    /// <summary>
    /// The next letter is the one after lastPickedLetterIndex in the current word. For "DASH" with
    /// lastPicked 1 it returns 'S'. Once the last letter is taken, or the word index is out of
    /// range, progress is replaced with a new PickupWordsData and saved before the letter is read.
    /// </summary>
    public char GetCurrentCharacterToBePickedUp()
    {
        PickupWordsData pickupData = GameDataManager.Instance.GetPickupWordsData();
        if (pickupData.currentWordIndex < PickupWordsList.Count &&
            (pickupData.lastPickedLetterIndex < PickupWordsList[pickupData.currentWordIndex].Length - 1))
        {
            return PickupWordsList[pickupData.currentWordIndex][pickupData.lastPickedLetterIndex + 1];
        }
        else
        {
            pickupData = new PickupWordsData();
            GameDataManager.Instance.SetPickUpWordsData(pickupData);
            return PickupWordsList[pickupData.currentWordIndex][pickupData.lastPickedLetterIndex + 1];
        }
    }

    public int GetLastPickedLetterIndex()
    {
        PickupWordsData pickupData = GameDataManager.Instance.GetPickupWordsData();
        return pickupData.lastPickedLetterIndex;
    }

    /// <summary>
    /// A word counts as complete when lastCompletedWordIndex equals currentWordIndex.
    /// </summary>
    public bool isCurrentWordComplete()
    {
        PickupWordsData pickupData = GameDataManager.Instance.GetPickupWordsData();
        if (pickupData.currentWordIndex == pickupData.lastCompletedWordIndex)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Advances the letter index by one and records it for this run. It does not move to the next
    /// word; GetCurrentCharacterToBePickedUp resets the progress later.
    /// </summary>
    void ProcessAlphabetPickup()
    {
        PickupWordsData pickupData = GameDataManager.Instance.GetPickupWordsData();

        int nextIndex = pickupData.lastPickedLetterIndex + 1;


        // Picking the final letter marks the word complete. For "WOW", index 2 is the last, so
        // that pickup sets lastCompletedWordIndex.
        if (nextIndex == PickupWordsList[pickupData.currentWordIndex].Length - 1)
        {
            pickupData.lastCompletedWordIndex = pickupData.currentWordIndex;
        }

        sessionPickupLetterIndices.Add(nextIndex);

        pickupData.lastPickedLetterIndex = nextIndex;


        GameDataManager.Instance.SetPickUpWordsData(pickupData);

        // Each pickup fetches its own status UI. The field keeps only the newest, while the local
        // variable lets each tween return its own instance.
        GameObject statusUI = pickupWordStatusUI = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_PickupWordStatusDuringGame");
        // Each status UI is returned after 1.25 s of real time. Time is ignored so it still goes
        // away while the game is frozen or slowed.
        LeanTween.value(gameObject, 0, 1, 1.25f).setOnComplete(() =>
        {
            ObjectPool.Instance.ReturnItemToPool(statusUI);
            if (pickupWordStatusUI == statusUI)
                pickupWordStatusUI = null;
        }).setIgnoreTimeScale(true);
    }

    #endregion

    #region Offline Gems
    /// <summary>
    /// The hourly rate is (70 + 50 × offline level) times a multiplier derived from the fuel level,
    /// truncated to an int.
    /// </summary>
    public int GetCurrentOfflineRewardsPerHour()
    {
        GameUpgradesData gud = GameDataManager.Instance.GetGameUpgradesData();
        float fuelMultiplier = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(GetCurrUpgradeLevelFor(UpgradeType.Fuel), 0, 1, 5, 2);
        int offlineRewardsPerHour = BaseOfflineRewardAmt + (OfflineRewardIncrement * GetCurrUpgradeLevelFor(UpgradeType.Offline));
        offlineRewardsPerHour = (int)(offlineRewardsPerHour * fuelMultiplier);

        print("Total rewards per hour" + offlineRewardsPerHour + " offline level: " + GetCurrUpgradeLevelFor(UpgradeType.Offline));

        return offlineRewardsPerHour;
    }
    #endregion

    #region Upgrades

    /// <summary>
    /// The cost doubles with each gems-per-hour level: 200 × 2^level. Level 3 costs 1600.
    /// </summary>
    public int GetNextGemsPerHourUpgradeCost()
    {
        GameUpgradesData gud = GameDataManager.Instance.GetGameUpgradesData();
        int cost = (int)Mathf.Pow(2, gud.GemsPerHourLevel) * BaseUpgradeCost;
        return cost;
    }
    /// <summary>
    /// The suggestion menu opens only when the unlock check returns at least one item.
    /// </summary>
    void ProcessItemUnlocks()
    {
        List<InGameItem> unLockedItems = CharacterDataManager.Instance.CheckForNewItemStatus();

        if (unLockedItems.Count > 0)
        {
            ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_ItemSuggestMenu").GetComponent<UIItemSuggestMenu>().Init(unLockedItems);
        }
    }

    /// <summary>
    /// A stamp equal to DateTime.MinValue means nothing is pending. Gaps under 100 s return without
    /// clearing the stamp, so a later check still measures from the same moment. The reward is
    /// floor(seconds / 3600 × hourly rate). Two hours at 170 per hour gives 340, and 100 s at 70
    /// per hour gives 1.
    /// </summary>
    void ProcessOfflineReward()
    {
        try
        {
            GameUpgradesData gud = GameDataManager.Instance.GetGameUpgradesData();
            if (gud.LastOfflineStamp != DateTime.MinValue.ToUniversalTime())
            {
                DateTime currentDate = System.DateTime.Now.ToUniversalTime();
                TimeSpan difference = currentDate - gud.LastOfflineStamp.ToUniversalTime();
                float totalSecondsElapsed = (float)difference.TotalSeconds;
                if (totalSecondsElapsed < 100)
                {
                    return;
                }

                if (totalSecondsElapsed > MaxOfflineRewardsTime)
                {
                    totalSecondsElapsed = MaxOfflineRewardsTime;
                }
                print("Total Seconds Elapsed  since offline: " + totalSecondsElapsed);
                int numRewards = GetCurrentOfflineRewardsPerHour();

                float totalRewardsToBeGiven = ((totalSecondsElapsed / 3600f) * numRewards);
                totalRewardsToBeGiven = Mathf.Floor(totalRewardsToBeGiven);

                int finalRewardsToBeGiven = (int)(totalRewardsToBeGiven);
                // With a positive reward, the stamp is cleared only in the popup callback, so the
                // reward stays claimable until the player collects it. A zero reward clears the
                // stamp straight away.
                if (finalRewardsToBeGiven > 0)
                {
                    print("Final reward : " + finalRewardsToBeGiven);
                    GameObject collectPopUp = ObjectPool.Instance.GetItemFromPool(GameTags.UI, "UI_OfflineRewardMenu");
                    if (collectPopUp == null)
                    {
                        return;
                    }
                    collectPopUp.GetComponent<UICollectPopUp>().Initialize(finalRewardsToBeGiven, false, () =>
                    {
                        GiveVirtualCurrency(CurrencyType.Cash, finalRewardsToBeGiven);
                        gud.LastOfflineStamp = DateTime.MinValue.ToUniversalTime();
                        GameDataManager.Instance.SetGameUpgradesData(gud);
                    }, true);
                }
                else
                {
                    gud.LastOfflineStamp = DateTime.MinValue.ToUniversalTime();
                    GameDataManager.Instance.SetGameUpgradesData(gud);
                }
            }

        }
        catch (Exception e)
        {
            Debug.Log("Something went wrong in processing offline rewards: " + e.Message);
        }
    }


    /// <summary>
    /// Stored in UTC to match the comparison in ProcessOfflineReward.
    /// </summary>
    void SetOfflineGemsTimeStamp()
    {
        GameUpgradesData gud = GameDataManager.Instance.GetGameUpgradesData();
        gud.LastOfflineStamp = System.DateTime.Now.ToUniversalTime();
        GameDataManager.Instance.SetGameUpgradesData(gud);
    }


    #endregion

    #region World

    /// <summary>
    /// Listeners receive true to hide the world. ShowWorld sends false.
    /// </summary>
    public void HideWorld()
    {
        if (onHideWorld != null)
        {
            onHideWorld(true);
        }
    }

    public void ShowWorld()
    {
        if (onHideWorld != null)
        {
            onHideWorld(false);
        }
    }
    #endregion

    #region QuitApp
    /// <summary>
    /// isQuitting is set before anything else, so the focus loss that follows does not stamp again.
    /// Listeners hear onApplicationQuit before the wait coroutine starts.
    /// </summary>
    public void QuitApplication()
    {
        isQuitting = true;

        SetOfflineGemsTimeStamp();

        if (onApplicationQuit != null)
        {
            onApplicationQuit();
        }

        StartCoroutine(WaitForAppQuitListenersAndThenQuit());
    }


    /// <summary>
    /// Objects that must finish work before the app exits. Duplicate registrations are ignored.
    /// </summary>
    List<GameObject> appQuitListeners = new List<GameObject>();
    public void RegisterAppQuitListener(GameObject obj)
    {
        if (!appQuitListeners.Contains(obj))
        {
            appQuitListeners.Add(obj);
        }
    }

    public void UnregisterAppQuitListener(GameObject obj)
    {
        if (appQuitListeners.Contains(obj))
        {
            appQuitListeners.Remove(obj);
        }
    }

    /// <summary>
    /// The one-frame yield gives objects reacting to onApplicationQuit time to register. After that
    /// it polls every frame, so a listener that never unregisters keeps the app running.
    /// </summary>
    IEnumerator WaitForAppQuitListenersAndThenQuit()
    {
        yield return null;

        while (appQuitListeners.Count > 0)
        {
            yield return null;
        }

        //Only quit app after all the app quit processes have completed!
        Application.Quit();

    }

    #endregion

    #region Misc
    /// <summary>
    /// Compares the gem balance with the doubling gems-per-hour cost from
    /// GetNextGemsPerHourUpgradeCost.
    /// </summary>
    public bool IsGemsPerHourUpgradeAvailable()
    {
        if (GetGemsBalance() >= GetNextGemsPerHourUpgradeCost())
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// A MuteToggle of 0, or a missing key, allows sound effects.
    /// </summary>
    public bool canPlaySFX()
    {
        if (PlayerPrefs.GetInt("MuteToggle", 0) == 0)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The stop type depends only on the absolute slider offset: 10 or less is Perfect, 40 or less
    /// is Fantastic, and anything else is Normal. The force is blended between the difficulty
    /// manager's fuel-level minimum and maximum. It is then scaled by 1 plus the fuel, player-level
    /// and fuel-glove percentages. For example, base 6 with fuel 10% and level 2 (3%) gives 6.78.
    /// </summary>
    public SliderStopType CalculateSliderVal(float xval)
    {
        float absxval = Mathf.Abs(xval);
        SliderStopType stopType = SliderStopType.Normal;
        float x = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(absxval, 0, 1, 145, 0);

        print("Liv: " + x);
        float deltaT = ForceCurve.Evaluate(1 - (x));
        float force = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(deltaT, 0, VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetMinForceBasedOnUpgradeLevel(GetCurrUpgradeLevelFor(UpgradeType.Fuel)), 1,
                                                            VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetMaxForceBasedOnUpgradeLevel(GetCurrUpgradeLevelFor(UpgradeType.Fuel)));

        print("Base force: " + force);

        InGameItem gloveData = CharacterDataManager.Instance.GetGloveData(GameDataManager.Instance.GetCurrentSelectedGlove());
        UpgradeType gloveUpgradeType = gloveData._SpecialAttrType;
        int gloveValue = 0;
        if (gloveUpgradeType == UpgradeType.Fuel)
        {
            gloveValue = gloveData._SpecialAttrPercVal;
        }

        float strengthIncrease = ((GetCurrUpgradeBonusPercentFor(UpgradeType.Fuel) / 100f) +
                                          (GetBonusPercentForPlayerLevel(GetCurrentPlayerLevel()) / 100f) +
                                           ((float)gloveValue / 100));

        print("Total percent strenght: " + strengthIncrease);
        force += (force * strengthIncrease);
        print("Upgraded force: " + force);

        print("AbsXval: " + absxval + " Delta: " + deltaT + " force: " + force);
        if (absxval <= 10)
        {
            stopType = SliderStopType.Perfect;
            // A perfect stop eases timeScale to 0.25 over one real second after a 0.5 s delay. It
            // then ramps up to 1.5 over 0.3 s, and this method leaves it there.
            LeanTween.value(gameObject, Time.timeScale, 0.25f, 1).setIgnoreTimeScale(true).setDelay(0.5f).setEase(LeanTweenType.easeOutSine).setOnUpdate((float val) =>
            {
                Time.timeScale = val;
            }).setOnComplete(() =>
            {
                LeanTween.value(gameObject, Time.timeScale, 1.5f, 0.3f).setEase(LeanTweenType.easeOutCubic).setOnUpdate((float val) =>
                 {
                     Time.timeScale = val;
                 }).setIgnoreTimeScale(true);
            });

            if (canVibrate)
            {
                MMVibrationManager.Haptic(HapticTypes.Success);
            }
            GameStatistics.Instance.LogIncreasingStat("STAT_PERFECT_SLIDER_STOPS", 1);
            // Stores the play count plus one as the play in which the last perfect stop happened.
            GameStatistics.Instance.LogGenericStat("STAT_LAST_PERFECT", (GameStatistics.Instance.GetStatValue("STAT_PLAY_COUNT") + 1));
        }
        else if (absxval <= 40)
        {
            stopType = SliderStopType.Fantastic;
            if (canVibrate &&
                    MMVibrationManager.HapticsSupported())
            {
                MMVibrationManager.Haptic(HapticTypes.Selection);
            }
        }
        else
        {
            stopType = SliderStopType.Normal;
            if (canVibrate &&
                    MMVibrationManager.HapticsSupported())
            {
                MMVibrationManager.Haptic(HapticTypes.Selection);
            }
        }

        // Subscribers receive the final, upgraded force, not the base force.
        if (onSliderStop != null)
        {
            onSliderStop(stopType, force);
        }



        return stopType;
    }

    public float GetForceMoveCurve(float deltaCompletion)
    {
        return ForceMoveCurve.Evaluate(deltaCompletion);
    }
    #endregion

    #region Obstacles
    int obstacleBreakCount;
    /// <summary>
    /// Breakable obstacles, or any obstacle hit while invincible, are broken for cash. Any other
    /// hit zeroes the player's force, gives feedback and calls EndGame directly, without offering a
    /// continue.
    /// </summary>
    public void OnObstacleCollide(ObstacleType type)
    {
        if (type == ObstacleType.Breakable)
        {
            OnBreakObstacle();
        }
        else
        {
            bool isInvincible = LocalPlayer.GetComponent<PlayerController>().Invincible;
            if (isInvincible)
            {
                OnBreakObstacle();
            }
            else
            {
                LocalPlayer.GetComponent<PlayerController>().SetCurrentForceVal(0);
                Camera.main.GetComponent<CameraShake>().ShakeCam(0.5f);
                if (canVibrate)
                {
                    MMVibrationManager.Haptic(HapticTypes.Failure);
                }
                AudioManager.Instance.PlayAudioClip("Impact2", 0.5f);
                EndGame();
            }
        }
    }

    /// <summary>
    /// Cash follows the money upgrade level through GetObstacleCashForLevel. The count goes up
    /// before Show3DText so its parity picks the side.
    /// </summary>
    void OnBreakObstacle()
    {
        int currCashLevel = GetCurrUpgradeLevelFor(UpgradeType.Money);
        int value = GetObstacleCashForLevel(currCashLevel);
        AddSessionCurrency(CurrencyType.Cash, value);
        obstacleBreakCount++;
        Show3DText("+$" + value, 4f, 1f);
        AudioManager.Instance.PlayAudioClip("Thud", 0.15f);
        if (GameManager.Instance.canVibrate && MMVibrationManager.HapticsSupported())
        {
            MMVibrationManager.Haptic(HapticTypes.Selection);
        }
    }

    /// <summary>
    /// Text is placed 2 units ahead on z and 1 unit up. Near the centre (−1.25 &lt; x &lt; 1.25) it
    /// is pushed 1 unit sideways, alternating with break-count parity. With x = 0, count 1 gives −1
    /// and count 2 gives +1.
    /// </summary>
    void Show3DText(string msg, float fontSize = 5, float yDelta = 0.5f)
    {
        GameObject go = ObjectPool.Instance.GetItemFromPool(GameTags.Misc, "3DText");
        Vector3 pos = GameManager.Instance.LocalPlayer.transform.position;
        pos.z += 2f;
        pos.y += 1;
        if (pos.x > -1.25f && pos.x < 1.25f)
        {
            pos.x = (obstacleBreakCount % 2 == 0) ? pos.x + 1f : pos.x - 1f;
        }

        go.transform.position = pos;
        go.GetComponent<Text3D>().Init(msg, fontSize, yDelta);
    }

    #endregion

    #region Score

    /// <summary>
    /// Rounds the highscore up to the next multiple of 500. 1234 gives 1500, and exactly 1000 also
    /// gives 1500.
    /// </summary>
    public int GetNextTargetScore()
    {
        int score = GameDataManager.Instance.GetHighscore();
        int currIndex = (score / targetScoreIncrement);
        int target = (currIndex + 1) * targetScoreIncrement;
        return target;
    }

    /// <summary>
    /// The target is at least 500, so the division is safe. A score above the target gives a value
    /// over 1, for example 750 of 500 gives 1.5.
    /// </summary>
    public float GetPercentageOfNextTarget(int score)
    {
        int targetScore = GetNextTargetScore();
        float percentage = (float)score / targetScore;
        return percentage;
    }

    public float GetCurrHighScorePercentOfNextTarget()
    {
        return GetPercentageOfNextTarget(GameDataManager.Instance.GetHighscore());
    }

    #endregion

    #region Upgrades

    /// <summary>
    /// Each type uses the compound cost of its own stored level. An unrecognised type costs 0.
    /// </summary>
    public int GetNextUpgradeCostFor(UpgradeType upgType)
    {
        GameUpgradesData gud = GameDataManager.Instance.
        GetGameUpgradesData();
        int cost = 0;
        if (upgType == UpgradeType.Fuel)
        {
            cost = GetNextLevelUpgradeCost(gud.FuelLevel);
        }
        else if (upgType == UpgradeType.Money)
        {
            cost = GetNextLevelUpgradeCost(gud.EarningsLevel);
        }
        else if (upgType == UpgradeType.Offline)
        {
            cost = GetNextLevelUpgradeCost(gud.OfflineEarningsLevel);
        }

        return cost;
    }

    /// <summary>
    /// Money and offline bonuses are 10% per level. For
    /// example, money level 3 is 30%. The fuel bonus comes from the difficulty manager.
    /// </summary>
    public int GetCurrUpgradeBonusPercentFor(UpgradeType upgType)
    {
        int bonusPerc = 0;
        if (upgType == UpgradeType.Fuel)
        {
            bonusPerc = (int)VELTEREL_WB_Singleton<GameDifficultyManager>.Instance.GetStrengthBonusPercentageForLevel(GetCurrUpgradeLevelFor(UpgradeType.Fuel));
        }
        else if (upgType == UpgradeType.Money)
        {
            bonusPerc = GetCurrUpgradeLevelFor(UpgradeType.Money) * 10;
        }
        else if (upgType == UpgradeType.Offline)
        {
            bonusPerc = GetCurrUpgradeLevelFor(UpgradeType.Offline) * 10;
        }
        return bonusPerc;
    }

    /// <summary>
    /// Every type, fuel included, is shown as (level + 1) × 10 percent. The current fuel bonus
    /// comes from the difficulty manager instead.
    /// </summary>
    public int GetNextUpgradeBonusPercentFor(UpgradeType upgType)
    {
        int nextBonusPerc = 0;

        if (upgType == UpgradeType.Fuel)
        {
            nextBonusPerc = (GetCurrUpgradeLevelFor(UpgradeType.Fuel) + 1) * 10;
        }
        else if (upgType == UpgradeType.Money)
        {
            nextBonusPerc = (GetCurrUpgradeLevelFor(UpgradeType.Money) + 1) * 10;
        }
        else if (upgType == UpgradeType.Offline)
        {
            nextBonusPerc = (GetCurrUpgradeLevelFor(UpgradeType.Offline) + 1) * 10;
        }
        return nextBonusPerc;
    }

    public string GetNextUpgradeTextFor(UpgradeType upgType)
    {
        string detailText = string.Empty;
        if (upgType == UpgradeType.Fuel)
        {
            detailText = "Punch harder";
        }
        else if (upgType == UpgradeType.Money)
        {
            detailText = "Earn more on every hit";
        }
        else if (upgType == UpgradeType.Offline)
        {
            detailText = "Earn more while offline";
        }
        return detailText;
    }

    /// <summary>
    /// An upgrade is affordable when the cash balance is at least the next-level cost for that
    /// type's stored level.
    /// </summary>
    public bool IsNextUpgradeAvailableFor(UpgradeType upgType)
    {
        bool availableState = false;
        switch (upgType)
        {
            case UpgradeType.Fuel:
                if (GetCurrencyBalance(CurrencyType.Cash) >= GetNextLevelUpgradeCost(GameDataManager.Instance.GetGameUpgradesData().FuelLevel))
                {
                    availableState = true;
                }
                break;
            case UpgradeType.Money:
                if (GetCurrencyBalance(CurrencyType.Cash) >= GetNextLevelUpgradeCost(GameDataManager.Instance.GetGameUpgradesData().EarningsLevel))
                {
                    availableState = true;
                }
                break;
            case UpgradeType.Offline:
                if (GetCurrencyBalance(CurrencyType.Cash) >= GetNextLevelUpgradeCost(GameDataManager.Instance.GetGameUpgradesData().OfflineEarningsLevel))
                {
                    availableState = true;
                }
                break;
        }
        return availableState;
    }

    /// <summary>
    /// The cost is charged at the current level before the level goes up. Data is saved and
    /// onUpgradeType fires even when nothing was bought. The callback learns whether the upgrade
    /// happened.
    /// </summary>
    public void UpgradeFor(UpgradeType upgType, Action<bool> callback)
    {
        bool upgradeDone = IsNextUpgradeAvailableFor(upgType);
        GameUpgradesData gud = GameDataManager.Instance.GetGameUpgradesData();
        if (upgradeDone)
        {

            switch (upgType)
            {
                case UpgradeType.Fuel:
                    ConsumeVirtualCurrency(CurrencyType.Cash, GetNextLevelUpgradeCost(gud.FuelLevel));
                    gud.FuelLevel++;
                    break;
                case UpgradeType.Money:
                    ConsumeVirtualCurrency(CurrencyType.Cash, GetNextLevelUpgradeCost(gud.EarningsLevel));
                    gud.EarningsLevel++;
                    break;
                case UpgradeType.Offline:
                    ConsumeVirtualCurrency(CurrencyType.Cash, GetNextLevelUpgradeCost(gud.OfflineEarningsLevel));
                    gud.OfflineEarningsLevel++;
                    break;
            }


        }
        GameDataManager.Instance.SetGameUpgradesData(gud);
        if (onUpgradeType != null)
        {
            onUpgradeType(upgType);
        }

        if (callback != null)
        {
            callback(upgradeDone);
        }
    }

    public Color GetColorForUpgrade(UpgradeType upgType)
    {
        return VELTEREL_Utilities.hexToColor(bgColorForUpgradeType[upgType]);
    }

    /// <summary>
    /// Reads the stored upgrade data fresh on every call. An unrecognised type gives 0.
    /// </summary>
    public int GetCurrUpgradeLevelFor(UpgradeType upgType)
    {
        switch (upgType)
        {
            case UpgradeType.Fuel:
                return GameDataManager.Instance.GetGameUpgradesData().FuelLevel;
            case UpgradeType.Money:
                return GameDataManager.Instance.GetGameUpgradesData().EarningsLevel;
            case UpgradeType.Offline:
                return GameDataManager.Instance.GetGameUpgradesData().OfflineEarningsLevel;
        }

        return 0;
    }

    /// <summary>
    /// Starts at 200 and compounds once per level, using the rate for the running cost and
    /// truncating each step. Level 0 is 200, level 1 is 245, level 2 is 300 (245 + 55), and level 3
    /// is 367.
    /// </summary>
    public int GetNextLevelUpgradeCost(int currLevel)
    {
        int cost = BaseUpgradeCost;
        for (int i = 1; i < currLevel + 1; i++)
        {
            cost += (int)(cost * GetUpgradeCostMultiplierFor(cost));
        }

        return cost;
    }

    /// <summary>
    /// A cost exactly on a boundary, such as 5000, falls into the next, lower band.
    /// </summary>
    public float GetUpgradeCostMultiplierFor(float currCost)
    {
        if (currCost < 5000)
        {
            return UpgradeCostMult1;
        }
        else if (currCost < 10000)
        {
            return UpgradeCostMult2;
        }
        else if (currCost < 30000)
        {
            return UpgradeCostMult3;
        }
        else
        {
            return UpgradeCostMult4;
        }
    }

    /// <summary>
    /// The time is taken from the fuel level and capped at 5 seconds. No lower bound is applied
    /// here.
    /// </summary>
    public float GetPerfectPunchBoostTime()
    {
        float time = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(GetCurrUpgradeLevelFor(UpgradeType.Fuel), 0, 2, 15, 5);
        if (time > 5f)
        {
            time = 5f;
        }

        return time;
    }
    #endregion

    #region Player
    /// <summary>
    /// The level is 1 + highscore / 500 in integer division. A highscore of 1234 gives level 3.
    /// </summary>
    public int GetCurrentPlayerLevel()
    {
        int startingLevel = 1;
        int highscore = GameDataManager.Instance.GetHighscore();
        int currIndex = (highscore / targetScoreIncrement);
        return startingLevel + currIndex;
    }

    public void SetCurrentPlayerLevel()
    {
        GameStatistics.Instance.SetGameStat("STAT_PLAYER_LEVEL", GetCurrentPlayerLevel());
    }

    /// <summary>
    /// Each level past the first adds 3 percent. Level 3 gives 6%, which feeds both the end-of-run
    /// bonus and the punch force.
    /// </summary>
    public int GetBonusPercentForPlayerLevel(int level)
    {
        return (level - 1) * 3;
    }
    #endregion

    #region UI

    public void CloseUIMenu(string menuName)
    {
        if (onCloseUIMenu != null)
        {
            onCloseUIMenu(menuName);
        }
    }





    /// <summary>
    /// Cancels running tweens, moves to the next weather in the cycle, and fades sky and water over
    /// 2 s.
    /// </summary>
    public void ChangeWeather()
    {
        LeanTween.cancel(gameObject);
        switch (currWeather)
        {
            case WeatherType.Clear:
                // Clear → Rainy and Fog → Evening turn fog off at once. Evening → Clear fades the
                // density to 0 first and disables fog when the fade completes.
                RenderSettings.fog = false;
                currWeather = WeatherType.Rainy;




                Color rainyWaterColor = VELTEREL_Utilities.hexToColor(rainyWaterCol);
                Color rainySkyTopCol = VELTEREL_Utilities.hexToColor(RainySkyCols[0]);
                Color rainySkyMidBottomColor = VELTEREL_Utilities.hexToColor(RainySkyCols[1]);

                LeanTween.value(gameObject, BGMat.GetColor("_TopColor"), rainySkyTopCol, 2f).setOnUpdate((Color c) =>
                {
                    BGMat.SetColor("_TopColor", c);


                });

                LeanTween.value(gameObject, BGMat.GetColor("_MidColor"), rainySkyMidBottomColor, 2f).setOnUpdate((Color c) =>
                {
                    BGMat.SetColor("_MidColor", c);
                    BGMat.SetColor("_BottomColor", c);
                });

                LeanTween.value(gameObject, WaterMat.color, rainyWaterColor, 2).setOnUpdate((Color c) =>
                {
                    WaterMat.color = c;
                    WaterBoundsMat.color = c;
                });


                break;
            case WeatherType.Rainy:
                // Entering Fog starts density at 0 and raises it to 0.03 over 2 real seconds. Sky
                // and water head for the rainy colours.
                currWeather = WeatherType.Fog;


                RenderSettings.fogDensity = 0f;
                RenderSettings.fog = true;
                LeanTween.value(gameObject, 0, 0.03f, 2f).setOnUpdate((float val) =>
                {
                    RenderSettings.fogDensity = val;
                }).setIgnoreTimeScale(true);



                Color rainyWaterCol2 = VELTEREL_Utilities.hexToColor(rainyWaterCol);
                Color rainySkyTopCol2 = VELTEREL_Utilities.hexToColor(RainySkyCols[0]);
                Color rainySkyMidBottomCol2 = VELTEREL_Utilities.hexToColor(RainySkyCols[1]);
                LeanTween.value(gameObject, BGMat.GetColor("_TopColor"), rainySkyTopCol2, 2).setOnUpdate((Color c) =>
                {
                    BGMat.SetColor("_TopColor", c);
                });
                LeanTween.value(gameObject, BGMat.GetColor("_MidColor"), rainySkyMidBottomCol2, 2f).setOnUpdate((Color c) =>
                {
                    BGMat.SetColor("_MidColor", c);
                    BGMat.SetColor("_BottomColor", c);
                });
                LeanTween.value(gameObject, WaterMat.color, rainyWaterCol2, 2).setOnUpdate((Color c) =>
                {
                    WaterMat.color = c;
                    WaterBoundsMat.color = c;
                });


                break;
            case WeatherType.Fog:
                RenderSettings.fog = false;
                currWeather = WeatherType.Evening;




                Color eveningWaterColor = VELTEREL_Utilities.hexToColor(eveningWaterCol);
                Color eveningSkyTopCol = VELTEREL_Utilities.hexToColor(EveningSkyCols[0]);
                Color eveningSkyMidBottomCol = VELTEREL_Utilities.hexToColor(EveningSkyCols[1]);
                LeanTween.value(gameObject, BGMat.GetColor("_TopColor"), eveningSkyTopCol, 2).setOnUpdate((Color c) =>
                {
                    BGMat.SetColor("_TopColor", c);
                });
                LeanTween.value(gameObject, BGMat.GetColor("_MidColor"), eveningSkyMidBottomCol, 2f).setOnUpdate((Color c) =>
                {
                    BGMat.SetColor("_MidColor", c);
                    BGMat.SetColor("_BottomColor", c);
                });
                LeanTween.value(gameObject, WaterMat.color, eveningWaterColor, 2).setOnUpdate((Color c) =>
                {
                    WaterMat.color = c;
                    WaterBoundsMat.color = c;
                });

                break;
            case WeatherType.Evening:
                currWeather = WeatherType.Clear;



                Color clearWaterColor = VELTEREL_Utilities.hexToColor(clearWaterCol);
                Color clearSkyTopCol = VELTEREL_Utilities.hexToColor(ClearSkyCols[0]);
                Color clearSkyMidBottomCol = VELTEREL_Utilities.hexToColor(ClearSkyCols[1]);
                LeanTween.value(gameObject, RenderSettings.fogDensity, 0, 2f).setOnUpdate((float val) =>
                {
                    RenderSettings.fogDensity = val;
                })
                .setIgnoreTimeScale(true)
                .setOnComplete(() =>
                {
                    RenderSettings.fog = false;
                });
                LeanTween.value(gameObject, BGMat.GetColor("_TopColor"), clearSkyTopCol, 2).setOnUpdate((Color c) =>
                {
                    BGMat.SetColor("_TopColor", c);
                });
                LeanTween.value(gameObject, BGMat.GetColor("_MidColor"), clearSkyMidBottomCol, 2f).setOnUpdate((Color c) =>
                {
                    BGMat.SetColor("_MidColor", c);
                    BGMat.SetColor("_BottomColor", c);
                });
                LeanTween.value(gameObject, WaterMat.color, clearWaterColor, 2).setOnUpdate((Color c) =>
                {
                    WaterMat.color = c;
                    WaterBoundsMat.color = c;
                });
                break;
        }

        if (onWeatherChange != null)
        {
            onWeatherChange(currWeather);
        }

    }
    #endregion

    #region BoostSFX
    /// <summary>
    /// The start clip plays once and the loop restarts at volume 0.5, even if an earlier fade-out
    /// had left it lower.
    /// </summary>
    public void PlayBoostSFX()
    {
        AudioManager.Instance.PlayAudioClip("BoostStart", 0.6f);
        boostLoop.volume = 0.5f;
        boostLoop.Play();
    }

    /// <summary>
    /// The fade starts from whatever volume is current and stops the source when it completes.
    /// </summary>
    public void StopBoostSFX()
    {
        LeanTween.value(gameObject, boostLoop.volume, 0, 1f).setOnUpdate((float val) =>
        {
            boostLoop.volume = val;

        }).setOnComplete(() =>
        {
            boostLoop.Stop();
        });
    }

    /// <summary>
    /// Cash starts at 15. Levels 1–9 add 1 each, levels 10–39 add 2 each, and later levels add 3
    /// each. Level 5 gives 20, level 12 gives 30, and level 40 gives 87.
    /// </summary>
    public int GetObstacleCashForLevel(int level)
    {
        int currValue = BaseEarningsAmount;

        for (int i = 0; i < level; i++)
        {
            if (i < 9)
            {
                currValue += 1;
            }
            else if (i < 39)
            {
                currValue += 2;
            }
            else
            {
                currValue += 3;
            }
        }

        return currValue;
    }

    /// <summary>
    /// The modifier is taken from the fuel level and capped at 1.5.
    /// </summary>
    public float GetExtraPunchEffectValue()
    {
        float punchmod = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(GetCurrUpgradeLevelFor(UpgradeType.Fuel), 0, 1, 5, 1.5f);
        if (punchmod > 1.5f)
        {
            punchmod = 1.5f;
        }
        return punchmod;
    }

    /// <summary>
    /// The multiplier is taken from the fuel level and clamped to between 0.5 and 2.
    /// </summary>
    public float GetBoostExtraMult()
    {
        float boost = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(GetCurrUpgradeLevelFor(UpgradeType.Fuel), 5, 1, 50, 2);
        boost = boost > 2 ? 2 : boost < 0.5f ? 0.5f : boost;
        return boost;
    }
    #endregion
}
