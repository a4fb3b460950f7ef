/*
 * Exercises the game's persistence through TestWorld. Each test boots a world and changes data
 * through the game's managers. Most then boot again with newSaveFolder false and fetch every
 * Instance afresh, so the values checked come from what the first boot saved. Balances and stats
 * are checked through their getters and also through the events VirtualItem and GameStatistics
 * raise, and one test reads the rewritten save file directly as BSON with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using RalraTo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Save and load, item catalog, wallet and statistics.</summary>
public class DataTests
{
    /// <summary>
    /// The file the game saves to; the corrupt-save test overwrites it with plain text and then
    /// reads the rewritten file back as BSON.
    /// </summary>
    static string SaveFile => Application.persistentDataPath + "/MPData.MPS";

    /// <summary>A balance display as a menu holds it: its Text set before it is enabled.</summary>
    static Text Show<T>(Action<T, Text> set) where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var text = go.AddComponent<Text>();
        set(go.AddComponent<T>(), text);
        go.SetActive(true);
        return text;
    }

    [Fact]
    public void SaveWritesEachSetterAndTheNextBootRestoresIt()
    {
        TestWorld.Boot();
        Assert.True(File.Exists(SaveFile));
        var data = GameDataManager.Instance;
        var stamp = new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);
        data.SetHighscore(42);
        // This second score is lower, and after the reboot 42 is expected, so a lower score does
        // not replace a higher one.
        data.SetHighscore(7);
        data.SetCharacterBought("Char_Score");
        data.SetGloveBought("Glove_Money");
        data.SetCurrentSelectedCharacter("Char_Score");
        data.SetCurrentSelectedGlove("Glove_Money");
        data.SetGameItemStatus("Char_Level", NewItemStatus.New);
        data.SetPickUpWordsData(new PickupWordsData { currentWordIndex = 2, lastPickedLetterIndex = 3, lastCompletedWordIndex = 1 });
        data.SetGameUpgradesData(new GameUpgradesData { GemsPerHourLevel = 1, FuelLevel = 2, EarningsLevel = 3, OfflineEarningsLevel = 4, LastOfflineStamp = stamp });

        // From here on, nothing written above can come from memory. Each value checked must have
        // been saved by the setters and read back from the same folder.
        TestWorld.Boot(newSaveFolder: false);

        data = GameDataManager.Instance;
        var items = CharacterDataManager.Instance;
        Assert.Equal(42, data.GetHighscore());
        Assert.True(items.IsItemUnlocked("Char_Score") && items.IsItemUnlocked("Glove_Money"));
        Assert.False(items.IsItemUnlocked("Char_Gems"));
        Assert.Equal(("Char_Score", "Glove_Money"), (data.GetCurrentSelectedCharacter(), data.GetCurrentSelectedGlove()));
        // Char_Gems was never given a status, so it reads back as Locked.
        Assert.Equal((NewItemStatus.New, NewItemStatus.Locked), (data.GetGameItemStatus("Char_Level"), data.GetGameItemStatus("Char_Gems")));
        var words = data.GetPickupWordsData();
        Assert.Equal((2, 3, 1), (words.currentWordIndex, words.lastPickedLetterIndex, words.lastCompletedWordIndex));
        var up = data.GetGameUpgradesData();
        Assert.Equal((1, 2, 3, 4, stamp), (up.GemsPerHourLevel, up.FuelLevel, up.EarningsLevel, up.OfflineEarningsLevel, up.LastOfflineStamp));
    }

    [Fact]
    public void ACorruptSaveIsDeletedAndAFreshOneWritten()
    {
        TestWorld.Boot();
        GameDataManager.Instance.SetHighscore(42);
        // Text that is not BSON at all, so the next boot cannot read it as a save.
        File.WriteAllText(SaveFile, "not a save");

        TestWorld.Boot(newSaveFolder: false);

        // The high score is back to 0, so the corrupt file was replaced rather than partly read.
        Assert.Equal(0, GameDataManager.Instance.GetHighscore());
        using (var reader = new BsonDataReader(File.OpenRead(SaveFile)))
        {
            SaveData fresh = new JsonSerializer().Deserialize<SaveData>(reader);
            Assert.Equal(0, fresh.Highscore);
            // A fresh save selects the first character in the catalog, which is taken from the
            // catalog rather than written out.
            Assert.Equal(CharacterDataManager.Instance.GetAllCharacterIDS()[0], fresh.playerCharacterData.CurrSelected);
        }
    }

    [Fact]
    public void CatalogReadsEachCostTypeAndReportsNewlyReachedItemsOnce()
    {
        TestWorld.Boot();
        var items = CharacterDataManager.Instance;
        string first = items.GetAllCharacterIDS()[0];
        Assert.Equal(new[] { first, "Char_Gems", "Char_Words", "Char_Score", "Char_Level" }, items.GetAllCharacterIDS());
        Assert.Equal(new[] { "Glove_Basic", "Glove_Fuel", "Glove_Money", "Glove_Level" }, items.GetAllGloveIDS());
        var costs = new List<string>();
        foreach (string id in items.GetAllItemIDS())
        {
            InGameItem item = items.GetCharacterData(id) ?? items.GetGloveData(id);
            // Each line reads id, item type, cost type, cost, special attribute and its value. For
            // example, "Glove_Money Glove Words 1 Money 20" is a glove costing 1 word whose
            // special attribute is Money at 20.
            costs.Add($"{id} {item._ItemType} {item._CostType} {item._Cost} {item._SpecialAttrType} {item._SpecialAttrPercVal}");
        }
        Assert.Equal(new[] { first + " Character Gems 0 Fuel 0", "Char_Gems Character Gems 500 Fuel 0", "Char_Words Character Words 2 Fuel 0",
            "Char_Score Character Score 1000 Fuel 0", "Char_Level Character Level 3 Fuel 0", "Glove_Basic Glove Gems 0 Fuel 0",
            "Glove_Fuel Glove Gems 300 Fuel 10", "Glove_Money Glove Words 1 Money 20", "Glove_Level Glove Level 2 Fuel 0" }, costs);

        Assert.True(items.IsItemUnlocked(first) && items.IsItemUnlocked("Glove_Basic"));
        Assert.False(items.IsItemUnlocked("Glove_Fuel"));
        items.SetItemUnlocked("Glove_Fuel");
        Assert.True(items.IsItemUnlocked("Glove_Fuel"));
        // An id in neither file: nothing to find, nothing unlocked.
        items.SetItemUnlocked("Nothing");
        Assert.False(items.IsItemUnlocked("Nothing"));
        Assert.Null(items.GetCharacterData("Nothing"));

        // Nothing is new at the first boot, yet the check still marks the starting character
        // Checked.
        Assert.Empty(items.CheckForNewItemStatus());
        Assert.Equal(NewItemStatus.Checked, GameDataManager.Instance.GetGameItemStatus(first));
        // Gems go from 10 to 300, reaching Glove_Fuel's cost of 300. One word reaches Glove_Money,
        // a score of 1000 reaches Char_Score, and level 2 reaches Glove_Level. Char_Gems (500
        // gems), Char_Words (2 words) and Char_Level (level 3) stay out of reach.
        GameManager.Instance.GiveVirtualCurrency(CurrencyType.Gems, 290);
        GameStatistics.Instance.SetGameStat("STAT_WORDS_COLLECTED", 1);
        GameStatistics.Instance.SetGameStat("STAT_HIGHSCORE", 1000);
        GameStatistics.Instance.SetGameStat("STAT_PLAYER_LEVEL", 2);
        Assert.Equal(new[] { "Char_Score", "Glove_Fuel", "Glove_Money", "Glove_Level" }, items.CheckForNewItemStatus().ConvertAll(i => i._ID));
        // A second check returns nothing, so each newly reached item is reported once only.
        Assert.Empty(items.CheckForNewItemStatus());
        // The flags stay set after the report, until the player looks at the items.
        Assert.True(items.isNewCharacterAvailableToCheck() && items.isNewGloveAvailableToCheck());
    }

    [Fact]
    public void WalletGivesTakesShowsItsBalancesAndKeepsThemOverARestart()
    {
        TestWorld.Boot();
        // A fresh wallet holds 10 gems, 100 cash and no remove-ads.
        Assert.Equal((10, 100, 0), (VirtualStorage.GetItemBalance("Gems"), VirtualStorage.GetItemBalance("Cash"), VirtualStorage.GetItemBalance(VirtualAssets.REMOVE_ADS_PRODUCT_ID)));
        var updates = new List<string>();
        VirtualItem.onItemBalanceUpdated += (item, balance, added) => updates.Add($"{item.ItemID} {balance} {added}");
        Text cash = Show<UICurrencyReader>((r, t) => { r.Amount = t; r.CurrencyID = VirtualAssets.VID.Cash; });
        Text gems = Show<UIVirtualItemBalance>((b, t) => { b.BalanceText = t; b.VirtualItemID = VirtualAssets.VID.Gems; });
        Assert.Equal(("100", "10"), (cash.text, gems.text));

        var game = GameManager.Instance;
        // Traced: cash goes from 100 to 150, and session cash becomes 50. Gems go from 10 to 15.
        // Cash then drops from 150 to 120. Remove-ads is granted twice, but only the first grant
        // raises an update.
        game.AddSessionCurrency(CurrencyType.Cash, 50);
        game.GiveVirtualCurrency(CurrencyType.Gems, 5);
        game.ConsumeVirtualCurrency(CurrencyType.Cash, 30);
        VirtualStorage.GiveItem(VirtualAssets.REMOVE_ADS_PRODUCT_ID, 1);
        VirtualStorage.GiveItem(VirtualAssets.REMOVE_ADS_PRODUCT_ID, 1);
        // More than the balance, an unknown item, a negative amount: nothing changes.
        game.ConsumeVirtualCurrency(CurrencyType.Gems, 16);
        Assert.False(VirtualStorage.TakeItem("Gems", 16));
        VirtualStorage.GiveItem("Gold", 5);
        VirtualStorage.GiveItem("Gems", -1);

        Assert.Equal(new[] { "Cash 150 50", "Gems 15 5", "Cash 120 -30", "velterel_jd_remove_ads 1 1" }, updates);
        Assert.Equal((120, 15, 50), (game.GetCurrencyBalance(CurrencyType.Cash), game.GetGemsBalance(), game.GetSessionCurrency(CurrencyType.Cash)));
        // No frames run here: a main level another test registered would load. The reader's own updates
        // tween; the remove-ads update made it read its currency again at once.
        Assert.Equal(("120", "15"), (cash.text, gems.text));

        // The save folder is kept, and this time the splash is started by hand, so
        // onVirtualStorageInit is hooked before storage loads.
        TestWorld.Reset(newSaveFolder: false);
        bool storageReady = false;
        VirtualStorage.onVirtualStorageInit += () => storageReady = true;
        SplashScene.AddToBuild();
        SceneManager.LoadScene(GameLevels.SplashScreen.ToString());
        Assert.True(Frames.RunUntil(() => SceneManager.requested.Contains(GameLevels.MainLevel.ToString()), 5000));
        Assert.True(storageReady);
        // The balances saved before the restart: 15 gems, 120 cash, and a single remove-ads
        // despite the two grants.
        Assert.Equal((15, 120, 1), (VirtualStorage.GetItemBalance("Gems"), VirtualStorage.GetItemBalance("Cash"), VirtualStorage.GetItemBalance(VirtualAssets.REMOVE_ADS_PRODUCT_ID)));
    }

    [Fact]
    public void StatisticsLogRaiseAndSurviveARestart()
    {
        TestWorld.Boot();
        var stats = GameStatistics.Instance;
        var seen = new List<string>();
        // Each entry reads id, new count and the amount the event reports as added.
        GameStatistics.gameStatUpdated += (id, stat, added) => seen.Add($"{id} {stat.Count} {added}");
        stats.LogIncreasingStat("STAT_PLAY_COUNT", 1);
        // The count goes from 1 to 12, and the event reports the 11 added.
        stats.LogIncreasingStat("STAT_PLAY_COUNT", 11);
        stats.LogMaxStat("STAT_HIGHSCORE", 30);
        // A lower maximum raises no event and leaves 30 in place.
        stats.LogMaxStat("STAT_HIGHSCORE", 20);
        stats.LogGenericStat("STAT_LAST_PERFECT", 5);
        stats.SetGameStat("STAT_PLAYER_LEVEL", 4);
        // SetGameStat sets the value outright and reports the difference, so going from 4 to 2
        // reports -2.
        stats.SetGameStat("STAT_PLAYER_LEVEL", 2);
        Assert.Equal(new[] { "STAT_PLAY_COUNT 1 1", "STAT_PLAY_COUNT 12 11", "STAT_HIGHSCORE 30 30", "STAT_LAST_PERFECT 5 5",
            "STAT_PLAYER_LEVEL 4 4", "STAT_PLAYER_LEVEL 2 -2" }, seen);
        // A stat never logged reads as 0.
        Assert.Equal(0, stats.GetStatValue("STAT_NEVER_LOGGED"));

        TestWorld.Boot(newSaveFolder: false);

        stats = GameStatistics.Instance;
        Assert.Equal((12, 30, 5, 2), (stats.GetStatValue("STAT_PLAY_COUNT"), stats.GetStatValue("STAT_HIGHSCORE"),
            stats.GetStatValue("STAT_LAST_PERFECT"), stats.GetStatValue("STAT_PLAYER_LEVEL")));
        // The objectives listened before the save, so their progress came back with the stats.
        var target = VELTEREL_DR_ObjectivesManager.Instance.GetCurrentActiveTargetOfObjective("STAT_PLAY_COUNT");
        Assert.Equal(("gamecount_10", VELTEREL_DR_ObjectiveStatus.Completed), (target.id, target.status));
    }
}
