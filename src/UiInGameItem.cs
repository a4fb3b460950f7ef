/*
 * Displays one shop tile for a character or glove: its icon, its price or progress toward an
 * unlock goal, new and selected marks, and a bonus badge. Tapping selects or previews the item and
 * raises a static event that every enabled tile handles by refreshing itself and moving the
 * selector highlight. Buying spends gems and then selects. Refresh can itself unlock an item once
 * a tracked statistic reaches its cost.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIInGameItem : MonoBehaviour {
    /// <summary>
    /// Raised with true when a locked item is only previewed, and with false when an unlocked item
    /// is saved as the current selection.
    /// </summary>
    public static event Action<InGameItem, bool> onItemSelected;

    public Image ItemImage;
    public Text GemsCostText;
    public GameObject GemsCostObj;
    public Text WordsCostText;
    public GameObject WordsCostObj;
    public Image WordCostFiller;
    public GameObject UnlockedObj;
    public Image UnlockedTickMark;
    public Image Selector;
    public GameObject NewItemIndicator;
    public GameObject SpecialAttrObj;
    public Image SpecialAttrIcon;
    public Text SpecialAttrText;

    /// <summary>
    /// Set by Init; it stays null until then, which Refresh guards against.
    /// </summary>
    InGameItem item;

    public void Init(InGameItem igi) {
        // The item must be stored first because Refresh, the new-item check and the badge all read
        // it.
        item = igi;
        Refresh();
        CheckForNewItem();
        SetSpecialAttr();
        ItemImage.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(igi._ID);
    }

    private void OnEnable() {
        // A pooled tile refreshes on each enable so its lock and selection state catch up with
        // changes made while it was inactive.
        Refresh();
        onItemSelected += UIInGameItem_onItemSelected;
    }

    private void OnDisable() {
        onItemSelected -= UIInGameItem_onItemSelected;
    }

    private void UIInGameItem_onItemSelected(InGameItem obj, bool temporary) {
        Refresh();

        // This runs after Refresh, so the highlight follows the item just tapped, even a previewed
        // locked one, rather than the saved selection.
        if(obj == item) {
            Selector.enabled = true;
        }
        else {
            Selector.enabled = false;
        }
    }

    void CheckForNewItem() {
        if(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(item._ID) == NewItemStatus.New) {
            NewItemIndicator.SetActive(true);
        }
        else {
            NewItemIndicator.SetActive(false);
        }
    }

    public void Select() {
        // Marking the item Checked here is what lets the final CheckForNewItem hide its new
        // indicator after the first tap.
        if (VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(item._ID) == NewItemStatus.New) {
            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameItemStatus(item._ID, NewItemStatus.Checked);
        }

        // Only an unlocked item is saved as current; other item types are not saved but still
        // raise the event with false.
        if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsItemUnlocked(item._ID)) {
            switch (item._ItemType) {
                case InGameItem.ItemType.Character:
                    VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCurrentSelectedCharacter(item._ID);
                    break;
                case InGameItem.ItemType.Glove:
                    VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCurrentSelectedGlove(item._ID);
                    break;
            }

            if (onItemSelected != null) {
                onItemSelected(item, false);
            }
        }
        else {
            // A locked item is announced as temporary, so listeners can preview it without it
            // being saved.
            if (onItemSelected != null) {
                onItemSelected(item, true);
            }
        }

        CheckForNewItem();
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIClick");
    }

    public void Buy() {
        // Example: with 100 gems and a cost of 80, 80 gems are spent; with 50 gems nothing changes
        // and a notice appears at the top.
        if (VELTEREL_WB_Singleton<GameManager>.Instance.GetGemsBalance() >= item._Cost) {
            // Gems are taken before the item is marked bought; Select then saves it as current and
            // notifies the other tiles.
            VELTEREL_WB_Singleton<GameManager>.Instance.ConsumeVirtualCurrency(CurrencyType.Gems, item._Cost);
            switch (item._ItemType) {
                case InGameItem.ItemType.Character:
                    VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCharacterBought(item._ID);
                    break;
                case InGameItem.ItemType.Glove:
                    VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGloveBought(item._ID);
                    break;
            }

            Select();
        }
        else {
            VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("NOT ENOUGH GEMS!", UISystem.NotificationLocation.Top);
        }
    }

    void SetSpecialAttr() {
        // The badge hides when the percentage is 0; only Fuel and Money set its icon and text, so
        // a value of 10 shows "+10%".
        SpecialAttrObj.SetActive(item._SpecialAttrPercVal == 0 ? false : true);
        switch (item._SpecialAttrType) {
            case UpgradeType.Fuel:
                SpecialAttrIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor("FuelIcon");
                SpecialAttrText.text = string.Format("+{0}%", item._SpecialAttrPercVal);
                break;
            case UpgradeType.Money:
                SpecialAttrIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor("DollarIcon");
                SpecialAttrText.text = string.Format("+{0}%", item._SpecialAttrPercVal);
                break;
        }
    }

    /// <summary>
    /// The tick is green for the saved character or glove and grey otherwise. The cost section then
    /// shows either the gem price or a progress bar toward a goal, and switches to the unlocked
    /// mark once the item is unlocked.
    /// </summary>
    void Refresh() {
        if (item != null) {
            switch (item._ItemType) {
                case InGameItem.ItemType.Character:
                    if (VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter() == item._ID) {
                        Selector.enabled = true;
                        UnlockedTickMark.color = Color.green;
                    }
                    else {
                        UnlockedTickMark.color = Color.grey;
                        Selector.enabled = false;
                    }
                    break;
                case InGameItem.ItemType.Glove:
                    if (VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedGlove() == item._ID) {
                        Selector.enabled = true;
                        UnlockedTickMark.color = Color.green;
                    }
                    else {
                        UnlockedTickMark.color = Color.grey;
                        Selector.enabled = false;
                    }
                    break;
            }

            switch (item._CostType) {
                case InGameItem.CostType.Gems:
                    WordsCostObj.SetActive(false);
                    // For gem items the price text is written either way but stays visible only
                    // until the item is unlocked.
                    GemsCostText.text = item._Cost.ToString();
                    if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsItemUnlocked(item._ID)) {
                        GemsCostObj.SetActive(false);
                        UnlockedObj.SetActive(true);
                    }
                    else {
                        GemsCostObj.SetActive(true);
                        UnlockedObj.SetActive(false);
                    }
                    break;
                case InGameItem.CostType.Words:
                    GemsCostObj.SetActive(false);
                    WordsCostText.text = "Collect " + item._Cost + " Words";
                    // Progress is collected words divided by cost: with a cost of 50, 20 words
                    // fill 0.4 and 60 words give 1.2, which unlocks the item.
                    int wordsCollected = VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_WORDS_COLLECTED");
                    float filler = 0;
                    // A cost of 0 leaves progress at 0 instead of dividing by zero, so such an
                    // item never unlocks here.
                    if (item._Cost > 0) {
                        filler = ((float)wordsCollected) / item._Cost;
                    }
                    WordCostFiller.fillAmount = filler;
                    if (filler >= 1) {
                        // This unlock is stored through CharacterDataManager, so merely displaying
                        // the tile can unlock the item.
                        VELTEREL_WB_Singleton<CharacterDataManager>.Instance.SetItemUnlocked(item._ID);
                    }
                    if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsItemUnlocked(item._ID)) {
                        WordsCostObj.SetActive(false);
                        UnlockedObj.SetActive(true);
                    }
                    else {
                        WordsCostObj.SetActive(true);
                        UnlockedObj.SetActive(false);
                    }
                    break;
                // Score goals reuse the words widgets and compare the stored highscore to the
                // cost.
                case InGameItem.CostType.Score:
                    GemsCostObj.SetActive(false);
                    WordsCostText.text = "Score " + item._Cost;
                    int score = VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_HIGHSCORE");
                    float scoreFiller = 0;
                    if (item._Cost > 0) {
                        scoreFiller = ((float)score) / item._Cost;
                    }
                    WordCostFiller.fillAmount = scoreFiller;
                    if (scoreFiller >= 1) {
                        VELTEREL_WB_Singleton<CharacterDataManager>.Instance.SetItemUnlocked(item._ID);
                    }
                    if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsItemUnlocked(item._ID)) {
                        WordsCostObj.SetActive(false);
                        UnlockedObj.SetActive(true);
                    }
                    else {
                        WordsCostObj.SetActive(true);
                        UnlockedObj.SetActive(false);
                    }
                    break;
                // Level goals work the same way with the player level: level 3 against a cost of 5
                // fills 0.6.
                case InGameItem.CostType.Level:
                    GemsCostObj.SetActive(false);
                    WordsCostText.text = "Level " + item._Cost;
                    int level = VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLAYER_LEVEL");
                    float levelFiller = 0;
                    if (item._Cost > 0) {
                        levelFiller = ((float)level) / item._Cost;
                    }
                    WordCostFiller.fillAmount = levelFiller;
                    if (levelFiller >= 1) {
                        VELTEREL_WB_Singleton<CharacterDataManager>.Instance.SetItemUnlocked(item._ID);
                    }
                    if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.IsItemUnlocked(item._ID)) {
                        WordsCostObj.SetActive(false);
                        UnlockedObj.SetActive(true);
                    }
                    else {
                        WordsCostObj.SetActive(true);
                        UnlockedObj.SetActive(false);
                    }
                    break;
            }
        }
    }
}
