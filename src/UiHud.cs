/*
 * Drives the main-screen HUD. Init fills in the target, level and highscore bar and sets the
 * visibility of the tutorial, new-items and no-ads elements, while GameManager and store events
 * fade the HUD out or recheck the no-ads button. Subscriptions follow the enable state, and Reset
 * restores the bars that a slider stop fades to zero, so a pooled HUD must be reset before reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHud : MonoBehaviour, IResetToDefaults {
    public CanvasGroup TopBar;
    public CanvasGroup BottomBar;
    public Text NextTargetText;
    public Text NextTargetMsgText;
    public Image CurrHighscoreFiller;
    public Slider CurrHighscoreSlider;
    public Text CurrLevelText;
    public GameObject NewItemsIndicator;
    public GameObject UpgradeTutorialObj;
    public GameObject TapTutorialObj;
    public GameObject NoAdsObj;

    /// <summary>
    /// Both events are static, so unsubscribing in OnDisable keeps a pooled, inactive HUD from
    /// reacting.
    /// </summary>
    private void OnEnable() {
        GameManager.onSliderStop += GameManager_onSliderStop;
        RalraTo.VirtualItem.onItemBalanceUpdated += VirtualItem_onItemBalanceUpdated;
    }

    private void OnDisable() {
        GameManager.onSliderStop -= GameManager_onSliderStop;
        RalraTo.VirtualItem.onItemBalanceUpdated -= VirtualItem_onItemBalanceUpdated;
    }

    /// <summary>
    /// Only balance changes of the remove-ads item, such as after OnNoAdsClick, re-evaluate the
    /// button.
    /// </summary>
    private void VirtualItem_onItemBalanceUpdated(RalraTo.VirtualItem item, int balance, int amtAdded) {
        if (item.ItemID == "velterel_jd_remove_ads") {
            CheckForNoAds();
        }
    }

    /// <summary>
    /// Input is blocked at once, the bars fade over 0.25 seconds, and only then is the HUD returned
    /// to the pool.
    /// </summary>
    private void GameManager_onSliderStop(SliderStopType st, float force) {
        print("On game start ui hud");
        TopBar.interactable = false;
        BottomBar.interactable = false;
        LeanTween.value(gameObject, 1f, 0f, 0.25f)
                 .setOnUpdate((val) => {
                     TopBar.alpha = val;
                     BottomBar.alpha = val;
                 })
                 .setOnComplete(() => {
                     VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject);
                 });
    }

    public void Init() {
        Reset();
        print("Highscore: " + VELTEREL_WB_Singleton<GameDataManager>.Instance.GetHighscore());
        NextTargetText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetNextTargetScore().ToString() + "m";
        NextTargetMsgText.text = "Level up at " + VELTEREL_WB_Singleton<GameManager>.Instance.GetNextTargetScore() + "m";
        CurrLevelText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentPlayerLevel().ToString();

        CurrHighscoreFiller.fillAmount = 0f;
        CurrHighscoreSlider.value = 0f;
        // The bar animates from empty to this value after a 0.25 second delay, taking one second.
        float highestPercentOfTarget = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrHighScorePercentOfNextTarget();
        LeanTween.value(gameObject, 0f, highestPercentOfTarget, 1f)
                 .setDelay(0.25f)
                 .setEase(LeanTweenType.easeInOutCirc)
                 .setOnUpdate((val) => {
                     CurrHighscoreFiller.fillAmount = val;
                     CurrHighscoreSlider.value = val;
                 });

        UIUpgradeTab.SelectTab(UpgradeType.Fuel);

        CheckForNewItems();
        CheckForNoAds();
        // The tap tutorial appears only while the play count is 0 or 1.
        if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLAY_COUNT") < 2) {
            TapTutorialObj.SetActive(true);
        }
        else {
            TapTutorialObj.SetActive(false);
        }
    }

    private void CheckForNoAds() {
        // The button is hidden first and shows only when there is no remove-ads balance and at
        // least three plays are counted; with a count of 2 it stays hidden.
        NoAdsObj.SetActive(false);
        if (RalraTo.VirtualStorage.GetItemBalance("velterel_jd_remove_ads") > 0) {
            //Player has removed ads
            NoAdsObj.SetActive(false);
        }
        else {
            if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLAY_COUNT") >= 3) {
                NoAdsObj.SetActive(true);
            }
        }
    }

    void CheckForNewItems() {
        if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.isNewItemAvailableToCheck()) {
            NewItemsIndicator.SetActive(true);
        }
        else {
            NewItemsIndicator.SetActive(false);
        }
    }

    public void OpenLevelUpMenu() {
        var levelUpMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_LevelUpMenu");
        levelUpMenu.GetComponent<UILevelUpMenu>().Init();
    }

    /// <summary>
    /// The character selector is fetched from the pool and initialized only after the skin selector
    /// level finishes loading.
    /// </summary>
    public void OpenCharacterCustomizer() {
        VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.SkinSelector, true, () => {
            var customizeMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_CharacterSelector");
            customizeMenu.GetComponent<IInitialize>().Initialize();
        });
    }

    public void OpenSettings() {
        // The settings menu is fetched only in the pool's return callback, after the main menu is
        // closed and the HUD is handed back.
        VELTEREL_WB_Singleton<GameManager>.Instance.CloseUIMenu("UI_MainMenu");
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(gameObject, () => {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_SettingsMenu");
        });
    }

    /// <summary>
    /// Restores full opacity and input on both bars, undoing the fade from a slider stop.
    /// </summary>
    void Reset() {
        TopBar.alpha = 1f;
        BottomBar.alpha = 1f;
        TopBar.interactable = true;
        BottomBar.interactable = true;
    }

    public void ShowUpgradeTutorial() {
        UpgradeTutorialObj.SetActive(true);
    }

    public void HideUpgradeTutorial() {
        UpgradeTutorialObj.SetActive(false);
    }

    public void OnNoAdsClick() {
        VELTEREL_WB_Singleton<UnityIAPManager>.Instance.BuyProduct("velterel_jd_remove_ads");
    }

    public void ResetToDefaults() {
        Reset();
    }
}
