/*
 * Stands up the main level as the game expects to find it. Build makes the scene's camera, and
 * AddPrefabs fills the object pool with the prefabs the level takes by tag and name, each given
 * only its named parts. Load boots through the splash with a callback that registers the level's
 * scene, adds these prefabs and then any a test passes in, and runs a frame so the splash can move
 * on. Other test files reuse Block, Character and CollectPopUp to build more prefabs of the same
 * shape.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Tags;
using static TestWorld;

/// <summary>
/// The main level as the engine would load it: its scene (the camera) and the prefabs its pool
/// hands out (track blocks, the player rig and character, pickups, menus), each with only the
/// components and fields the game's code looks up.
/// </summary>
public static class MainLevel
{
    /// <summary>The secondary blocks EnvironmentGenerator cycles through.</summary>
    public static readonly string[] SecondaryBlocks =
    {
        "Env_Blk_1", "Env_Blk_2", "Env_Blk_T", "Env_Blk_3", "Env_Blk_4", "Env_Blk_5", "Env_Blk_T2B", "Env_Blk_6",
        "Env_Blk_7", "Env_Blk_6B", "Env_Blk_8", "Env_Blk_8B", "Env_Blk_12", "Env_Blk_13", "Env_Blk_14A",
        "Env_Blk_14", "Env_Blk_9", "Env_Blk_10", "Env_Blk_11", "Env_Blk_T2C", "Env_Blk_T2B2",
    };

    /// <summary>Track blocks are 20 long, so the player leaves one behind every 20 units or so.</summary>
    public const float BlockLength = 20f;

    /// <summary>
    /// Registers Build under the main level's scene name, so loading that level runs Build to
    /// populate the scene.
    /// </summary>
    public static void AddToBuild() => SceneManager.AddToBuild(GameLevels.MainLevel.ToString(), Build);

    public static void Build()
    {
        // Tagged MainCamera, the tag that Camera.main resolves, so code that looks up the main
        // camera finds this one.
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraShake)) { tag = "MainCamera" };
        camera.AddComponent<CameraFollow>();
        Child(camera, "Rain").AddComponent<ParticleSystem>().gameObject.AddComponent<RainFX>();
    }

    /// <summary>
    /// Boots from the splash with the main level's prefabs (and any more a test adds) and lets the
    /// splash load the main level.
    /// </summary>
    public static GameManager Load(bool newSaveFolder = true, Action<List<GameObject>> more = null)
    {
        // Registered while the splash scene is built, after the engine reset that clears the build.
        TestWorld.Boot(newSaveFolder, list => { AddToBuild(); AddPrefabs(list); more?.Invoke(list); });
        // One frame lets the splash load the main level. The GameManager returned is whichever
        // singleton that boot left.
        Frames.Run();
        return GameManager.Instance;
    }

    public static void AddPrefabs(List<GameObject> pool)
    {
        // Track
        GameObject def = TestWorld.Prefab("Platform_DEF", GameTags.EnvBlock);
        // Platform_DEF is the start block, and its Placeholder is lifted 2 units above the block's
        // origin.
        var holder = def.AddComponent<PlayerPlaceholderBlock>();
        holder.placeholder = Child(def, "Placeholder");
        holder.placeholder.transform.localPosition = new Vector3(0f, 2f, 0f);
        holder.characterPlaceholder = Child(def, "CharacterPlaceholder");
        pool.Add(def);
        // Spacer_Blk uses ObstacleBlock but has no ObstaclesGen child, unlike Obs_Blk_1 to
        // Obs_Blk_3 built in the loop below.
        pool.Add(Block("Spacer_Blk", typeof(ObstacleBlock)));
        for (int i = 1; i <= 3; i++)
        {
            GameObject obs = Block("Obs_Blk_" + i, typeof(ObstacleBlock));
            Child(obs, "Obstacles").AddComponent<ObstaclesGen>();
            pool.Add(obs);
        }
        // Every secondary block name gets a plain EnvBlock with the same 6 × 1 × 20 bounds as the
        // other blocks.
        foreach (string name in SecondaryBlocks) pool.Add(Block(name, typeof(EnvBlock)));
        pool.Add(Obstacle());

        // Pickups
        pool.Add(TestWorld.Prefab("BoostPickup", GameTags.Pickup, typeof(SphereCollider), typeof(Pickup)));
        pool.Add(TestWorld.Prefab("GemPickup", GameTags.Pickup, typeof(SphereCollider), typeof(Pickup)));
        // Twenty-six letter pickups, named A to Z, are pooled under the Alphabet tag, each with a
        // SphereCollider and a Pickup like the boost and gem pickups.
        for (char c = 'A'; c <= 'Z'; c++)
            pool.Add(TestWorld.Prefab(c.ToString(), GameTags.Alphabet, typeof(SphereCollider), typeof(Pickup)));

        // Player: the rig SpawnPlayer takes, the selected character and glove, the jetpack
        GameObject ball = TestWorld.Prefab("Ball", GameTags.Player, typeof(Rigidbody), typeof(BoxCollider));
        // The rig, the character and the glove all carry the Player tag, so the pool tells them
        // apart only by name.
        var player = ball.AddComponent<PlayerController>();
        player.Model = Child(ball, "Model");
        player.BoostFX = Child<ParticleSystem>(ball, "BoostFX");
        player.BlastFX = Child<ParticleSystem>(ball, "BlastFX");
        player.WaterFX = Child<ParticleSystem>(ball, "WaterFX");
        pool.Add(ball);
        pool.Add(Character("Char_Basic"));
        pool.Add(TestWorld.Prefab("Glove_Basic", GameTags.Player));
        // The jetpack is pooled under Misc rather than Player, and each of its effects is a
        // separately named ParticleSystem child.
        GameObject jet = TestWorld.Prefab("JetPack", GameTags.Misc);
        var jetPack = jet.AddComponent<JetPack>();
        jetPack.BoostFX = Child<ParticleSystem>(jet, "BoostFX");
        jetPack.NormalFX = Child<ParticleSystem>(jet, "NormalFX");
        jetPack.HoverFX = Child<ParticleSystem>(jet, "HoverFX");
        jetPack.PerfectFX = Child<ParticleSystem>(jet, "PerfectFX");
        jetPack.PoofFX = Child<ParticleSystem>(jet, "PoofFX");
        jetPack.EmptyFX = Child<ParticleSystem>(jet, "EmptyFX");
        jetPack.NormalLaunchFX = Child<ParticleSystem>(jet, "NormalLaunchFX");
        pool.Add(jet);

        // Menus
        pool.Add(MainMenu());
        // The HUD and main game screens are built by the helpers below and pooled under the UI tag
        // like the other menus.
        pool.Add(Hud());
        pool.Add(MainGame());
        GameObject levelUp = TestWorld.Prefab("UI_LevelUpMenu", GameTags.UI);
        var levelUpMenu = levelUp.AddComponent<UILevelUpMenu>();
        levelUpMenu.LevelText = Child<Text>(levelUp, "Level");
        levelUpMenu.Param1Text = Child<Text>(levelUp, "Param1");
        levelUpMenu.Param2Text = Child<Text>(levelUp, "Param2");
        levelUpMenu.fx = Child<ParticleSystem>(levelUp, "FX");
        pool.Add(levelUp);
        GameObject suggest = TestWorld.Prefab("UI_ItemSuggestMenu", GameTags.UI);
        var suggestMenu = suggest.AddComponent<UIItemSuggestMenu>();
        suggestMenu.content = Child(suggest, "Content").transform;
        suggestMenu.headerText = Child<Text>(suggest, "Header");
        suggestMenu.scroller = Child<ScrollRect>(suggest, "Scroller");
        pool.Add(suggest);
        pool.Add(TestWorld.Prefab("UI_Icon", GameTags.UI, typeof(Image)));
        // The offline reward menu is another UICollectPopUp, so the offline tests read its
        // EarningsText just as they would the end-of-run popup's.
        pool.Add(CollectPopUp("UI_OfflineRewardMenu"));

        // End of the run
        pool.Add(TestWorld.Prefab("ColorSplash", GameTags.FX, typeof(ParticleSystem), typeof(ColorSplashFX)));
        // The score pointer keeps a Score text and a Best object that the end-of-run display can
        // toggle.
        GameObject pointer = TestWorld.Prefab("UI_GameScorePointer", GameTags.UI);
        var scorePointer = pointer.AddComponent<UIGameScorePointer>();
        scorePointer.ScoreText = Child<Text>(pointer, "Score");
        scorePointer.BestScoreObj = Child(pointer, "Best");
        pool.Add(pointer);
        pool.Add(CollectPopUp("UI_CollectPopUp"));
    }

    /// <summary>A track block: its mesh bounds give its size.</summary>
    public static GameObject Block(string name, Type script)
    {
        GameObject block = TestWorld.Prefab(name, GameTags.EnvBlock);
        // The bounds are centred on the origin, so with BlockLength 20 a block spans −10 to +10
        // along z, is 6 wide and is 1 high.
        block.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(6f, 1f, BlockLength)) };
        // The script type is added last, after the mesh whose bounds it is given to read.
        block.AddComponent(script);
        return block;
    }

    /// <summary>
    /// TrigCol reuses the object's own BoxCollider rather than adding a second one.
    /// </summary>
    static GameObject Obstacle()
    {
        GameObject go = TestWorld.Prefab("Obstacle", GameTags.EnvBlock, typeof(BoxCollider));
        var obstacle = go.AddComponent<Obstacle>();
        obstacle.TrigCol = go.GetComponent<BoxCollider>();
        obstacle.BrokenObj = Child(go, "Broken");
        var broken = obstacle.BrokenObj.AddComponent<BrokenObstacle>();
        // The broken version has empty piece and rigidbody arrays and starts inactive, beside
        // three named renderers and a collision effect.
        broken.pieces = new BrokenPiece[0];
        broken.piecesrb = new Rigidbody[0];
        obstacle.BrokenObj.SetActive(false);
        obstacle.BreakableMR = Child<MeshRenderer>(go, "Breakable");
        obstacle.BreakableSnowMR = Child<MeshRenderer>(go, "BreakableSnow");
        obstacle.UnbreakableMR = Child<MeshRenderer>(go, "Unbreakable");
        obstacle.CollisionFX = Child<ParticleSystem>(go, "CollisionFX");
        return go;
    }

    /// <summary>
    /// The Animator is a component of the prefab itself. The glove and jetpack anchors are plain
    /// child transforms.
    /// </summary>
    public static GameObject Character(string id)
    {
        GameObject go = TestWorld.Prefab(id, GameTags.Player, typeof(Animator));
        var character = go.AddComponent<PlayerCharacter>();
        character.PerfectChargeFX = Child<ParticleSystem>(go, "PerfectChargeFX");
        character.leftGloveTransform = Child(go, "LeftGlove").transform;
        character.rightGloveTransform = Child(go, "RightGlove").transform;
        character.jetPackHolder = Child(go, "JetPackHolder").transform;
        return go;
    }

    /// <summary>UI_MainMenu, holding the punch meter its tap button stops.</summary>
    static GameObject MainMenu()
    {
        GameObject go = TestWorld.Prefab("UI_MainMenu", GameTags.UI);
        var menu = go.AddComponent<UIMainMenu>();
        menu.RemoveAdsObj = Child(go, "RemoveAds");
        menu.OfflineGemsIndicator = Child(go, "OfflineGemsIndicator");
        menu.NewItemIndicator = Child(go, "NewItemIndicator");
        GameObject meterGO = Child(go, "PlayMeter");
        var meter = meterGO.AddComponent<UIPlayMeter>();
        // The meter's slider is a RectTransform made here, parented under PlayMeter and placed 145
        // units to the right of its anchor.
        meter.slider = new GameObject("Slider", typeof(RectTransform)).GetComponent<RectTransform>();
        meter.slider.SetParent(meterGO.transform);
        meter.slider.anchoredPosition = new Vector2(145f, 0f);
        meter.onStopFXAnim = Child<Animator>(meterGO, "StopFX");
        meter.stopTypeText = Child<Text>(meterGO, "StopType");
        meter.perfectPFX = Child<ParticleSystem>(meterGO, "PerfectPFX");
        return go;
    }

    static GameObject Hud()
    {
        GameObject go = TestWorld.Prefab("UI_Hud", GameTags.UI);
        var hud = go.AddComponent<UIHud>();
        hud.TopBar = Child<CanvasGroup>(go, "TopBar");
        hud.BottomBar = Child<CanvasGroup>(go, "BottomBar");
        hud.NextTargetText = Child<Text>(go, "NextTarget");
        hud.NextTargetMsgText = Child<Text>(go, "NextTargetMsg");
        hud.CurrHighscoreFiller = Child<Image>(go, "HighscoreFiller");
        hud.CurrHighscoreSlider = Child<Slider>(go, "HighscoreSlider");
        hud.CurrLevelText = Child<Text>(go, "Level");
        hud.NewItemsIndicator = Child(go, "NewItems");
        hud.UpgradeTutorialObj = Child(go, "UpgradeTutorial");
        // The upgrade tutorial starts hidden, while the other HUD parts keep whatever state Child
        // leaves them in.
        hud.UpgradeTutorialObj.SetActive(false);
        hud.TapTutorialObj = Child(go, "TapTutorial");
        hud.NoAdsObj = Child(go, "NoAds");
        return go;
    }

    static GameObject MainGame()
    {
        GameObject go = TestWorld.Prefab("UI_MainGame", GameTags.UI);
        var ui = go.AddComponent<UIMainGame>();
        // This CanvasGroup sits on the screen's root object itself, unlike the named CanvasGroup
        // children below.
        ui.CG = go.AddComponent<CanvasGroup>();
        ui.ScoreText = Child<Text>(go, "Score");
        ui.ComboTextPos = Child(go, "ComboTextPos");
        ui.ScreenshotCG = Child<CanvasGroup>(go, "Screenshot");
        ui.ScreenshotBestScoreText = Child<Text>(go, "ScreenshotBest");
        ui.FXPanelCG = Child<CanvasGroup>(go, "FXPanelCG");
        ui.FXPanel = Child<Image>(go, "FXPanel");
        ui.FillerBar = Child<Image>(go, "Filler");
        ui.TargetScoreText = Child<Text>(go, "Target");
        ui.CurrHighScoreSlider = Child<Slider>(go, "HighscoreSlider");
        ui.SwipeTutorialObj = Child<CanvasGroup>(go, "SwipeTutorial").gameObject;
        ui.SpeedFXCG = Child<CanvasGroup>(go, "SpeedFX");
        return go;
    }

    /// <summary>A UICollectPopUp screen (the end-of-run collect popup and the offline reward menu).</summary>
    public static GameObject CollectPopUp(string name)
    {
        // Used for both UI_OfflineRewardMenu and UI_CollectPopUp, which therefore share one set of
        // parts.
        GameObject go = TestWorld.Prefab(name, GameTags.UI);
        var popup = go.AddComponent<UICollectPopUp>();
        popup.burstFX = Child<ParticleSystem>(go, "Burst");
        popup.EarningsText = Child<Text>(go, "Earnings");
        popup.DoubleEarningsText = Child<Text>(go, "DoubleEarnings");
        popup.DoubleBG = Child<Image>(go, "DoubleBG");
        // The Shadow sits on the DoubleBG object itself rather than on a child.
        popup.DoubleBGShad = popup.DoubleBG.gameObject.AddComponent<Shadow>();
        popup.DoubleMoneyText = Child<Text>(go, "DoubleMoney");
        popup.SSTex = Child<RawImage>(go, "Screenshot");
        return go;
    }
}
