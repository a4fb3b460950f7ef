/*
 * Exercises the economy through the game's own components and singletons: HUD upgrade cards bought
 * with cash, the upgrade cost curve, objective rows that fill from logged statistics and pay gems
 * when claimed, and offline earnings offered when focus returns. Most tests build the main level
 * with MainLevel.Load and pass their own UI prefabs to the pool through its callback. Persistence
 * is checked by loading again with newSaveFolder false, which reuses the save the earlier steps
 * wrote. SetBalance and AwayFor put the save into a known state before the action under test.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static MainLevel;
using static TestWorld;

/// <summary>Upgrades, offline earnings, objectives.</summary>
public class EconomyTests
{
    /// <summary>
    /// Read again on each use, so after a reload it returns whatever instance the singleton then
    /// holds.
    /// </summary>
    static GameManager Game => VELTEREL_WB_Singleton<GameManager>.Instance;

    /// <summary>
    /// Moves a balance to an exact amount through the game's own spend and give calls rather than
    /// by editing the save. With 500 cash and a target of 300 it consumes 200. With 0 and a target
    /// of 300 it gives 300. When the two are equal it gives 0.
    /// </summary>
    static void SetBalance(CurrencyType type, int amount)
    {
        int balance = Game.GetCurrencyBalance(type);
        if (balance > amount) Game.ConsumeVirtualCurrency(type, balance - amount);
        else Game.GiveVirtualCurrency(type, amount - balance);
    }

    // ---------- Upgrades ----------

    /// <summary>An upgrade card of the HUD: title, cost, button, its image and the highlight.</summary>
    static UIUpgradeTab UpgradeTab(UpgradeType type)
    {
        // The card is built inactive and switched on only after every reference is set, so the
        // tab's start-up code, which Unity defers on inactive objects, sees a complete card.
        var go = new GameObject("UpgradeTab_" + type);
        go.SetActive(false);
        var tab = go.AddComponent<UIUpgradeTab>();
        tab.Type = type;
        tab.TitleText = Child<Text>(go, "Title");
        tab.UpgradeAmtText = Child<Text>(go, "Cost");
        tab.UpgradeBtn = Child<Button>(go, "UpgradeBtn");
        // The image sits on the button's own object, and its color is what the test reads as grey
        // or as the upgrade's color.
        tab.UpgradeBtnImg = tab.UpgradeBtn.gameObject.AddComponent<Image>();
        tab.AvailableFX = Child(go, "AvailableFX");
        go.SetActive(true);
        return tab;
    }

    /// <summary>
    /// Returns the Image rather than the UIUpgradeFX, because the test checks whether a purchase of
    /// this type turns that image on and leaves other types alone.
    /// </summary>
    static Image UpgradeFX(UpgradeType type)
    {
        var go = new GameObject("UpgradeFX_" + type);
        go.SetActive(false);
        var img = go.AddComponent<Image>();
        go.AddComponent<UIUpgradeFX>().type = type;
        go.SetActive(true);
        return img;
    }

    [Fact]
    public void UpgradeButtonSpendsCashSavesTheLevelAndRefreshesTabAndFX()
    {
        MainLevel.Load();
        // 300 cash covers the first Fuel upgrade (200) but not the second (245), so one click
        // succeeds and the next is refused.
        SetBalance(CurrencyType.Cash, 300);
        var tab = UpgradeTab(UpgradeType.Fuel);
        var fx = UpgradeFX(UpgradeType.Fuel);
        var otherFx = UpgradeFX(UpgradeType.Money);
        Assert.Equal("$200", tab.UpgradeAmtText.text);
        Assert.Equal("Fuel (1)", tab.TitleText.text);
        Assert.True(tab.UpgradeBtn.interactable);
        Assert.True(tab.AvailableFX.activeSelf);
        Assert.Equal(Game.GetColorForUpgrade(UpgradeType.Fuel), tab.UpgradeBtnImg.color);

        tab.OnClickUpgrade();

        // 300 − 200 = 100 is left. The card then shows the next cost, 200 × 1.225 = 245, and greys
        // out because 100 < 245.
        Assert.Equal(100, Game.GetCurrencyBalance(CurrencyType.Cash));
        Assert.Equal(1, Game.GetCurrUpgradeLevelFor(UpgradeType.Fuel));
        Assert.Equal("$245", tab.UpgradeAmtText.text);
        Assert.Equal("Fuel (2)", tab.TitleText.text);
        Assert.False(tab.UpgradeBtn.interactable);
        Assert.False(tab.AvailableFX.activeSelf);
        Assert.Equal(Color.grey, tab.UpgradeBtnImg.color);
        Assert.True(fx.enabled);
        Assert.False(otherFx.enabled);
        // The highlight switches itself off within a second of the purchase.
        Frames.RunSeconds(1f);
        Assert.False(fx.enabled);

        // Not affordable: no cash taken, no level gained.
        tab.OnClickUpgrade();
        Assert.Equal(100, Game.GetCurrencyBalance(CurrencyType.Cash));
        Assert.Equal(1, Game.GetCurrUpgradeLevelFor(UpgradeType.Fuel));

        // Reloading from the same save folder shows that the click itself saved both the new level
        // and the spent cash.
        MainLevel.Load(newSaveFolder: false);
        Assert.Equal(1, Game.GetCurrUpgradeLevelFor(UpgradeType.Fuel));
        Assert.Equal(100, Game.GetCurrencyBalance(CurrencyType.Cash));
    }

    /// <summary>
    /// Costs compound step by step with rounding. For example, 200 × 1.225 = 245 for level 1, then
    /// 245 × 1.225 = 300.125, which gives 300 for the level-2 row.
    /// </summary>
    [Theory]
    [InlineData(0, 200)]
    [InlineData(2, 300)]      // +22.5% while under 5000
    [InlineData(16, 5110)]    // 4172 + 22.5%
    [InlineData(17, 5902)]    // 5110 + 15.5%
    [InlineData(22, 11603)]   // 10501 + 10.5%
    [InlineData(33, 33845)]   // 31484 + 7.5%
    public void UpgradeCostCompoundsByTheTierOfTheRunningCost(int level, int cost)
    {
        // No level is loaded, because the cost curve needs only the booted GameManager.
        TestWorld.Boot();
        Assert.Equal(cost, Game.GetNextLevelUpgradeCost(level));
    }

    // ---------- Objectives ----------

    /// <summary>The objectives menu and its row, as the pool holds them.</summary>
    static void ObjectivePrefabs(List<GameObject> prefabs)
    {
        // Each pooled prefab gets only the parts the row and the menu fill in. ObjsContainer is
        // where the menu places one row per objective.
        var row = TestWorld.Prefab("UI_Objective", Tags.GameTags.UI, typeof(UIObjective));
        var o = row.GetComponent<UIObjective>();
        o.ObjectiveText = Child<Text>(row, "Objective");
        o.ProgressCountText = Child<Text>(row, "Progress");
        o.RewardAmtText = Child<Text>(row, "RewardAmt");
        o.RewardTypeIcon = Child<Image>(row, "RewardIcon");
        o.ProgressBarImg = Child<Image>(row, "ProgressBar");
        o.RewardButton = Child<Button>(row, "RewardBtn");
        o.ClaimedImage = Child<Image>(row, "Claimed");
        var menu = TestWorld.Prefab("UI_ObjectivesMenu", Tags.GameTags.UI, typeof(UIObjectivesMenu));
        menu.GetComponent<UIObjectivesMenu>().ObjsContainer = Child(menu, "Container");
        prefabs.Add(row);
        prefabs.Add(menu);
    }

    /// <summary>
    /// Indicator is the badge the test expects to be lit while some objective reward is waiting to
    /// be claimed.
    /// </summary>
    static UIObjectivesOpener ObjectivesOpener()
    {
        var go = new GameObject("ObjectivesBtn");
        go.SetActive(false);
        var opener = go.AddComponent<UIObjectivesOpener>();
        opener.Indicator = Child(go, "Badge");
        go.SetActive(true);
        return opener;
    }

    [Fact]
    public void ObjectivesFollowStatsListInTheMenuAndPayGemsOnClaim()
    {
        MainLevel.Load(more: ObjectivePrefabs);
        var opener = ObjectivesOpener();
        Assert.False(opener.Indicator.activeSelf);
        int gems = Game.GetGemsBalance();

        // Three plays and a highscore of 25 complete the highscore's first target (10) but not the
        // play count's (10), which is enough to light the badge.
        GameStatistics.Instance.LogIncreasingStat("STAT_PLAY_COUNT", 3);
        GameStatistics.Instance.LogMaxStat("STAT_HIGHSCORE", 25);
        Assert.True(opener.Indicator.activeSelf);

        opener.OpenObjectives();
        var menu = UnityEngine.Object.FindObjectOfType<UIObjectivesMenu>();
        // A few frames let the menu fill its container before the rows are counted.
        Frames.Run(5);
        var rows = menu.ObjsContainer.GetComponentsInChildren<UIObjective>();
        Assert.Equal(2, rows.Length);
        // The test expects the completed highscore row first and the play-count row second.
        var top = menu.ObjsContainer.transform.GetChild(0).GetComponent<UIObjective>();
        Assert.Equal("Get a highscore of 10", top.ObjectiveText.text);
        Assert.Equal("10/10", top.ProgressCountText.text);
        Assert.Equal("50", top.RewardAmtText.text);
        Assert.True(top.RewardButton.interactable);
        var plays = menu.ObjsContainer.transform.GetChild(1).GetComponent<UIObjective>();
        Assert.Equal("3/10", plays.ProgressCountText.text);
        Assert.Equal(0.3f, plays.ProgressBarImg.fillAmount, 3);
        Assert.False(plays.RewardButton.interactable);

        // Two claims walk the highscore targets. The first pays 50 and moves on to 20, which 25
        // also meets, so the badge stays on. The second pays 75 more (125 in all) and leaves
        // 25/30, with nothing left to claim.
        top.ClaimReward();
        Assert.Equal(gems + 50, Game.GetGemsBalance());
        Assert.Equal("20/20", top.ProgressCountText.text);
        Assert.True(opener.Indicator.activeSelf);
        top.ClaimReward();
        Assert.Equal(gems + 125, Game.GetGemsBalance());
        Assert.Equal("25/30", top.ProgressCountText.text);
        Assert.False(top.RewardButton.interactable);
        Assert.False(opener.Indicator.activeSelf);

        // Nothing completed: a claim pays nothing.
        plays.ClaimReward();
        Assert.Equal(gems + 125, Game.GetGemsBalance());

        menu.CloseMenu();
        Assert.False(menu.gameObject.activeSelf);

        // Saved progress and claims are merged back on the next boot.
        MainLevel.Load(newSaveFolder: false, more: ObjectivePrefabs);
        // After the reload the second highscore target reads Claimed and the active one is
        // highscore_30 with the stored 25, so no reward is offered again.
        var objectives = VELTEREL_DR_ObjectivesManager.Instance;
        Assert.Equal(VELTEREL_DR_ObjectiveStatus.Claimed, objectives.GetGameObjectives()["STAT_HIGHSCORE"].targets[1].status);
        var current = objectives.GetCurrentActiveTargetOfObjective("STAT_HIGHSCORE");
        Assert.Equal("highscore_30", current.id);
        Assert.Equal(25, current.curr);
        Assert.Equal(3, objectives.GetCurrentActiveTargetOfObjective("STAT_PLAY_COUNT").curr);
        Assert.False(objectives.IsRewardAvailable());
    }

    // ---------- Offline earnings ----------

    /// <summary>The offline gems menu and the toast, as the pool holds them.</summary>
    static void OfflinePrefabs(List<GameObject> prefabs)
    {
        // UI_Notification supplies the toast text that the offline gems menu shows when gems run
        // short.
        var go = TestWorld.Prefab("UI_OfflineGemsMenu", Tags.GameTags.UI, typeof(UIOfflineGemsMenu));
        var menu = go.GetComponent<UIOfflineGemsMenu>();
        menu.CurrentGemsPerHourText = Child<Text>(go, "CurrentGPH");
        menu.UpgradeCurrentGPH = Child<Text>(go, "UpgradeCurrentGPH");
        menu.UpgradeCostText = Child<Text>(go, "UpgradeCost");
        menu.CurrentIndicator = Child<CanvasGroup>(go, "CurrentIndicator");
        prefabs.Add(go);
        var toast = TestWorld.Prefab("UI_Notification", Tags.GameTags.UI, typeof(UINotification));
        Child<UIInfoNotification>(toast, "Panel").infoText = Child<Text>(toast, "Text");
        prefabs.Add(toast);
    }

    /// <summary>Time away, as the save would hold it: the stamp moved back through the game's own setter.</summary>
    static void AwayFor(double seconds, int offlineLevel = 0)
    {
        // Reads the upgrades data, moves LastOfflineStamp back by the given seconds in UTC, sets
        // the offline level and writes everything back through the setter. On focus-in the game
        // offers a reward from this stamp.
        GameUpgradesData gud = GameDataManager.Instance.GetGameUpgradesData();
        gud.LastOfflineStamp = DateTime.Now.ToUniversalTime().AddSeconds(-seconds);
        gud.OfflineEarningsLevel = offlineLevel;
        GameDataManager.Instance.SetGameUpgradesData(gud);
    }

    /// <summary>
    /// Read fresh on each use, so the tests see whatever the game stored last.
    /// </summary>
    static DateTime Stamp => GameDataManager.Instance.GetGameUpgradesData().LastOfflineStamp;

    [Fact]
    public void FocusLossStampsAndFocusBackInTheMainLevelPaysTheOfflineRewardOnCollect()
    {
        MainLevel.Load(more: OfflinePrefabs);
        SetBalance(CurrencyType.Cash, 0);
        Assert.Null(UnityEngine.Object.FindObjectOfType<UICollectPopUp>());

        // Losing focus stamps the current UTC time. The 5 s window allows for the time the test
        // itself takes.
        Frames.ApplicationFocus(false);
        Assert.InRange((DateTime.UtcNow - Stamp).TotalSeconds, 0, 5);

        // Two hours away at offline level 0.
        AwayFor(2 * 3600);
        Frames.ApplicationFocus(true);
        var popup = UnityEngine.Object.FindObjectOfType<UICollectPopUp>();
        Assert.NotNull(popup);
        Assert.Equal("$ 140", popup.EarningsText.text); // 2 h at 70 an hour
        // The popup only shows the amount. Cash is paid when Collect is called.
        Assert.Equal(0, Game.GetCurrencyBalance(CurrencyType.Cash));

        popup.Collect();
        Assert.Equal(140, Game.GetCurrencyBalance(CurrencyType.Cash));
        // Collect resets the stamp to DateTime.MinValue, which is why the next focus-in offers
        // nothing.
        Assert.Equal(DateTime.MinValue.ToUniversalTime(), Stamp);
        // The popup closes itself within 1.5 s.
        Frames.RunSeconds(1.5f);
        Assert.False(popup.gameObject.activeSelf);

        // Unstamped: focus back pays nothing more.
        Frames.ApplicationFocus(true);
        Assert.Null(UnityEngine.Object.FindObjectOfType<UICollectPopUp>());
    }

    [Theory]
    [InlineData(90, 0, null)]          // under 100 s: nothing, the stamp kept
    [InlineData(3 * 3600, 1, 360)]    // 3 h at 70 + 50 an hour
    [InlineData(30 * 3600, 0, 1680)]  // capped at 24 h
    public void OfflineRewardNeedsAHundredSecondsAndStopsAtADay(int seconds, int offlineLevel, int? reward)
    {
        MainLevel.Load(more: OfflinePrefabs);
        // The stamp is captured after backdating, so the under-100 s case can check that it was
        // left untouched.
        AwayFor(seconds, offlineLevel);
        DateTime stamp = Stamp;

        Frames.ApplicationFocus(true);

        var popup = UnityEngine.Object.FindObjectOfType<UICollectPopUp>();
        if (reward == null)
        {
            Assert.Null(popup);
            Assert.Equal(stamp, Stamp);
        }
        else
            Assert.Equal("$ " + reward, popup.EarningsText.text);
    }

    [Fact]
    public void OfflineGemsMenuUpgradeSpendsGemsOrShowsNotEnoughGems()
    {
        MainLevel.Load(more: OfflinePrefabs);
        // 300 gems pay the first gems-per-hour upgrade (200) but not the second, whose cost then
        // reads 400.
        SetBalance(CurrencyType.Gems, 300);
        UnityEngine.Object.FindObjectOfType<UIMainMenu>().OpenOfflineGemsMenu();
        var menu = UnityEngine.Object.FindObjectOfType<UIOfflineGemsMenu>();
        Assert.Equal("70", menu.CurrentGemsPerHourText.text);
        Assert.Equal("200", menu.UpgradeCostText.text);

        menu.Upgrade();
        Assert.Equal(100, Game.GetGemsBalance());
        Assert.Equal(1, GameDataManager.Instance.GetGameUpgradesData().GemsPerHourLevel);
        Assert.Equal("400", menu.UpgradeCostText.text);
        // A successful upgrade raises no toast. Only the refused one below does.
        Assert.Null(UnityEngine.Object.FindObjectOfType<UIInfoNotification>());

        menu.Upgrade();
        Assert.Equal(100, Game.GetGemsBalance());
        Assert.Equal(1, GameDataManager.Instance.GetGameUpgradesData().GemsPerHourLevel);
        Assert.Equal("NOT ENOUGH GEMS!", UnityEngine.Object.FindObjectOfType<UIInfoNotification>().infoText.text);

        // Closing the offline menu brings the main menu back.
        menu.CloseMenu();
        Assert.False(menu.gameObject.activeSelf);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIMainMenu>());
    }
}
