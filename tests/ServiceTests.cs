/*
 * Boots from the splash screen with the UI prefabs these services spawn added to the pool, then
 * builds scene components through Ui so their fields are wired before OnEnable runs. Each test
 * drives one service (store, ads, social, notifications, sharing, analytics, haptics) and checks
 * what that service's object recorded: purchase requests, reported scores, scheduled
 * notifications, shown share views, analytics calls or haptic calls. Some of these records are
 * static and outlive a single test, so tests that count them clear them first.
 */
using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using GooglePlayGames;
using MoreMountains.NiceVibrations;
using RalraTo;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using static TestWorld;
using Object = UnityEngine.Object;

/// <summary>Store, ads, social, notifications, sharing, analytics and haptics.</summary>
public class ServiceTests
{
    /// <summary>
    /// The remove-ads product id. It keys the purchase requests, the VirtualStorage balance and the
    /// payload sent to store listeners.
    /// </summary>
    const string RemoveAds = "velterel_jd_remove_ads";

    /// <summary>A scene object: built inactive so its fields are set before OnEnable, as a loaded scene's are.</summary>
    static T Ui<T>(Action<T> setup = null) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T c = go.AddComponent<T>();
        // Setup is optional. Without it the component keeps its defaults when OnEnable runs.
        setup?.Invoke(c);
        go.SetActive(true);
        return c;
    }

    /// <summary>Boots from the splash, the pool holding the UI prefabs these services take.</summary>
    static void Boot() => TestWorld.Boot(prefabs: ServicePrefabs);

    /// <summary>
    /// Builds four UI prefabs, each tagged UI. The local Add creates the prefab, lets the builder
    /// attach the components and children its fields point at, then adds it to the pool list.
    /// </summary>
    static void ServicePrefabs(List<GameObject> list)
    {
        void Add(string name, Action<GameObject> build)
        {
            GameObject prefab = TestWorld.Prefab(name, Tags.GameTags.UI);
            build(prefab);
            list.Add(prefab);
        }
        Add("UI_Notification", note =>
        {
            note.AddComponent<UINotification>();
            // The info child's text is what Toast reads back.
            var info = Child<UIInfoNotification>(note);
            info.infoText = info.gameObject.AddComponent<Text>();
        });
        Add("UI_VirtualCurrencyReward", go =>
        {
            var reward = go.AddComponent<UIVirtualCurrencyReward>();
            reward.canvas = go.AddComponent<Canvas>();
            reward.BurstFX = Child<ParticleSystem>(go);
        });
        Add("UI_CollectPopUp", go =>
        {
            // Every field the popup uses gets its own child, so the collect and share paths find
            // real objects.
            var popup = go.AddComponent<UICollectPopUp>();
            popup.burstFX = Child<ParticleSystem>(go);
            popup.EarningsText = Child<Text>(go);
            popup.DoubleEarningsText = Child<Text>(go);
            popup.DoubleMoneyText = Child<Text>(go);
            popup.DoubleBG = Child<Image>(go);
            popup.DoubleBGShad = popup.DoubleBG.gameObject.AddComponent<Shadow>();
            popup.SSTex = Child<RawImage>(go);
        });
        Add("UI_ScreenShot", go => go.AddComponent<UIScreenshot>().canvas = go.AddComponent<Canvas>());
    }

    /// <summary>
    /// Returns null when no info notification exists, otherwise the message it shows.
    /// </summary>
    static string Toast() => Object.FindObjectOfType<UIInfoNotification>()?.infoText.text;

    static int Balance(CurrencyType type) => GameManager.Instance.GetCurrencyBalance(type);

    static VELTEREL.Store.StoreBuyHelper RemoveAdsButton() => Ui<VELTEREL.Store.StoreBuyHelper>(h =>
    {
        // Product index 0 is the one this button prices. The tests read it as remove ads through
        // its "Remove Ads" description.
        h.prodIDIndex = 0;
        h.priceField = Child<Text>(h.gameObject);
        h.descriptionField = Child<Text>(h.gameObject);
    });

    [Fact]
    public void PurchaseIsPaidOnlyByTheStoreThenGivesTheItemAndTellsTheListeners()
    {
        Boot();
        // The request list is static, so it is cleared to count only this test's requests.
        StandInStore.purchaseRequests.Clear();
        var button = RemoveAdsButton();
        var checker = Ui<UINonConsumableChecker>(c => { c.DisableObject = new GameObject("Offer"); c.EnableObject = new GameObject("Owned"); });
        var gameOver = Ui<UIGameOver>(g => g.RemoveAdsObj = new GameObject("RemoveAds"));
        var storeHeard = new List<string>();
        int iapHeard = 0;
        VELTEREL.Store.Store.onStorePurchase += storeHeard.Add;
        UnityIAPManager.onSuccessfulIAPPurchase += () => iapHeard++;

        Assert.Equal("Buy", button.priceField.text);
        Assert.Equal("Remove Ads", button.descriptionField.text);

        // Buying only sends a request to the store. The item balance, the listeners and the
        // owned/offer objects stay as they are until the store completes the purchase.
        button.BuyMarketItem();
        Assert.Equal(new[] { RemoveAds }, StandInStore.purchaseRequests);
        Assert.Equal(0, VirtualStorage.GetItemBalance(RemoveAds));
        Assert.Empty(storeHeard);
        Assert.True(checker.DisableObject.activeSelf && !checker.EnableObject.activeSelf);

        // Store completion is what grants the item. It raises each listener once, swaps the
        // checker's objects and hides the game-over remove-ads offer.
        StandInStore.CompletePurchaseForTest(RemoveAds);
        Assert.Equal(1, VirtualStorage.GetItemBalance(RemoveAds));
        Assert.Equal(new[] { RemoveAds }, storeHeard);
        Assert.Equal(1, iapHeard);
        Assert.True(!checker.DisableObject.activeSelf && checker.EnableObject.activeSelf);
        Assert.False(gameOver.RemoveAdsObj.activeSelf);
    }

    [Fact]
    public void RestoreFindsNothingUnpaidAndAnOwnedNonConsumableIsNotBoughtAgain()
    {
        Boot();
        StandInStore.purchaseRequests.Clear();
        // The no-ads click and the restore together leave a single remove-ads request and no owned
        // item, because restore finds no paid purchase.
        Ui<UIHud>(h => h.NoAdsObj = new GameObject("NoAds")).OnNoAdsClick();
        VELTEREL.Store.Store.Instance.RestoreTransactions();
        Assert.Equal(new[] { RemoveAds }, StandInStore.purchaseRequests);
        Assert.Equal(0, VirtualStorage.GetItemBalance(RemoveAds));

        StandInStore.CompletePurchaseForTest(RemoveAds);
        // Once the item is owned, buying again sends no new request and shows the
        // already-purchased message instead.
        RemoveAdsButton().BuyMarketItem();
        Assert.Single(StandInStore.purchaseRequests);
        Assert.Equal("ALREADY PURCHASED!", Toast());
    }

    [Fact]
    public void InterstitialShownWhenDueAfterItsIntervalAndNeverOnceRemoveAdsIsOwned()
    {
        Boot();
        var ads = VELTEREL_AdManager.Instance;
        var stats = GameStatistics.Instance;
        // Interstitials first become allowed at the third play.
        stats.SetGameStat("STAT_PLAY_COUNT", 2);
        Assert.False(ads.CanShowAd());
        stats.SetGameStat("STAT_PLAY_COUNT", 3);
        Assert.True(ads.CanShowAd());

        // The ad waits 0.5 seconds before showing. After one frame it is still loaded; after the
        // delay it has been shown, and the game count at which it showed is recorded.
        ads.ShowAd(0.5f);
        Frames.Run();
        Assert.True(AdmobManager.Instance.IsInterstitialAvailable());
        Frames.RunSeconds(0.5f);
        Assert.False(AdmobManager.Instance.IsInterstitialAvailable());
        Assert.Equal(3, ads.lastAdShownGameCount);

        // Three games must pass after the last ad: shown at 3, allowed again at 3 + 3 = 6 but not
        // at 4.
        stats.SetGameStat("STAT_PLAY_COUNT", 4);
        Assert.False(ads.CanShowAd());
        stats.SetGameStat("STAT_PLAY_COUNT", 6);
        Assert.True(ads.CanShowAd());

        Assert.False(ads.IsInterstitialAvailable());
        Assert.True(AdmobManager.Instance.IsInterstitialAvailable());
        // With remove ads owned, the helper's request shows nothing: the loaded interstitial stays
        // and the recorded count does not move.
        StandInStore.CompletePurchaseForTest(RemoveAds);
        Ui<GenericHelperMethods>().ShowInterstitialAd();
        Assert.True(AdmobManager.Instance.IsInterstitialAvailable());
        Assert.Equal(3, ads.lastAdShownGameCount);
    }

    [Fact]
    public void RewardedVideoPaysTheGemsItIsHandedElseCheckBackLater()
    {
        Boot();
        int gems = Balance(CurrencyType.Gems);
        var helper = Ui<GenericHelperMethods>();

        // The first rewarded video pays the 25 gems it is handed and shows the reward popup.
        helper.RewardedVideoWithReward(25);
        Assert.Equal(gems + 25, Balance(CurrencyType.Gems));
        Assert.NotNull(Object.FindObjectOfType<UIVirtualCurrencyReward>());

        // A second request pays nothing and tells the player to check back later.
        helper.RewardedVideoWithReward(25);
        Assert.Equal(gems + 25, Balance(CurrencyType.Gems));
        Assert.Equal("CHECK BACK LATER", Toast());
    }

    [Fact]
    public void AVideoOfferAnswersOnceWhenWatchedThenSkipped()
    {
        Boot();
        var offer = Ui<UIWatchRewardedVideo>(Fill);
        var answers = new List<bool>();
        // Watching and then skipping still answers the callback only once, with true, even after
        // seven seconds pass.
        offer.Initialize(10, answers.Add);
        offer.WatchAd();
        offer.Skip();
        Frames.RunSeconds(7f);
        Assert.Equal(new[] { true }, answers);
    }

    [Fact]
    public void DoubleCollectPaysTheDoubleThroughTheRewardedVideo()
    {
        Boot();
        var popup = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_CollectPopUp").GetComponent<UICollectPopUp>();
        bool collected = false;
        popup.Initialize(120, false, () => collected = true);
        int cash = Balance(CurrencyType.Cash);

        // Double collect adds 120 to the cash balance. After about a second the callback runs and
        // the popup deactivates itself.
        popup.DoubleCollect();
        Assert.Equal(cash + 120, Balance(CurrencyType.Cash));
        Frames.RunSeconds(1.1f);
        Assert.True(collected);
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void LeaderboardAndAchievementsSignInAndReportTheHighscore()
    {
        Boot();
        GameDataManager.Instance.SetHighscore(420);
        var helper = Ui<GenericHelperMethods>();

        // Each of the two views signs in and reports the 420 highscore, so the score is reported
        // twice and each view is shown once.
        helper.ShowLeaderboards();
        helper.ShowAchievements();

        var platform = PlayGamesPlatform.Instance;
        Assert.True(Social.localUser.authenticated);
        var report = new KeyValuePair<string, long>("YOUR_ANDROID_LEADERBOARD_ID", 420);
        Assert.Equal(new[] { report, report }, platform.reportedScores);
        Assert.Equal(1, platform.leaderboardUIShown);
        Assert.Equal(1, platform.achievementsUIShown);
    }

    [Fact]
    public void FocusLossSchedulesTheReminderAtTheOfflineCapAndFocusGainCancelsIt()
    {
        Boot();
        var service = NPBinding.NotificationService;

        // Losing focus schedules one reminder and saves its id. It fires no more than the offline
        // cap from now and at most a minute earlier than that.
        Frames.ApplicationFocus(false);
        var scheduled = Assert.Single(service.scheduledNotifications);
        Assert.Equal(new[] { scheduled.Key }, GameDataManager.Instance.GetRewardNotificationIDS());
        double fireIn = (scheduled.Value.FireDate - DateTime.Now).TotalSeconds;
        Assert.InRange(fireIn, GameManager.MaxOfflineRewardsTime - 60, GameManager.MaxOfflineRewardsTime);

        // Regaining focus cancels the reminder.
        Frames.ApplicationFocus(true);
        Assert.Empty(service.scheduledNotifications);
    }

    [Fact]
    public void GameOverAndCollectPopUpShareTheScreenshot()
    {
        Boot();
        // The UI camera is found by its UI tag. Its render count proves that a capture happened.
        var uiCam = new GameObject("UICamera", typeof(Camera)) { tag = "UI" }.GetComponent<Camera>();
        var rt = GameManager.Instance.screenshotRT = new RenderTexture(Screen.width, Screen.height, 24);
        var popup = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_CollectPopUp").GetComponent<UICollectPopUp>();

        // Both share paths must meet the same checks: the game-over share and the popup's share.
        foreach (Action share in new Action[] { Ui<UIGameOver>().ShareScreenshot, popup.OnClickShare })
        {
            // Each share renders the UI camera once into the screenshot texture and opens a share
            // sheet with the challenge text and that image. It then clears the camera's target and
            // removes the screenshot overlay.
            int renders = uiCam.renderCount;
            share();
            ShareSheet sheet = NPBinding.Sharing.lastShownView;
            Assert.StartsWith("I challenge you to beat my score", sheet.Text);
            Assert.Same(rt, sheet.Image.readFrom);
            Assert.True(sheet.Image.applied);
            Assert.Equal(renders + 1, uiCam.renderCount);
            Assert.Null(uiCam.targetTexture);
            Assert.Null(Object.FindObjectOfType<UIScreenshot>());
        }
    }

    [Fact]
    public void GameAnalyticsIsInitializedAtBootAndHearsTheRunStartAndEnd()
    {
        // The analytics call log is static, so it is cleared before the load. The boot's
        // Initialize is then the first entry.
        GameAnalytics.calls.Clear();
        GameManager gm = MainLevel.Load();
        Assert.Equal(new[] { "Initialize" }, GameAnalytics.calls);

        // A stop at 60 followed by the three charge events starts the run, which reports the start
        // progression event.
        gm.CalculateSliderVal(60f);
        var character = gm.LocalPlayer.GetComponent<PlayerController>().Model.GetComponentInChildren<PlayerCharacter>();
        character.OnChargeStart();
        character.OnChargeComplete();
        character.OnChargeAnimComplete();
        Frames.RunSeconds(0.5f);
        int score = ScoringSystem.Instance.GetSessionScore();
        // Ending the game reports completion with the session score read just before the end.
        gm.EndGame();
        Assert.Equal(new[] { "Initialize", "NewProgressionEvent Start game", "NewProgressionEvent Complete game " + score }, GameAnalytics.calls);
    }

    [Theory]
    [InlineData(true, true, 0f, HapticTypes.Success)]
    [InlineData(false, true, 0f, null)]
    [InlineData(true, true, 30f, HapticTypes.Selection)]
    [InlineData(true, false, 30f, null)]
    public void SliderStopHapticOnlyWhileVibrationIsOnAndSupportedWhereAsked(bool vibrate, bool supported, float stopAt, HapticTypes? expected)
    {
        Boot();
        if (!vibrate)
            Ui<UISettingsMenu>(m => { m.VibrateOn = new GameObject("On"); m.VibrateOff = new GameObject("Off"); }).ToggleVibrate();
        var meter = Ui<UIPlayMeter>(m =>
        {
            m.slider = (RectTransform)new GameObject("Slider", typeof(RectTransform)).transform;
            m.onStopFXAnim = m.gameObject.AddComponent<Animator>();
            m.stopTypeText = Child<Text>(m.gameObject);
            m.perfectPFX = Child<ParticleSystem>(m.gameObject);
        });
        meter.slider.anchoredPosition = new Vector2(stopAt, 0);
        MMVibrationManager.hapticCalls.Clear();
        // The support flag is static, so the finally block restores it to true for later tests
        // even if the stop throws.
        MMVibrationManager.hapticsSupported = supported;
        try
        {
            meter.OnSliderStop();
        }
        finally
        {
            MMVibrationManager.hapticsSupported = true;
        }
        Assert.Equal(expected.HasValue ? new[] { expected.Value } : new HapticTypes[0], MMVibrationManager.hapticCalls);
    }
}
