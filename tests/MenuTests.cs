/*
 * Drives the menus through their public button handlers and checks what a player would see, with
 * each test booting the world with only the UI prefabs it needs. Screen builds a pooled UI prefab
 * and fills the listed components. AddModels pools one model per catalog entry, and AddIcons
 * registers one sprite per item so that each shop tile can be matched to its item by sprite name.
 * AddSkinSelectorScene registers the scene that the shop and customizer load. Get takes an object
 * from the pool, and Live finds the active one. Persistence is checked by booting again with
 * newSaveFolder false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalraTo;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestWorld;

/// <summary>The shop, settings and audio and the menus, from their buttons.</summary>
public class MenuTests
{
    // ---------- builders ----------

    /// <summary>A pooled UI prefab, its components filled as the prefab's references would be.</summary>
    static GameObject Screen(string name, params Type[] components)
    {
        var go = TestWorld.Prefab(name, Tags.GameTags.UI, components);
        // Fill runs only for the listed types. With no types, as for UI_Credits, nothing is
        // filled.
        foreach (Type t in components) Fill(go.GetComponent(t));
        return go;
    }

    /// <summary>The shop screen: the item grid with its two tabs.</summary>
    static GameObject ShopScreen()
    {
        var shop = Screen("UI_CharacterSelector", typeof(UIInGameItemsLoader));
        // The two tab children carry only their tab type, which the shop test uses to pick out the
        // glove tab.
        Child(shop, "CharacterTab", typeof(UITab)).GetComponent<UITab>().tabType = InGameItem.ItemType.Character;
        Child(shop, "GloveTab", typeof(UITab)).GetComponent<UITab>().tabType = InGameItem.ItemType.Glove;
        return shop;
    }

    /// <summary>The characters, gloves and jetpack the preview takes from the pool.</summary>
    static void AddModels(List<GameObject> list)
    {
        // Model IDs come from the same XML catalogs the game's data files hold, so every character
        // and glove the catalogs name has a pooled model. Only the characters get a filled
        // PlayerCharacter.
        foreach (string id in CatalogIds("Characters.xml"))
        {
            var model = TestWorld.Prefab(id, Tags.GameTags.Player, typeof(Animator), typeof(PlayerCharacter));
            Fill(model.GetComponent<PlayerCharacter>());
            list.Add(model);
        }
        foreach (string id in CatalogIds("Gloves.xml"))
            list.Add(TestWorld.Prefab(id, Tags.GameTags.Player));
        var jetPack = TestWorld.Prefab("JetPack", Tags.GameTags.Misc, typeof(JetPack));
        Fill(jetPack.GetComponent<JetPack>());
        list.Add(jetPack);
    }

    /// <summary>
    /// Yields the id attribute of each child of the catalog's root. An element without one yields
    /// null.
    /// </summary>
    static IEnumerable<string> CatalogIds(string file) =>
        System.Xml.Linq.XDocument.Parse(SplashScene.DataFile(file).text).Root.Elements().Select(e => (string)e.Attribute("id"));

    /// <summary>The first item of the list sold for gems.</summary>
    static InGameItem ForGems(List<InGameItem> items) => items.First(i => i._CostType == InGameItem.CostType.Gems && i._Cost > 0);

    /// <summary>The icons the sprites manager holds, one per catalog item, so each tile shows whose it is.</summary>
    static void AddIcons()
    {
        // Each item ID is loaded as a sprite from Resources. TileFor and the tile-order checks
        // rely on the sprite's name equalling the item's ID.
        foreach (string id in Items.GetAllItemIDS())
            VELTEREL_WB_Singleton<SpritesManager>.Instance.allSprites.Add(Resources.Load<Sprite>(id));
    }

    /// <summary>
    /// Single throws unless exactly one tile shows the item's sprite, so both a missing tile and a
    /// duplicate icon fail here.
    /// </summary>
    static UIInGameItem TileFor(UIInGameItemsLoader loader, InGameItem item) =>
        loader.ContentParent.GetComponentsInChildren<UIInGameItem>().Single(t => t.ItemImage.sprite.name == item._ID);

    static GameObject Notification() => Screen("UI_Notification", typeof(UINotification), typeof(UIInfoNotification));

    static GameObject MainMenu() => Screen("UI_MainMenu", typeof(UIMainMenu));

    static GameObject Hud() => Screen("UI_Hud", typeof(UIHud));

    /// <summary>The skin selector scene: a camera and the 3D preview.</summary>
    static void AddSkinSelectorScene()
    {
        SceneManager.AddToBuild(GameLevels.SkinSelector.ToString(), () =>
        {
            new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            var display = new GameObject("CharacterDisplay");
            display.SetActive(false);
            Fill(display.AddComponent<CharacterDisplay>());
            display.SetActive(true);
        });
    }

    /// <summary>
    /// Looks only under the UI tag, so just prefabs pooled with that tag can be fetched this way.
    /// </summary>
    static T Get<T>(string name) => VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, name).GetComponent<T>();

    /// <summary>
    /// FindObjectOfType skips inactive objects, so a closed or pooled menu reads as null here.
    /// </summary>
    static T Live<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    static GameManager Game => VELTEREL_WB_Singleton<GameManager>.Instance;
    static GameDataManager Data => VELTEREL_WB_Singleton<GameDataManager>.Instance;
    static CharacterDataManager Items => VELTEREL_WB_Singleton<CharacterDataManager>.Instance;

    /// <summary>
    /// Returns the text of the last notification found, or null when no notification is live.
    /// </summary>
    static string Toast() => UnityEngine.Object.FindObjectsOfType<UIInfoNotification>().Select(n => n.infoText.text).LastOrDefault();

    // ---------- Shop ----------

    [Fact]
    public void Shop_OpensFromTheMainMenu_ListsTilesPerTab_BuysAndSelects_AndTheChoiceSurvivesARestart()
    {
        TestWorld.Boot(prefabs: list =>
        {
            list.Add(MainMenu()); list.Add(ShopScreen()); list.Add(Notification());
            list.Add(Screen("UI_InGameItem", typeof(UIInGameItem)));
            AddModels(list);
        });
        // The CharacterDisplay the test reads comes from the skin selector scene, which is
        // registered here before the shop opens.
        AddSkinSelectorScene();
        AddIcons();
        Get<UIMainMenu>("UI_MainMenu").OpenCharacterSelectMenu();
        // The shop appears over several frames, so frames run until the loader exists and has
        // placed at least one tile, within the bound of 10.
        Assert.True(Frames.RunUntil(() => Live<UIInGameItemsLoader>() != null && Live<UIInGameItemsLoader>().ContentParent.transform.childCount > 0, 10));

        var loader = Live<UIInGameItemsLoader>();
        var tiles = loader.ContentParent.GetComponentsInChildren<UIInGameItem>();
        // Tiles are expected in catalog order, compared by sprite name.
        Assert.Equal(Items.GetAllCharacterIDS(), tiles.Select(t => t.ItemImage.sprite.name));
        var display = Live<CharacterDisplay>();
        string first = Items.GetAllCharacterIDS()[0];
        // The preview starts on the first character's model.
        Assert.Equal(first, display.placeholder.GetChild(0).name);

        // A tile sold for gems: locked, so Select only previews it; the gems are given, then Buy
        // takes them.
        InGameItem bought = ForGems(Items.GetAllCharactersData());
        var gemsTile = TileFor(loader, bought);
        Assert.True(gemsTile.GemsCostObj.activeSelf);
        // Selecting a locked tile changes only the preview, not the saved selection.
        gemsTile.Select();
        Assert.Equal(bought._ID, display.placeholder.GetChild(0).name);
        Assert.Equal(first, Data.GetCurrentSelectedCharacter());
        int gems = Game.GetGemsBalance();
        // The exact price is given first, so a correct purchase brings the balance back to its
        // starting value.
        Game.GiveVirtualCurrency(CurrencyType.Gems, bought._Cost);
        gemsTile.Buy();
        Assert.Equal(gems, Game.GetGemsBalance());
        Assert.True(Items.IsItemUnlocked(bought._ID));
        Assert.Equal(bought._ID, Data.GetCurrentSelectedCharacter());
        // The bought tile shows as unlocked and selected, and the first tile loses its selector.
        Assert.True(gemsTile.UnlockedObj.activeSelf && gemsTile.Selector.enabled);
        Assert.False(tiles[0].Selector.enabled);
        Assert.Equal(bought._ID, display.placeholder.GetChild(0).name);

        // The glove tab lists the gloves in place of the characters.
        loader.GetComponentsInChildren<UITab>().Single(t => t.tabType == InGameItem.ItemType.Glove).Select();
        // The glove tab refills the same content parent with one tile per glove, again in catalog
        // order.
        Assert.Equal(Items.GetAllGloveIDS(), loader.ContentParent.GetComponentsInChildren<UIInGameItem>().Select(t => t.ItemImage.sprite.name));

        // A restart from the same save keeps the unlock, the selection and the balance.
        TestWorld.Boot(newSaveFolder: false);
        // This boot reused the save folder, so the unlock, the selection and the gems were read
        // back from the save.
        Assert.True(Items.IsItemUnlocked(bought._ID));
        Assert.Equal(bought._ID, Data.GetCurrentSelectedCharacter());
        Assert.Equal(gems, Game.GetGemsBalance());
    }

    [Fact]
    public void Shop_Buy_WithoutEnoughGemsShowsTheToast_AndAFailedSaveNeverGrantsAnUnpaidItem()
    {
        TestWorld.Boot(prefabs: list =>
        {
            list.Add(ShopScreen()); list.Add(Notification());
            list.Add(Screen("UI_InGameItem", typeof(UIInGameItem)));
            AddModels(list);
        });
        AddIcons();
        // The shop is taken straight from the pool and initialized by hand, without the main menu
        // or the skin selector scene.
        var shop = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_CharacterSelector");
        shop.GetComponent<IInitialize>().Initialize();
        InGameItem item = ForGems(Items.GetAllCharactersData());
        var gemsTile = TileFor(shop.GetComponent<UIInGameItemsLoader>(), item);
        Game.ConsumeVirtualCurrency(CurrencyType.Gems, Game.GetGemsBalance());
        // The balance is set to one gem short of the price.
        Game.GiveVirtualCurrency(CurrencyType.Gems, item._Cost - 1);

        gemsTile.Buy();
        Assert.Equal("NOT ENOUGH GEMS!", Toast());
        Assert.False(Items.IsItemUnlocked(item._ID));
        Assert.Equal(item._Cost - 1, Game.GetGemsBalance());

        // With the save file held open elsewhere every save throws; the item must not be had for free.
        Game.GiveVirtualCurrency(CurrencyType.Gems, 1);
        // FileShare.None keeps MPData.MPS locked for the whole block, so the save made during Buy
        // throws, and the test expects that IOException to escape Buy.
        using (File.Open(Path.Combine(Application.persistentDataPath, "MPData.MPS"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            Assert.ThrowsAny<IOException>(() => gemsTile.Buy());
        }
        // Afterwards the item may not be both unlocked and still unpaid: with the balance at the
        // full price, an unlock would mean it was had for free.
        Assert.False(Items.IsItemUnlocked(item._ID) && Game.GetGemsBalance() == item._Cost);
    }

    // ---------- Settings and audio ----------

    [Fact]
    public void SettingsMenu_FromTheMainMenu_MutesAndStopsVibration_BothKeptAcrossLoadsAndRestarts()
    {
        // The prefab is kept because the mixer can only be taken from AudioManager after the boot,
        // and is then put on it.
        GameObject settingsPrefab = null;
        TestWorld.Boot(prefabs: list =>
        {
            list.Add(MainMenu()); list.Add(Hud());
            list.Add(settingsPrefab = Screen("UI_SettingsMenu", typeof(UISettingsMenu)));
            AddModels(list);
        });
        var mixer = VELTEREL_WB_Singleton<AudioManager>.Instance.masterMixer;
        settingsPrefab.GetComponent<UISettingsMenu>().masterMixer = mixer;
        AddSkinSelectorScene();

        var mainMenu = Get<UIMainMenu>("UI_MainMenu");
        mainMenu.OpenSettingsMenu();
        // Opening settings hides the main menu.
        Assert.False(mainMenu.gameObject.activeSelf);
        var settings = Live<UISettingsMenu>();
        Assert.True(settings.VolumeOn.enabled && settings.VibrateOn.activeSelf);

        settings.SetSoundOnOff();
        // Muting sets masterVol to −80 and swaps the volume images. Turning vibration off clears
        // Game.canVibrate.
        Assert.True(mixer.GetFloat("masterVol", out float vol) && vol == -80f);
        Assert.True(settings.VolumeOff.enabled && !settings.VolumeOn.enabled);
        settings.ToggleVibrate();
        Assert.False(Game.canVibrate);
        Assert.True(settings.VibrateOff.activeSelf && !settings.VibrateOn.activeSelf);

        settings.CloseMenu();
        Assert.False(settings.gameObject.activeSelf);
        Assert.True(Live<UIMainMenu>() != null && Live<UIHud>() != null);

        // A scene load reapplies the saved mute through AudioManager.InitSoundVolumes.
        mixer.SetFloat("masterVol", 0f);
        // The mixer was reset to 0 by hand, so a −80 after this load can only come from the saved
        // mute.
        VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.SkinSelector);
        Frames.Run(2);
        Assert.True(mixer.GetFloat("masterVol", out vol) && vol == -80f);

        // A restart keeps vibration off; toggling back turns sound and vibration on.
        TestWorld.Boot(newSaveFolder: false, prefabs: list => list.Add(settingsPrefab = Screen("UI_SettingsMenu", typeof(UISettingsMenu))));
        // The new boot brings a new AudioManager and a new prefab, so the mixer is fetched again
        // and set on the new settings prefab before Initialize.
        Assert.False(Game.canVibrate);
        mixer = VELTEREL_WB_Singleton<AudioManager>.Instance.masterMixer;
        Assert.True(mixer.GetFloat("masterVol", out vol) && vol == -80f);
        settingsPrefab.GetComponent<UISettingsMenu>().masterMixer = mixer;
        settings = Get<UISettingsMenu>("UI_SettingsMenu");
        settings.Initialize();
        Assert.True(settings.VolumeOff.enabled && settings.VibrateOff.activeSelf);
        // Toggling both back restores 0 on masterVol and allows vibration again.
        settings.SetSoundOnOff();
        settings.ToggleVibrate();
        Assert.True(Game.canVibrate);
        Assert.True(mixer.GetFloat("masterVol", out vol) && vol == 0f);
    }

    [Fact]
    public void SettingsPanel_SlidersDriveTheMixer_SaveKeepsThem_MinimumIsSilence_CreditsOpen()
    {
        TestWorld.Boot(prefabs: list => list.Add(Screen("UI_Credits")));
        var mixer = VELTEREL_WB_Singleton<AudioManager>.Instance.masterMixer;
        var panel = new GameObject("UI_Settings");
        // The panel stays inactive while the slider ranges and listeners are set, and is switched
        // on only afterwards.
        panel.SetActive(false);
        var settings = panel.AddComponent<UISettings>();
        Fill(settings);
        // Both volume sliders run from −40 to 0, and their listeners are wired here by hand.
        settings.musicControl.minValue = settings.soundEffectControl.minValue = -40f;
        settings.musicControl.maxValue = settings.soundEffectControl.maxValue = 0f;
        settings.SensitivitySlider.maxValue = 2f;
        settings.musicControl.onValueChanged.AddListener(settings.SetMusicVolume);
        settings.soundEffectControl.onValueChanged.AddListener(settings.SetSoundEffectsVolume);
        int changes = 0;
        UISettings.settingsChanged += () => changes++;
        panel.SetActive(true);

        settings.musicControl.value = -12f;
        // The slider minimum, −40, is expected to reach the mixer as −80, while −12 passes through
        // unchanged.
        settings.soundEffectControl.value = -40f;
        Assert.True(mixer.GetFloat("musicVol", out float music) && music == -12f);
        Assert.True(mixer.GetFloat("sfxVol", out float sfx) && sfx == -80f);
        settings.muteToggle.isOn = true;
        settings.SetSoundOnOff(settings.muteToggle);
        Assert.True(mixer.GetFloat("masterVol", out float master) && master == -80f);
        // Only one settingsChanged event is expected across both slider moves and the mute.
        Assert.Equal(1, changes);
        Assert.Equal(-12f, PlayerPrefs.GetFloat("MusicVolume", 0f));
        Assert.Equal(1, PlayerPrefs.GetInt("MuteToggle", 0));

        settings.CloseMenu();
        Assert.False(panel.activeSelf);
        // Mixer and slider are set to 0 while the panel is closed. Reopening is expected to bring
        // back −12 from PlayerPrefs and push it to the mixer.
        mixer.SetFloat("musicVol", 0f);
        settings.musicControl.value = 0f;
        panel.SetActive(true);
        Assert.Equal(-12f, settings.musicControl.value);
        Assert.True(mixer.GetFloat("musicVol", out music) && music == -12f);
        Assert.True(settings.muteToggle.isOn);

        settings.OpenCredits();
        Assert.NotNull(GameObject.Find("UI_Credits"));
    }

    [Fact]
    public void Audio_PlaysClipsByNameFromResources_TracksEverySource_StopsMusic_AndClicksOnPointerDown()
    {
        TestWorld.Boot();
        var audio = VELTEREL_WB_Singleton<AudioManager>.Instance;
        var click = new AudioClip { name = "UIClick", length = 0.1f };
        // The click clip is registered under Audio/UIClick and removed in finally, so it does not
        // outlive this test.
        Resources.assets["Audio/UIClick"] = click;
        try
        {
            var button = new GameObject("Button").AddComponent<UIPlayClickSound>();
            // A pointer-down alone plays the click, routed through the sound-effects group.
            button.OnPointerDown(new PointerEventData(null));
            Assert.Contains(audio.playingSources, s => s.clip == click && s.isPlaying && s.outputAudioMixerGroup == audio.soundEffectsGroup);
        }
        finally { Resources.assets.Remove("Audio/UIClick"); }

        // Past the four pooled sources a new one is made; it is tracked like the rest, so it can be stopped.
        var loops = Enumerable.Range(0, 5).Select(i => audio.PlayAudioClip("Loop" + i, 1f, 1f, true)).ToList();
        // Each source plays the clip asked for by name. Five loops exceed the four pooled sources,
        // so the fifth is a new source, which must still appear in loopingSources to be stoppable.
        Assert.All(loops, s => Assert.Equal("Loop" + loops.IndexOf(s), s.clip.name));
        Assert.Contains(loops[4], audio.loopingSources);
        // A 0.1 s fade, checked after 0.2 s.
        audio.StopAudioSource(loops[4], 0.1f);
        Frames.RunSeconds(0.2f);
        Assert.False(loops[4].isPlaying);

        // StopMusic fades the playlist out and calls back.
        audio.PlayPlayList(new List<AudioClip> { new AudioClip { name = "Song" } });
        // Two frames let the playlist start.
        Frames.Run(2);
        Assert.True(audio.IsMusicPlaying());
        bool stopped = false;
        // StopMusic fades the music out and then calls back, and 0.5 s is enough for both.
        audio.StopMusic(() => stopped = true);
        Frames.RunSeconds(0.5f);
        Assert.True(stopped);
        Assert.False(audio.IsMusicPlaying());

        // A list not looped plays once; a list asked for while the last one fades replaces it, and
        // once stopped nothing of either plays on.
        audio.PlayPlayList(new List<AudioClip> { new AudioClip { name = "Once" } }, 0.75f, false);
        // This list is played once, without looping.
        Frames.Run(2);
        Assert.True(audio.IsMusicPlaying());
        // Two requests in a row: half a second later only the second is expected to play, ignoring
        // the click and loop sources.
        audio.PlayPlayList(new List<AudioClip> { new AudioClip { name = "First" } });
        audio.PlayPlayList(new List<AudioClip> { new AudioClip { name = "Second" } });
        Frames.RunSeconds(0.5f);
        Assert.Equal(new[] { "Second" }, audio.GetComponents<AudioSource>().Where(s => s.isPlaying && s.clip.name != "UIClick" && !s.clip.name.StartsWith("Loop")).Select(s => s.clip.name));
        audio.StopMusic(() => { });
        // After 2.5 s more, nothing from either list is still playing.
        Frames.RunSeconds(2.5f);
        Assert.False(audio.IsMusicPlaying());
        Assert.DoesNotContain(audio.GetComponents<AudioSource>(), s => s.isPlaying && (s.clip.name == "First" || s.clip.name == "Second"));
    }

    // ---------- Menus ----------

    [Fact]
    public void MainMenu_ButtonsOpenTheirScreens_AndTheIAPMenuCloses()
    {
        TestWorld.Boot(prefabs: list =>
        {
            list.Add(MainMenu());
            list.Add(Screen("UI_IAPMenu", typeof(UIGemsIAPMenu)));
            list.Add(Screen("UI_OfflineGemsMenu", typeof(UIOfflineGemsMenu)));
            list.Add(Screen("UI_Tutorial", typeof(UITutorial)));
        });
        var menu = Get<UIMainMenu>("UI_MainMenu");
        // On a fresh save, Initialize is expected to leave both indicators hidden.
        menu.Initialize();
        Assert.False(menu.NewItemIndicator.activeSelf);
        Assert.False(menu.OfflineGemsIndicator.activeSelf);

        // The IAP store opens over the main menu, which stays active, whereas the offline menu
        // below replaces it.
        menu.OpenIAPStore();
        var iap = Live<UIGemsIAPMenu>();
        Assert.True(menu.gameObject.activeSelf && iap.gameObject.activeSelf);
        iap.CloseMenu();
        Assert.False(iap.gameObject.activeSelf);

        menu.OpenTutorialMenu();
        var tutorialMenu = Live<UITutorial>();
        // Two frames let the tutorial video start.
        Frames.Run(2);
        Assert.True(tutorialMenu.videoPlayer.isPlaying);

        menu.OpenOfflineGemsMenu();
        Assert.False(menu.gameObject.activeSelf);
        var offline = Live<UIOfflineGemsMenu>();
        // The offline menu shows the same cost that GetNextGemsPerHourUpgradeCost returns.
        Assert.Equal(Game.GetNextGemsPerHourUpgradeCost().ToString(), offline.UpgradeCostText.text);
        offline.CloseMenu();
        // Closing the offline menu brings a main menu back, so it is looked up again.
        menu = Live<UIMainMenu>();
        Assert.NotNull(menu);

        menu.PlayGame();
        Assert.False(menu.gameObject.activeSelf);

        // PlayGame closed the old menu, so a fresh one is taken from the pool. The tutorial load
        // then sets both tutorial flags and requests MainLevel.
        menu = Get<UIMainMenu>("UI_MainMenu");
        menu.LoadTutorialLevel();
        Assert.True(Game.isTempTutorialLoad && Game.isTutorialLevel);
        Assert.Equal("MainLevel", SceneManager.requested.Last());
    }

    [Fact]
    public void Hud_ShowsTargetAndLevel_OpensLevelUpSettingsAndCustomizer_OffersNoAds()
    {
        TestWorld.Boot(prefabs: list =>
        {
            list.Add(MainMenu()); list.Add(Hud()); list.Add(ShopScreen());
            list.Add(Screen("UI_InGameItem", typeof(UIInGameItem)));
            list.Add(Screen("UI_SettingsMenu", typeof(UISettingsMenu)));
            list.Add(Screen("UI_LevelUpMenu", typeof(UILevelUpMenu)));
            AddModels(list);
        });
        // A highscore of 1230 against the next target of 1500, and three logged plays, which the
        // HUD shows as level 3.
        Data.SetHighscore(1230);
        for (int i = 0; i < 3; i++) VELTEREL_WB_Singleton<GameStatistics>.Instance.LogIncreasingStat("STAT_PLAY_COUNT", 1);
        var menu = Get<UIMainMenu>("UI_MainMenu");
        var hud = Get<UIHud>("UI_Hud");
        hud.Init();
        Assert.Equal("1500m", hud.NextTargetText.text);
        Assert.Equal("Level up at 1500m", hud.NextTargetMsgText.text);
        Assert.Equal("3", hud.CurrLevelText.text);
        Assert.True(hud.NoAdsObj.activeSelf);
        Assert.False(hud.TapTutorialObj.activeSelf);
        Frames.RunSeconds(1.5f);
        // After the fill animation the slider reads 1230 / 1500 = 0.82.
        Assert.Equal(0.82f, hud.CurrHighscoreSlider.value, 2);
        hud.OnNoAdsClick();
        // Clicking No Ads leaves the remove-ads item balance at 0.
        Assert.Equal(0, VirtualStorage.GetItemBalance("velterel_jd_remove_ads"));

        hud.OpenLevelUpMenu();
        var levelUp = Live<UILevelUpMenu>();
        Assert.Equal("Level 3", levelUp.LevelText.text);
        Assert.Equal("Fuel +6%", levelUp.Param1Text.text);
        Assert.Equal("Money +6%", levelUp.Param2Text.text);
        // Returning the menu to the pool is what ends it.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(levelUp.gameObject);

        // Shown after a level-up: the previous level first, the new one after the pops; the
        // callback runs when the menu goes back.
        bool closed = false;
        // Init(true, …) first shows the level before the level-up (2, Money +3%), then after 3 s
        // the new one (3, +6% for each), and the callback waits until the menu goes back to the
        // pool.
        levelUp = Get<UILevelUpMenu>("UI_LevelUpMenu");
        levelUp.Init(true, () => closed = true);
        Assert.Equal("Level 2", levelUp.LevelText.text);
        Assert.Equal("Money +3%", levelUp.Param2Text.text);
        Assert.True(levelUp.fx.isPlaying);
        Frames.RunSeconds(3f);
        Assert.Equal("Level 3", levelUp.LevelText.text);
        Assert.Equal("Fuel +6%", levelUp.Param1Text.text);
        Assert.Equal("Money +6%", levelUp.Param2Text.text);
        Assert.False(closed);
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(levelUp.gameObject);
        Assert.True(closed);

        hud.OpenSettings();
        // Opening settings from the HUD hides both the main menu and the HUD.
        Assert.False(menu.gameObject.activeSelf);
        Assert.False(hud.gameObject.activeSelf);
        Assert.NotNull(Live<UISettingsMenu>());

        AddSkinSelectorScene();
        hud = Get<UIHud>("UI_Hud");
        hud.OpenCharacterCustomizer();
        // The customizer fills one tile per character, which is the count waited for here.
        Assert.True(Frames.RunUntil(() => Live<UIInGameItemsLoader>()?.ContentParent.transform.childCount == Items.GetAllCharacterIDS().Count, 10));
    }

    [Fact]
    public void GameOver_ShowsScores_SuggestsNewItemsThatOpenTheShop_AndRestarts()
    {
        TestWorld.Boot(prefabs: list =>
        {
            list.Add(Screen("UI_GameOver", typeof(UIGameOver)));
            list.Add(Screen("UI_ItemSuggestMenu", typeof(UIItemSuggestMenu)));
            list.Add(Screen("UI_Icon", typeof(Image)));
            list.Add(ShopScreen());
            list.Add(Screen("UI_InGameItem", typeof(UIInGameItem)));
            AddModels(list);
        });
        // A highscore of 900 is above the 420 scored, so there is no new record.
        Data.SetHighscore(900);
        InGameItem glove = ForGems(Items.GetAllGlovesData());
        // Gems are set to exactly the glove's price. The count covers every gem-priced item at or
        // below that price, looking each ID up as a character first and then as a glove.
        Game.GiveVirtualCurrency(CurrencyType.Gems, glove._Cost - Game.GetGemsBalance());
        int affordable = Items.GetAllItemIDS().Select(id => Items.GetCharacterData(id) ?? Items.GetGloveData(id))
            .Count(i => i._CostType == InGameItem.CostType.Gems && i._Cost > 0 && i._Cost <= glove._Cost);
        var gameOver = Get<UIGameOver>("UI_GameOver");
        gameOver.Initialize(420);
        Assert.Equal("420", gameOver.CurrScoreText.text);
        Assert.Equal("900", gameOver.BestScoreText.text);
        Assert.Equal("YOU SCORED", gameOver.ScoreStatus.text);
        Assert.False(gameOver.NewRecordStarObj.activeSelf);

        // The gems now buy a glove: it is suggested 1.5 s later, and "show me" opens the shop.
        Frames.RunSeconds(1.6f);
        // The suggestion header and its number of children both equal that count.
        var suggest = Live<UIItemSuggestMenu>();
        Assert.Equal($"Unlocked! ({affordable})", suggest.headerText.text);
        Assert.Equal(affordable, suggest.content.childCount);
        AddSkinSelectorScene();
        suggest.ShowMeClick();
        Assert.True(Frames.RunUntil(() => Live<UIInGameItemsLoader>()?.ContentParent.transform.childCount == Items.GetAllCharacterIDS().Count, 10));
        // Returning the suggest menu to the pool empties its content.
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(suggest.gameObject);
        Assert.Equal(0, suggest.content.childCount);

        gameOver = Get<UIGameOver>("UI_GameOver");
        // Restarting requests MainLevel after a frame.
        gameOver.RestartGame();
        Frames.Run();
        Assert.Equal("MainLevel", SceneManager.requested.Last());
    }

    [Fact]
    public void PopUp_ConfirmCancelOk_Toast_AndResumeCountdown()
    {
        TestWorld.Boot(prefabs: list =>
        {
            list.Add(Screen("UI_PopUp", typeof(UIPopUpHelper)));
            list.Add(Notification());
            list.Add(Screen("UI_ResumeGame", typeof(UIResumeGame)));
        });
        var answers = new List<bool>();
        var popUp = Get<UIPopUpHelper>("UI_PopUp");
        // Confirm answers true and Cancel answers false. Each closes the popup, so it is fetched
        // from the pool again.
        popUp.Initialize("Spend 10 gems?", "Sure?", answers.Add);
        Assert.Equal("Sure?", popUp.PopUpTitle.text);
        Frames.Run();
        popUp.Confirm();
        Frames.Run();
        Assert.False(popUp.gameObject.activeSelf);
        popUp = Get<UIPopUpHelper>("UI_PopUp");
        // The two-argument Initialize keeps the default title.
        Assert.Equal("Are You Sure?", popUp.PopUpTitle.text);
        popUp.Initialize("Spend 10 gems?", answers.Add);
        Frames.Run();
        popUp.Cancel();
        Frames.Run();
        Assert.Equal(new[] { true, false }, answers);
        popUp = Get<UIPopUpHelper>("UI_PopUp");
        // The message-only form has no callback: Ok closes it and adds no answer.
        popUp.Initialize("Saved!");
        popUp.Ok();
        Assert.False(popUp.gameObject.activeSelf);
        Assert.Equal(2, answers.Count);

        VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("HELLO", UISystem.NotificationLocation.Top);
        var toast = Live<UINotification>();
        Assert.Equal("HELLO", Toast());
        // The toast is gone by 2.6 s.
        Frames.RunSeconds(2.6f);
        Assert.False(toast.gameObject.activeSelf);

        // Paused: the 3-2-1 countdown runs on real time, then time eases back to 1.
        Game.isResuming = true;
        var resume = Get<UIResumeGame>("UI_ResumeGame");
        resume.Initialize();
        Assert.Equal("3", resume.CountdownText.text);
        // With timeScale at 0, game time stands still, so only waits on real time can advance the
        // countdown.
        Time.timeScale = 0f;
        resume.ResumeGame();
        Assert.False(resume.ResumeButtonObj.activeSelf);
        // Each step takes about a second: 3, 2, 1, then empty. A further 1.6 s brings timeScale
        // back to 1, clears isResuming and closes the screen.
        Frames.RunSeconds(1.05f);
        Assert.Equal("2", resume.CountdownText.text);
        Frames.RunSeconds(1f);
        Assert.Equal("1", resume.CountdownText.text);
        Frames.RunSeconds(1f);
        Assert.Equal("", resume.CountdownText.text);
        Frames.RunSeconds(1.6f);
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Game.isResuming);
        Assert.False(resume.gameObject.activeSelf);
    }
}
