/*
 * Drives the main level through MainLevel.Load and then calls engine callbacks by hand: meter
 * stops, charge animation events, trigger messages and touches. Time moves only through
 * Frames.Run, RunSeconds and RunUntil. Results are read off live scene objects found by name, off
 * singleton managers and off saved stats and PlayerPrefs. Each test loads its own level first,
 * because the shared helpers (Live, Stat, Punch) look objects up in whatever scene is loaded and
 * need the singletons that the load creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The main level's load and the run: punch, track, player, weather.</summary>
public class RunTests
{
    /// <summary>
    /// Walks every Transform in the scene and keeps the GameObjects whose name matches exactly and
    /// that are active in the hierarchy. A pooled object that has been returned is inactive, so a
    /// menu sent back to the pool counts as absent.
    /// </summary>
    static GameObject[] LiveAll(string name) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name && g.activeInHierarchy).ToArray();

    /// <summary>
    /// Returns the first live match or null, and the tests treat null as "not on screen".
    /// </summary>
    static GameObject Live(string name) => LiveAll(name).FirstOrDefault();

    /// <summary>
    /// Reads through the GameStatistics singleton, so it only works after a level load has created
    /// it.
    /// </summary>
    static int Stat(string id) => GameStatistics.Instance.GetStatValue(id);

    /// <summary>The tap on the meter, then the charge animation's events as the Animator sends them.</summary>
    static PlayerCharacter Punch(float meterX)
    {
        var meter = Object.FindObjectOfType<UIPlayMeter>();
        // The rating comes from the slider's x at the moment of the stop, so the position has to
        // be set before OnSliderStop.
        meter.slider.anchoredPosition = new Vector2(meterX, 0f);
        meter.OnSliderStop();
        // The character is looked up under the local player after the stop, the same path the
        // tests use for asserts.
        var character = GameManager.Instance.LocalPlayer.GetComponentInChildren<PlayerCharacter>();
        // Calls the three animation events in the order the Animator fires them. The meter test
        // shows that onGameStart fires only after the last one, so a run has not begun until all
        // three have been called.
        character.OnChargeStart();
        character.OnChargeComplete();
        character.OnChargeAnimComplete();
        return character;
    }

    [Fact]
    public void MainLevelLoadSetsUpWeatherTrackPlayerMenusAndSaves()
    {
        GameManager game = MainLevel.Load();

        Assert.Equal(WeatherType.Clear, game.currWeather);
        // The clear-weather sky colour. The weather test checks that the cycle comes back to this
        // same value.
        Assert.Equal(VELTEREL_Utilities.hexToColor("0081FFFF"), game.BGMat.GetColor("_TopColor"));
        Assert.Equal("Platform_DEF", EnvironmentGenerator.Instance.defaultBlockObj.name);
        Assert.Equal("Ball", game.LocalPlayer.name);
        // The ball starts two units above the origin, and run progress is later measured along z
        // from here.
        Assert.Equal(new Vector3(0f, 2f, 0f), game.LocalPlayer.transform.position);
        Assert.Equal("Char_Basic", game.LocalPlayer.GetComponentInChildren<PlayerCharacter>().name);
        Assert.NotNull(Live("UI_MainMenu"));
        // The HUD's first distance target after a fresh load.
        Assert.Equal("500m", Live("UI_Hud").GetComponent<UIHud>().NextTargetText.text);
        Assert.Null(Live("UI_LevelUpMenu"));
        Assert.Equal(1, Stat("STAT_PLAYER_LEVEL"));
        // Loading writes the save file under persistentDataPath.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "MPData.MPS")));
    }

    [Fact]
    public void ReloadAfterTheFirstPlayTopsUpCashShowsLevelUpThenUnlocksAndPaysOffline()
    {
        GameManager game = MainLevel.Load();
        // The current HUD goes back to the pool, so after the reload the only live HUD is the one
        // that load places.
        ObjectPool.Instance.ReturnItemToPool(Live("UI_Hud"));
        // Prepares a returning player before reloading: one recorded play, 50 cash, 500 gems, a
        // 600 highscore, the level-up flag set and an offline stamp two hours back.
        GameStatistics.Instance.LogIncreasingStat("STAT_PLAY_COUNT", 1);
        game.GiveVirtualCurrency(CurrencyType.Cash, 50);
        game.GiveVirtualCurrency(CurrencyType.Gems, 500);
        GameDataManager.Instance.SetHighscore(600);
        game.showLevelUp = true;
        GameUpgradesData upgrades = GameDataManager.Instance.GetGameUpgradesData();
        upgrades.LastOfflineStamp = DateTime.UtcNow.AddHours(-2);
        GameDataManager.Instance.SetGameUpgradesData(upgrades);

        LevelLoader.Instance.LoadLevel(GameLevels.MainLevel, true);
        // One frame lets the reloaded level's start-up logic run before anything is checked.
        Frames.Run();

        // Cash goes from 50 to 200, which is a raise to a floor of 200 and not an addition of 200.
        // The later check with 300 on hand shows that nothing is added once the balance is above
        // the floor.
        Assert.Equal(200, game.GetCurrencyBalance(CurrencyType.Cash));
        Assert.True(Live("UI_Hud").GetComponent<UIHud>().UpgradeTutorialObj.activeSelf);
        // The level-up flag together with the recorded play takes the player level from 1 to 2.
        Assert.Equal(2, Stat("STAT_PLAYER_LEVEL"));
        GameObject levelUp = Live("UI_LevelUpMenu");
        Assert.NotNull(levelUp);
        // The unlock menu is not up while the level-up menu is live. Returning the level-up menu
        // to the pool is what brings it up, so these steps must run in this order.
        Assert.Null(Live("UI_ItemSuggestMenu"));
        ObjectPool.Instance.ReturnItemToPool(levelUp);
        Assert.StartsWith("Unlocked! (", Live("UI_ItemSuggestMenu").GetComponent<UIItemSuggestMenu>().headerText.text);
        // The earnings text is two hours times the per-hour rate, matching the stamp set two hours
        // back. For example, a rate of 30 per hour would show "$ 60".
        Assert.Equal("$ " + (2 * game.GetCurrentOfflineRewardsPerHour()),
            Live("UI_OfflineRewardMenu").GetComponent<UICollectPopUp>().EarningsText.text);

        // A later load with cash already above 200 gives nothing more.
        game.GiveVirtualCurrency(CurrencyType.Cash, 100);
        LevelLoader.Instance.LoadLevel(GameLevels.MainLevel, true);
        Frames.Run();
        Assert.Equal(300, game.GetCurrencyBalance(CurrencyType.Cash));
    }

    [Fact]
    public void StoppingTheMeterPunchesAndTheChargeAnimationStartsTheRun()
    {
        GameManager game = MainLevel.Load();
        var stops = new List<(SliderStopType type, float force)>();
        GameManager.onSliderStop += (type, force) => stops.Add((type, force));
        int starts = 0;
        GameManager.onGameStart += () => starts++;
        var meter = Object.FindObjectOfType<UIPlayMeter>();
        var character = game.LocalPlayer.GetComponentInChildren<PlayerCharacter>();

        meter.slider.anchoredPosition = Vector2.zero;
        meter.OnSliderStop();
        // A stop at x = 0, the meter's centre, is rated Perfect with a force of 5.5, and the event
        // is raised exactly once.
        Assert.Equal((SliderStopType.Perfect, 5.5f), stops.Single());
        Assert.Contains("Charge", character.GetComponent<Animator>().triggers);
        // The Charge trigger is set but the run has not started, because the start waits on the
        // animation events.
        Assert.Equal(0, starts);
        character.OnChargeStart();
        // The perfect-charge effect plays only between charge start and charge complete.
        Assert.True(character.PerfectChargeFX.isPlaying);
        character.OnChargeComplete();
        Assert.False(character.PerfectChargeFX.isPlaying);
        character.OnChargeAnimComplete();

        Assert.Equal(1, starts);
        Assert.True(game.isGameInProgress);
        Assert.NotNull(Live("UI_MainGame"));
        Assert.Null(Live("UI_MainMenu"));
        // Ten frames of an active run move the player forward by more than half a unit.
        Frames.Run(10);
        Assert.True(game.LocalPlayer.transform.localPosition.z > 0.5f);
    }

    [Fact]
    public void ACharacterBackInThePoolLeavesItsGlovesAndJetPackToWhoeverTakesThemNext()
    {
        GameManager game = MainLevel.Load();
        var character = game.LocalPlayer.GetComponentInChildren<PlayerCharacter>();
        // Returning the character to the pool, then taking its glove (picked by the currently
        // selected glove) and the jet pack back out, hands those objects to the test.
        ObjectPool.Instance.ReturnItemToPool(character.gameObject);
        GameObject glove = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.Player, GameDataManager.Instance.GetCurrentSelectedGlove());
        GameObject jetPack = ObjectPool.Instance.GetItemFromPool(Tags.GameTags.Misc, "JetPack");

        // Re-initialising the pooled character must not take back items that someone else now
        // holds. They stay active and keep parents other than the character's holders.
        character.Init();
        Assert.True(glove.activeSelf && jetPack.activeSelf);
        Assert.NotEqual(glove.transform.parent, character.leftGloveTransform);
        Assert.NotEqual(jetPack.transform.parent, character.jetPackHolder);
    }

    [Fact]
    public void MeterRatingFollowsDistanceFromCentreAndCountsPerfects()
    {
        GameManager game = MainLevel.Load();
        var stops = new List<SliderStopType>();
        GameManager.onSliderStop += (type, force) => stops.Add(type);

        // The first play's stop is held within 40 of the centre.
        Object.FindObjectOfType<UIPlayMeter>().slider.anchoredPosition = new Vector2(-120f, 0f);
        Object.FindObjectOfType<UIPlayMeter>().OnSliderStop();
        // Ratings follow the distance from centre: 10 is Perfect, -10.5 is just past that band and
        // gives Fantastic, 40 is still Fantastic, and 40.5 drops to Normal. The sign plays no
        // part.
        foreach (float x in new[] { 10f, -10.5f, 40f, 40.5f }) game.CalculateSliderVal(x);

        Assert.Equal(new[] { SliderStopType.Fantastic, SliderStopType.Perfect, SliderStopType.Fantastic, SliderStopType.Fantastic, SliderStopType.Normal }, stops);
        // Only the single Perfect among the five stops is counted.
        Assert.Equal(1, Stat("STAT_PERFECT_SLIDER_STOPS"));
        Assert.Equal(1, Stat("STAT_LAST_PERFECT"));
    }

    [Fact]
    public void TrackPlacesSpacersThenObstacleBlocksLettersAndBoostAndRecyclesBehindThePlayer()
    {
        GameManager game = MainLevel.Load();
        EnvironmentGenerator gen = EnvironmentGenerator.Instance;
        // Ten frames let the generator lay out its first blocks before the track is inspected.
        Frames.Run(10);
        // Lists the generator's child components of one type by name, sorted by local z so the
        // order matches their order along the track.
        string[] Names<T>() where T : Component =>
            gen.GetComponentsInChildren<T>().OrderBy(b => b.transform.localPosition.z).Select(b => b.name).ToArray();
        // The track opens with two empty spacers and then four obstacle blocks. The first block
        // holds no obstacles, and the furthest holds between three and six.
        Assert.Equal(new[] { "Spacer_Blk", "Spacer_Blk", "Obs_Blk_1", "Obs_Blk_1", "Obs_Blk_1", "Obs_Blk_1" }, Names<ObstacleBlock>());
        Assert.Equal(new[] { "Env_Blk_1", "Env_Blk_1", "Env_Blk_2" }, Names<EnvBlock>());
        Assert.Empty(gen.GetComponentsInChildren<ObstacleBlock>()[0].GetComponentsInChildren<Obstacle>());
        Assert.InRange(gen.GetComponentsInChildren<ObstacleBlock>().Last().GetComponentsInChildren<Obstacle>().Length, 3, 6);

        // At 40 the stop is rated Fantastic, so the run starts with a known rating.
        Punch(40f);
        Transform player = game.LocalPlayer.transform;
        int letterAt = 0;
        // Pushes the player ten units a frame until a letter block named "B" appears, or until 70
        // blocks have been placed so the loop always ends.
        while (letterAt == 0 && gen.TotalBlkCount < 70)
        {
            player.localPosition += new Vector3(0f, 0f, 10f);
            Frames.Run();
            if (Live("B") != null) letterAt = gen.TotalBlkCount;
        }
        // The first letter shows up between block 57 and block 63.
        Assert.InRange(letterAt, 57, 63);
        // The count of obstacle blocks is still six, all within 30 units behind the player, so
        // blocks left behind are recycled rather than added.
        Assert.Equal(6, gen.GetComponentsInChildren<ObstacleBlock>().Length);
        Assert.All(gen.GetComponentsInChildren<ObstacleBlock>(), b => Assert.True(b.transform.position.z > player.position.z - 30f));
        Assert.NotNull(Live("BoostPickup"));
        Assert.True(gen.gameSpeed > 0.95f);

        int blocks = 0;
        // Runs up to 1200 frames until the run ends, keeping the last block count seen while the
        // run was still in progress.
        Assert.True(Frames.RunUntil(() => { blocks = game.isGameInProgress ? gen.TotalBlkCount : blocks; return !game.isGameInProgress; }, 1200));
        // The saved interval is the number of blocks placed after the letter. The default of -1
        // makes a missing key fail the check.
        Assert.Equal(blocks - letterAt, PlayerPrefs.GetInt("LastAlphabetBlkInterval", -1));
    }

    [Fact]
    public void APlatformWithoutBoundsTakesTheEnvironmentColourOnInitialize()
    {
        GameManager game = MainLevel.Load();
        game.CurrentEnvColor = new EnvironmentColor("FFFFFF", "102030", "405060");
        // The platform is built inactive with an empty mesh so it has no bounds when the block
        // component wakes up. Initialize then applies the environment's tint to _LightTint.
        var go = new GameObject("Platform", typeof(MeshRenderer));
        go.SetActive(false);
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh();
        var block = go.AddComponent<EnvironmentBlock>();
        go.SetActive(true);
        block.Initialize();
        Assert.Equal(VELTEREL_Utilities.hexToColor(game.CurrentEnvColor.TintColor), go.GetComponent<MeshRenderer>().material.GetColor("_LightTint"));
    }

    [Fact]
    public void RandomUniqueValuesNeverRepeatAPickFromAboveTheMinimum()
    {
        var values = new List<string> { "a", "b", "c" };
        // With a first argument of 1, only "b" and "c" can be picked. Asking for three returns
        // null, and asking for two returns both, each once.
        Assert.Null(VELTEREL_Utilities.GetRandomUniqueValues(1, 3, values));
        Assert.Equal(new[] { "b", "c" }, VELTEREL_Utilities.GetRandomUniqueValues(1, 2, values).OrderBy(v => v));
    }

    [Fact]
    public void PlayerRunsOnTheForceSteersWithinThreeAndEndsWhenTheStepRunsOut()
    {
        GameManager game = MainLevel.Load();
        bool fuelEnding = false, ended = false;
        PlayerController.onFuelEnding += () => fuelEnding = true;
        GameManager.onGameEnd += () => ended = true;
        Transform player = game.LocalPlayer.transform, cam = Camera.main.transform;

        Punch(40f);
        // A touch that begins at x 100 and then moves to x 400 steers the player to the right over
        // the following frames.
        Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = new Vector2(100f, 0f) } };
        Frames.Run();
        Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = new Vector2(400f, 0f) } };
        Frames.Run(60);
        // Steering is clamped, so the player stops at exactly 3 on x however far the touch moved.
        Assert.Equal(3f, player.localPosition.x);
        Assert.True(player.position.z > 5f);
        // The camera follows behind the player, between 2.25 and 6 units back along z.
        Assert.InRange(cam.position.z, player.position.z - 6f, player.position.z - 2.25f);

        // With no touch input, the run goes on until the force or fuel runs out. The fuel-ending
        // event must have fired by the time the game ends.
        Input.touches = new Touch[0];
        Assert.True(Frames.RunUntil(() => ended, 1200));
        Assert.True(fuelEnding);
        Assert.False(game.isGameInProgress);
        float z = player.position.z;
        Frames.Run(10);
        // After the end, the player drifts less than 1.5 units in ten frames, so movement has
        // stopped or nearly stopped.
        Assert.True(player.position.z - z < 1.5f);
    }

    [Fact]
    public void WeatherChangersCycleTheWeatherWithRainAndClouds()
    {
        // Two cloud prefabs are added to the pool so that a CloudCreator has something to spawn.
        GameManager game = MainLevel.Load(more: list =>
        {
            list.Add(TestWorld.Prefab("Cloud_1", Tags.GameTags.Misc, typeof(Cloud)));
            list.Add(TestWorld.Prefab("Cloud_2", Tags.GameTags.Misc, typeof(Cloud)));
        });
        var rain = Object.FindObjectOfType<RainFX>().GetComponent<ParticleSystem>();
        var platform = new GameObject("Platform");
        Collider playerCollider = game.LocalPlayer.GetComponent<Collider>();
        // Each call builds a fresh weather changer and sends it OnTriggerEnter with the player's
        // collider, the same message physics would send on contact.
        void Enter() => new GameObject("WeatherChanger", typeof(BoxCollider), typeof(WeatherChanger)).SendMessage("OnTriggerEnter", playerCollider);

        // Each trigger steps the weather to the next state: Clear, then Rainy, Fog, Evening and
        // back to Clear. The states change at once, while colours blend over time.
        Enter();
        Assert.Equal(WeatherType.Rainy, game.currWeather);
        Assert.True(rain.isPlaying);
        TestWorld.Child(platform, "Clouds").AddComponent<CloudCreator>();
        // A little over two seconds lets the sky, water and cloud changes finish before the
        // colours are compared.
        Frames.RunSeconds(2.1f);
        Assert.Equal(VELTEREL_Utilities.hexToColor("E3E3E3FF"), game.BGMat.GetColor("_TopColor"));
        Assert.Equal(VELTEREL_Utilities.hexToColor("639CB8FF"), game.WaterMat.color);
        Assert.True(Live("Cloud_1") != null || Live("Cloud_2") != null);

        Enter();
        Assert.Equal(WeatherType.Fog, game.currWeather);
        Assert.False(rain.isPlaying);
        Frames.RunSeconds(2.1f);
        // Fog is switched on after the fog transition has run, with a density of 0.03 checked to
        // four decimal places.
        Assert.True(RenderSettings.fog);
        Assert.Equal(0.03f, RenderSettings.fogDensity, 4);

        Enter();
        Assert.Equal(WeatherType.Evening, game.currWeather);
        // Fog is switched off as soon as Evening starts, without waiting for the transition.
        Assert.False(RenderSettings.fog);
        Frames.RunSeconds(2.1f);
        Assert.Equal(VELTEREL_Utilities.hexToColor("FFA400FF"), game.BGMat.GetColor("_TopColor"));

        Enter();
        Assert.Equal(WeatherType.Clear, game.currWeather);
        Frames.RunSeconds(2.1f);
        Assert.Equal(VELTEREL_Utilities.hexToColor("0081FFFF"), game.BGMat.GetColor("_TopColor"));
        Assert.Equal(VELTEREL_Utilities.hexToColor("44C1FFFF"), game.WaterMat.color);
    }
}
