/*
 * Tests drive a full run on the main level: a punch starts it, obstacles and pickups are hit by
 * sending OnTriggerEnter with the player's BoxCollider, and frames are advanced through the Frames
 * helpers. Most tests boot through BootToMainLevel, which loads MainLevel with the pickup, effect
 * and UI prefabs from Prefabs merged into its pool list. The tests check session and saved
 * currency, saved word progress, statistics, and which screens are active (Active<T>) as the
 * end-of-run sequence plays out.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Tags;
using static TestWorld;

/// <summary>Obstacles, pickups, scoring, end of run, on a main level built from pool prefabs.</summary>
public class RunEndTests
{
    // ---------- the main level's prefabs, as the scene's pool would hold them ----------

    /// <summary>A prefab whose empty object references are filled with child objects, as a scene
    /// prefab has them; arrays and lists start empty, as the engine's serializer gives them.</summary>
    static GameObject P(List<GameObject> list, string name, GameTags tag, params Type[] components)
    {
        var go = TestWorld.Prefab(name, tag, components);
        // Every component on the object, the Transform included, goes through Fill, not only the
        // types passed in.
        foreach (Component c in go.GetComponents<Component>()) Fill(c);
        // The prefab goes into the caller's list and is also returned, so callers can reach its
        // filled children, as Prefabs does for the word screen's gem fragments.
        list.Add(go);
        return go;
    }

    /// <summary>The end-of-run and pickup prefabs, added where the main level's list lacks them.</summary>
    static void Prefabs(List<GameObject> list)
    {
        // The prefabs are collected in a separate list first, so the loop at the end can add only
        // those the main level's list lacks; a prefab already there with the same name and tag is
        // kept.
        var more = new List<GameObject>();
        P(more, "GemPickup", GameTags.Pickup, typeof(Pickup));
        P(more, "BoostPickup", GameTags.Pickup, typeof(Pickup));
        // Each character becomes its own Alphabet-tagged prefab named by that single letter, which
        // is the name the tests later ask the pool for.
        foreach (char letter in "BONUSDAH") P(more, letter.ToString(), GameTags.Alphabet, typeof(Pickup));
        P(more, "3DText", GameTags.Misc, typeof(Text3D));
        P(more, "ColorSplash", GameTags.FX, typeof(ParticleSystem), typeof(ColorSplashFX));
        P(more, "UI_PickupWordStatusDuringGame", GameTags.UI, typeof(UIPickupWordProcessorBasic));
        var words = P(more, "UI_PickupWordProcessor", GameTags.UI, typeof(Canvas), typeof(UIPickupWordProcessor));
        // The gem-fragments reference is expected to be set already, because Fill gave the empty
        // reference a child object; without it the loop below would have no object to parent to.
        var fragments = words.GetComponent<UIPickupWordProcessor>().GemsFragmentsScript;
        var gems = new Image[3];
        for (int i = 0; i < 3; i++) gems[i] = Child(fragments.gameObject, "Gem" + i, typeof(RectTransform)).AddComponent<Image>();
        // The three Images are written by reflection into the private gems field, since the
        // serializer leaves arrays empty; the word-reward test relies on these gems to fly and
        // land.
        typeof(UIGemFragments).GetField("gems", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(fragments, gems);
        P(more, "UI_GameScorePointer", GameTags.UI, typeof(UIGameScorePointer));
        P(more, "UI_CollectPopUp", GameTags.UI, typeof(UICollectPopUp));
        // A prefab counts as present only when both its name and its tag match.
        foreach (GameObject go in more)
            if (!list.Exists(p => p.name == go.name && p.tag == go.tag)) list.Add(go);
    }

    /// <summary>Boots from the splash into the main level (its scene and prefabs from MainLevel).</summary>
    static GameManager BootToMainLevel()
    {
        // Prefabs is passed as the more callback, so the extra prefabs join the list Load builds
        // the pool from.
        GameManager gm = MainLevel.Load(more: Prefabs);
        // Two frames run before the checks, and the checks require that the active scene is
        // MainLevel and that a local player exists.
        Frames.Run(2);
        Assert.Equal(GameLevels.MainLevel.ToString(), SceneManager.GetActiveScene().name);
        Assert.NotNull(gm.LocalPlayer);
        return gm;
    }

    /// <summary>The punch: a slider stop, then the charge animation's events as the Animator calls them.</summary>
    static void Punch(GameManager gm, float sliderX = 60f)
    {
        // The slider stop comes first, then the three charge callbacks in the order the Animator
        // raises them; after the last one the run must be in progress. A slider value of 0 is used
        // elsewhere for a Perfect punch.
        gm.CalculateSliderVal(sliderX);
        var character = gm.LocalPlayer.GetComponent<PlayerController>().Model.GetComponentInChildren<PlayerCharacter>();
        character.OnChargeStart();
        character.OnChargeComplete();
        character.OnChargeAnimComplete();
        Assert.True(gm.isGameInProgress);
    }

    /// <summary>
    /// Every trigger message in these tests carries the player's BoxCollider as its argument.
    /// </summary>
    static Collider PlayerCollider(GameManager gm) => gm.LocalPlayer.GetComponent<BoxCollider>();

    static GameObject Obstacle(ObstacleType type)
    {
        // The obstacle comes from the EnvBlock pool and is given its type before any trigger
        // reaches it.
        GameObject obs = ObjectPool.Instance.GetItemFromPool(GameTags.EnvBlock, "Obstacle");
        obs.GetComponent<Obstacle>().Init(type);
        return obs;
    }

    /// <summary>A pickup placed as ObstacleBlock places it.</summary>
    static GameObject Pickup(GameTags tag, string name, PickupType type, int amt, bool showText = false)
    {
        // The tag and name choose the pool item; Initialize then sets the type, amount and
        // floating text. The type, not the prefab name, decides what is paid: a GemPickup set to
        // Cash pays cash.
        GameObject p = ObjectPool.Instance.GetItemFromPool(tag, name);
        p.GetComponent<Pickup>().Initialize(type, amt, showText);
        return p;
    }

    static T Active<T>() where T : Component
    {
        // Only an instance active in the hierarchy is returned; null means no such instance, which
        // the tests use to check that a screen has closed or not yet opened.
        foreach (T t in UnityEngine.Object.FindObjectsOfType<T>()) if (t.gameObject.activeInHierarchy) return t;
        return null;
    }

    // ---------- Obstacles ----------

    [Theory]
    [InlineData(0, 15)]
    [InlineData(9, 24)]
    [InlineData(10, 26)]
    [InlineData(39, 84)]
    [InlineData(40, 87)]
    public void ABrokenObstaclePaysCashByMoneyLevel(int moneyLevel, int value)
    {
        // The rows show the payout rising by 1 per level from 15 at level 0 to 24 at level 9, then
        // in larger steps (26 at level 10, 84 to 87 from level 39 to 40).
        var gm = BootToMainLevel();
        var gud = GameDataManager.Instance.GetGameUpgradesData();
        gud.EarningsLevel = moneyLevel;
        GameDataManager.Instance.SetGameUpgradesData(gud);
        Punch(gm);
        // The balance is read after the punch, so the only change left to measure is the
        // obstacle's payment.
        int cash = gm.GetCurrencyBalance(CurrencyType.Cash);

        Obstacle(ObstacleType.Breakable).SendMessage("OnTriggerEnter", PlayerCollider(gm));

        Assert.Equal(value, gm.GetSessionCurrency(CurrencyType.Cash));
        Assert.Equal(cash + value, gm.GetCurrencyBalance(CurrencyType.Cash));
        // At level 0 the floating text reads "+$15", the same value as the session cash.
        Assert.Equal("+$" + value, Active<Text3D>().textMesh.text);
        Assert.True(gm.isGameInProgress);
    }

    [Fact]
    public void AnUnbreakableObstacleEndsTheRun()
    {
        var gm = BootToMainLevel();
        Punch(gm);
        bool ended = false;
        // The flag is set through the static onGameEnd event, which the unbreakable hit must
        // raise.
        GameManager.onGameEnd += () => ended = true;

        Obstacle(ObstacleType.Unbreakable).SendMessage("OnTriggerEnter", PlayerCollider(gm));

        Assert.True(ended);
        Assert.False(gm.isGameInProgress);
        // An unbreakable hit pays nothing: session cash stays 0.
        Assert.Equal(0, gm.GetSessionCurrency(CurrencyType.Cash));
        // After the end the player's z, compared to 3 decimals over 10 frames, must not change, so
        // forward movement stops with the run.
        float z = gm.LocalPlayer.transform.localPosition.z;
        Frames.Run(10);
        Assert.Equal(z, gm.LocalPlayer.transform.localPosition.z, 3);
    }

    [Fact]
    public void BoostBreaksAnUnbreakableObstacleAndTheRunGoesOn()
    {
        var gm = BootToMainLevel();
        Punch(gm);
        GameObject unbreakable = Obstacle(ObstacleType.Unbreakable);

        // The boost is taken before the hit, and the test expects it to make the player
        // Invincible.
        Pickup(GameTags.Pickup, "BoostPickup", PickupType.Boost, 1).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        Assert.True(gm.IsBoostActive);
        Assert.True(gm.LocalPlayer.GetComponent<PlayerController>().Invincible);
        unbreakable.SendMessage("OnTriggerEnter", PlayerCollider(gm));

        Assert.True(gm.isGameInProgress);
        // The unbreakable obstacle then pays 15 like a broken one, matching the level-0 row of the
        // cash theory.
        Assert.Equal(15, gm.GetSessionCurrency(CurrencyType.Cash));
    }

    [Fact]
    public void ASecondShakeWhileTheCameraShakesStillSettlesItWhereItRested()
    {
        TestWorld.Reset();
        var shake = new GameObject("Main Camera").AddComponent<CameraShake>();
        // After 3 frames of the first shake the camera's x is off its rest value of 0.
        shake.ShakeCam(0.5f);
        Frames.Run(3);
        Assert.NotEqual(0f, shake.transform.localPosition.x, 2);
        // A second shake starts while the first is still running; after a second, x must be back
        // at 0, where the camera rested before any shake, not at the offset it had when the second
        // shake began.
        shake.ShakeCam(0.5f);
        Frames.RunSeconds(1f);
        Assert.Equal(0f, shake.transform.localPosition.x, 2);
    }

    [Fact]
    public void GemFragmentsAlignedInTheEditorAreTheChildrenOnly()
    {
        // Booting is only for the scene state; the fragments object is built by hand with three
        // child fragments.
        BootToMainLevel();
        var go = new GameObject("GemFragments");
        for (int i = 0; i < 3; i++) Child(go, "Fragment" + i, typeof(MeshRenderer), typeof(Rigidbody));
        var fragments = go.AddComponent<Fragments>();
        // GeneratePoints runs before Initialize; after Initialize each Rigidbody found is
        // non-kinematic, and after 2.2 seconds the parent object is inactive.
        fragments.GeneratePoints();
        fragments.Initialize();
        Assert.All(go.GetComponentsInChildren<Rigidbody>(), rb => Assert.False(rb.isKinematic));
        Frames.RunSeconds(2.2f);
        Assert.False(go.activeSelf); // every fragment flew off
    }

    // ---------- Pickups ----------

    [Fact]
    public void PickupsPayGemsAndCashAndLettersSaveWordProgress()
    {
        var gm = BootToMainLevel();
        Punch(gm);
        int gems = gm.GetGemsBalance(), cash = gm.GetCurrencyBalance(CurrencyType.Cash);

        // With showText true the floating text shows "+5"; gems are added both to the session
        // count and to the balance.
        Pickup(GameTags.Pickup, "GemPickup", PickupType.Gem, 5, true).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        Assert.Equal("+5", Active<Text3D>().textMesh.text);
        Pickup(GameTags.Pickup, "GemPickup", PickupType.Cash, 3).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        Assert.Equal(5, gm.GetSessionCurrency(CurrencyType.Gems));
        Assert.Equal(gems + 5, gm.GetGemsBalance());
        Assert.Equal(3, gm.GetSessionCurrency(CurrencyType.Cash));
        Assert.Equal(cash + 3, gm.GetCurrencyBalance(CurrencyType.Cash));

        // The word starts with B; the same letter object is then hit twice.
        Assert.Equal('B', gm.GetCurrentCharacterToBePickedUp());
        GameObject letter = Pickup(GameTags.Alphabet, "B", PickupType.Alphabet, 1);
        letter.SendMessage("OnTriggerEnter", PlayerCollider(gm));
        letter.SendMessage("OnTriggerEnter", PlayerCollider(gm)); // counted once

        // The second hit adds nothing: the saved index stays 0, the next letter is O, and the
        // session list holds a single index.
        Assert.Equal(0, GameDataManager.Instance.GetPickupWordsData().lastPickedLetterIndex);
        Assert.Equal('O', gm.GetCurrentCharacterToBePickedUp());
        Assert.Equal(new List<int> { 0 }, gm.sessionPickupLetterIndices);
        // The in-game word status appears after B; after O and 1.4 seconds it is gone, and the B
        // pickup is inactive.
        Assert.NotNull(Active<UIPickupWordProcessorBasic>());
        Pickup(GameTags.Alphabet, "O", PickupType.Alphabet, 1).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        Frames.RunSeconds(1.4f);
        Assert.Null(Active<UIPickupWordProcessorBasic>());
        Assert.False(letter.activeSelf);
    }

    [Fact]
    public void TheLastLetterCompletesTheWordAndTheProgressIsKept()
    {
        var gm = BootToMainLevel();
        Punch(gm);
        // Four letters in order leave the word unfinished, with S next.
        foreach (char c in "BONU")
            Pickup(GameTags.Alphabet, c.ToString(), PickupType.Alphabet, 1).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        Assert.False(gm.isCurrentWordComplete());
        Assert.Equal('S', gm.GetCurrentCharacterToBePickedUp());
        Pickup(GameTags.Alphabet, "S", PickupType.Alphabet, 1).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        Assert.True(gm.isCurrentWordComplete());

        // the next run restores it from the save
        GameDataManager.Instance.Load();
        var pwd = GameDataManager.Instance.GetPickupWordsData();
        // The saved letter index is 4, the zero-based position of S, the fifth letter; the
        // completed word index is 0.
        Assert.Equal(4, pwd.lastPickedLetterIndex);
        Assert.Equal(0, pwd.lastCompletedWordIndex);
    }

    [Fact]
    public void GeneratedPickupsFloatWhereTheyArePlacedNotWhereThePoolLeftThem()
    {
        // The pool gets one extra prefab; it is taken once, moved up to y = 3 and returned, so
        // that the pool holds it with a leftover offset.
        var gm = MainLevel.Load(more: list => P(list, "DiamondPickup", GameTags.Pickup, typeof(Pickup)));
        GameObject used = ObjectPool.Instance.GetItemFromPool(GameTags.Pickup, "DiamondPickup");
        used.transform.localPosition = new Vector3(0f, 3f, 0f);
        ObjectPool.Instance.ReturnItemToPool(used);
        var colBlock = new GameObject("ColorBlock", typeof(MeshRenderer)).AddComponent<ColorBlock>();
        colBlock.IsPrimaryBlock = true;
        var generatorGO = new GameObject("Pickups");
        // The generator object stays inactive while its fields are set and is activated only
        // afterwards; min and max of 1 with probability 100 ask for exactly one pickup.
        generatorGO.SetActive(false);
        generatorGO.transform.SetParent(ObjectPool.Instance.GetItemFromPool(GameTags.EnvBlock, "Obs_Blk_1").transform);
        var generator = generatorGO.AddComponent<PickupGenerator>();
        generator.pickupType = PickupType.Gem;
        generator.minCount = generator.maxCount = 1;
        generator.spawnProbability = 100;
        generator.colBlock = colBlock;
        generatorGO.SetActive(true);

        generator.GeneratePickups();
        Frames.Run(5);
        // The test expects the same pooled object to be reused, parented to the generator, with
        // its local y back within 0.05 of 0 instead of keeping the 3.
        Assert.Same(generatorGO.transform, used.transform.parent);
        Assert.InRange(used.transform.localPosition.y, -0.05f, 0.05f);
    }

    // ---------- Scoring ----------

    [Fact]
    public void DistanceScoresDuringTheRunAndTheEndSavesTheHighscoreOnlyWhenBeaten()
    {
        var gm = BootToMainLevel();
        Punch(gm);
        Frames.RunSeconds(1f);
        float z = gm.LocalPlayer.transform.localPosition.z;
        Assert.True(z > 0f);
        int score = ScoringSystem.Instance.GetSessionScore();
        // Score is the distance times the level-0 multiplier, truncated to an int; for example z =
        // 12.7 and a multiplier of 2 give 25.
        Assert.Equal((int)(z * GameDifficultyManager.Instance.GetDistanceMultBasedOnLevel(0)), score);

        gm.EndGame();

        Assert.True(ScoringSystem.Instance.isBest);
        Assert.Equal(score, GameDataManager.Instance.GetHighscore());
        Assert.Equal(1, GameStatistics.Instance.GetStatValue("STAT_PLAY_COUNT"));
        Assert.Equal(score, GameStatistics.Instance.GetStatValue("STAT_HIGHSCORE"));
        // Player level is 1 plus the score divided by 500 in integers, and the next target is the
        // following multiple of 500; a score of 730 gives level 2 and target 1000, and shows the
        // level-up since it is at least 500.
        Assert.Equal(1 + score / 500, gm.GetCurrentPlayerLevel());
        Assert.Equal((score / 500 + 1) * 500, gm.GetNextTargetScore());
        Assert.Equal(score >= 500, gm.showLevelUp);
    }

    [Fact]
    public void ALowerScoreKeepsTheHighscore()
    {
        var gm = BootToMainLevel();
        GameDataManager.Instance.SetHighscore(1230);
        // A highscore of 1230 gives level 1 + 1230 / 500 = 3 and target (2 + 1) * 500 = 1500.
        Assert.Equal(3, gm.GetCurrentPlayerLevel());
        Assert.Equal(1500, gm.GetNextTargetScore());

        Punch(gm);
        // Five frames of running is expected to score far below 1230, so the run is not a best and
        // shows no level-up.
        Frames.Run(5);
        gm.EndGame();
        Assert.False(ScoringSystem.Instance.isBest);
        Assert.False(gm.showLevelUp);
        Assert.Equal(1230, GameDataManager.Instance.GetHighscore());
        Assert.Equal(1230, GameStatistics.Instance.GetStatValue("STAT_HIGHSCORE"));
        Assert.Equal(1, GameStatistics.Instance.GetStatValue("STAT_PLAY_COUNT"));
    }

    [Fact]
    public void ANewBestPastTheNextTargetShowsTheLevelUp()
    {
        var gm = BootToMainLevel();
        // Starting at 400, the next target is 500; FuelLevel 8 and a Perfect punch let the run end
        // by itself within 3000 frames past that target.
        GameDataManager.Instance.SetHighscore(400);
        var gud = GameDataManager.Instance.GetGameUpgradesData();
        gud.FuelLevel = 8;
        GameDataManager.Instance.SetGameUpgradesData(gud);
        Punch(gm, 0f); // Perfect: a boost on top of the punch
        Assert.True(Frames.RunUntil(() => !gm.isGameInProgress, 3000)); // the force runs out
        int best = GameDataManager.Instance.GetHighscore();
        Assert.True(best >= 500);
        Assert.True(ScoringSystem.Instance.isBest);
        Assert.True(gm.showLevelUp);
        Assert.Equal(1 + best / 500, gm.GetCurrentPlayerLevel());
    }

    // ---------- End of run ----------

    [Fact]
    public void EndOfRunPaysTheBonusShowsTheScreensAndReloadsTheMainLevel()
    {
        var gm = BootToMainLevel();
        // Level 3's bonus on 200 collected cash is 12; the popup later shows the sum, "$ 212".
        GameDataManager.Instance.SetHighscore(1230); // player level 3: 6% bonus
        int gems0 = gm.GetGemsBalance();
        Punch(gm);
        Pickup(GameTags.Alphabet, "B", PickupType.Alphabet, 1).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        Pickup(GameTags.Pickup, "GemPickup", PickupType.Gem, 5).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        Pickup(GameTags.Pickup, "GemPickup", PickupType.Cash, 200).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        int cash = gm.GetCurrencyBalance(CurrencyType.Cash);
        bool ended = false;
        GameManager.onGameEnd += () => ended = true;

        gm.EndGame();

        Assert.True(ended);
        Assert.Equal(cash + 12, gm.GetCurrencyBalance(CurrencyType.Cash));
        // The diamonds statistic counts the 5 gems taken this run.
        Assert.Equal(5, GameStatistics.Instance.GetStatValue("STAT_DIAMONDS_COLLECTED"));
        var splash = Active<ColorSplashFX>();
        Assert.NotNull(splash);
        var words = Active<UIPickupWordProcessor>();
        Assert.NotNull(words);
        // On the end the splash and word screen are active, while the score pointer is not yet
        // shown.
        Assert.Null(Active<UIGameScorePointer>());

        // the splash particles end; the splash goes back to the pool
        Frames.Run(2);
        // The particles are stopped directly, and two frames later the splash object must be
        // inactive.
        splash.GetComponent<ParticleSystem>().Stop();
        Frames.Run(2);
        Assert.False(splash.gameObject.activeSelf);

        // the word screen closes by itself (word unfinished), then the score pointer
        Assert.True(Frames.RunUntil(() => Active<UIGameScorePointer>() != null, 600));
        Assert.False(words.gameObject.activeSelf);
        // With the word unfinished no word reward is paid, so gems stay at the 5 taken during the
        // run.
        Assert.Equal(gems0 + 5, gm.GetGemsBalance());
        var pointer = Active<UIGameScorePointer>();
        Assert.EndsWith("m", pointer.ScoreText.text);
        Assert.True(Frames.RunUntil(() => Active<UICollectPopUp>() != null, 600));
        var popup = Active<UICollectPopUp>();
        Assert.Equal("$ 212", popup.EarningsText.text);
        Frames.RunSeconds(0.6f);
        Assert.True(AdmobManager.Instance.IsInterstitialAvailable()); // no ad in the first plays

        // The request log is cleared first, so only the reload caused by Collect is seen.
        SceneManager.requested.Clear();
        popup.Collect();
        Assert.True(Frames.RunUntil(() => SceneManager.requested.Contains("MainLevel"), 300));
        Frames.Run(3);
        Assert.NotNull(Active<UIMainMenu>());
        Assert.False(gm.isGameInProgress);
    }

    [Fact]
    public void AnInterstitialComesWhenDueAndDoubleCollectPaysTwice()
    {
        var gm = BootToMainLevel();
        // After this run the play count becomes 3, the count the ad manager then records as the
        // game of the last ad.
        GameStatistics.Instance.SetGameStat("STAT_PLAY_COUNT", 2); // this run is the third
        Punch(gm);
        Pickup(GameTags.Pickup, "GemPickup", PickupType.Cash, 50).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        gm.EndGame();
        int cash = gm.GetCurrencyBalance(CurrencyType.Cash);
        Assert.True(AdmobManager.Instance.IsInterstitialAvailable());

        Assert.True(Frames.RunUntil(() => Active<UICollectPopUp>() != null, 600));
        Frames.RunSeconds(0.6f);
        Assert.Equal(3, VELTEREL_AdManager.Instance.lastAdShownGameCount);
        // The interstitial shown at the popup is no longer available afterwards.
        Assert.False(AdmobManager.Instance.IsInterstitialAvailable());

        var popup = Active<UICollectPopUp>();
        // No highscore is set, so there is no level bonus and the popup shows just the 50
        // collected.
        Assert.Equal("$ 50", popup.EarningsText.text);
        SceneManager.requested.Clear();
        popup.DoubleCollect();
        Assert.True(Frames.RunUntil(() => SceneManager.requested.Contains("MainLevel"), 300));
        // The cash was already added at pickup; DoubleCollect adds another 50 on top of the
        // balance read after EndGame.
        Assert.Equal(cash + 50, gm.GetCurrencyBalance(CurrencyType.Cash));
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(499, 0)]
    [InlineData(500, 3)]
    [InlineData(1230, 6)]
    [InlineData(1230, 26, "Glove_Money")] // its 20% on top
    public void BonusCashByPlayerLevel(int highscore, int bonusOn100, string glove = null)
    {
        var gm = BootToMainLevel();
        GameDataManager.Instance.SetHighscore(highscore);
        Punch(gm);
        Pickup(GameTags.Pickup, "GemPickup", PickupType.Cash, 100).SendMessage("OnTriggerEnter", PlayerCollider(gm));
        // The glove is chosen after the pickup but before EndGame, so the bonus uses the glove
        // selected at the end.
        if (glove != null) GameDataManager.Instance.SetCurrentSelectedGlove(glove);
        int cash = gm.GetCurrencyBalance(CurrencyType.Cash);
        gm.EndGame();
        Assert.Equal(cash + bonusOn100, gm.GetCurrencyBalance(CurrencyType.Cash));
    }

    [Fact]
    public void ACompleteWordPaysTenGemsALetterAndTheNextWordComesUp()
    {
        var gm = BootToMainLevel();
        // Two runs in a row, each collecting every letter of the word current at its start.
        for (int run = 0; run < 2; run++)
        {
            string word = gm.GetCurrentPickupWord();
            Punch(gm);
            foreach (char c in word)
                Pickup(GameTags.Alphabet, c.ToString(), PickupType.Alphabet, 1).SendMessage("OnTriggerEnter", PlayerCollider(gm));
            int gems = gm.GetGemsBalance();
            gm.EndGame();
            var words = Active<UIPickupWordProcessor>();
            var fragments = words.GemsFragmentsScript;
            Frames.RunSeconds(3f);
            // Three seconds after the end the word screen is still open; the reward comes only
            // with CollectReward.
            Assert.True(words.gameObject.activeSelf); // waits for the tap
            words.CollectReward();
            Frames.RunSeconds(1.9f);
            Assert.False(fragments.gameObject.activeSelf); // every gem landed
            // Each letter pays 10 gems, so a five-letter word such as BONUS adds 50.
            Assert.Equal(gems + word.Length * 10, gm.GetGemsBalance());
            Assert.True(Frames.RunUntil(() => !words.gameObject.activeSelf, 120));
            Assert.Equal(run + 1, GameStatistics.Instance.GetStatValue("STAT_WORDS_COLLECTED"));
            Assert.True(Frames.RunUntil(() => Active<UICollectPopUp>() != null, 600));
            Active<UICollectPopUp>().Collect();
            // Collecting at the popup leads back to the main menu, where the next word is current
            // for the following run.
            Assert.True(Frames.RunUntil(() => Active<UIMainMenu>() != null, 600));
        }
        // After two completed words the current word is "WOW".
        Assert.Equal("WOW", gm.GetCurrentPickupWord());
    }
}
