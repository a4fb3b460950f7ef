/*
 * Lists characters or gloves as pooled UIInGameItem tiles and scrolls to the current selection. A
 * tab event switches the type and rebuilds the list, and Initialize returns the old tiles to the
 * pool before loading new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIInGameItemsLoader : MonoBehaviour, IInitialize {
    public InGameItem.ItemType itemsType;
    public GameObject ContentParent;
    public ScrollRect scroller;

    List<GameObject> itemsList = new List<GameObject>();

    private void OnEnable() {
        // Every enable resets the type to characters, so reopening the menu starts on that list.
        itemsType = InGameItem.ItemType.Character;
        UITab.onTabSelected += UITab_onTabSelected;
    }

    private void OnDisable() {
        UITab.onTabSelected -= UITab_onTabSelected;
    }

    private void UITab_onTabSelected(InGameItem.ItemType type) {
        OnTabSelected(type);
    }

    public void Initialize() {
        Reset();
        LoadItems();
    }

    void LoadItems() {
        int index = 0;
        List<InGameItem> items = new List<InGameItem>();
        switch (itemsType) {
            case InGameItem.ItemType.Character:
                items = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharactersData();
                // FindIndex gives -1 when the saved ID is absent; integer division then treats it
                // as row 0, like the first row.
                index = items.FindIndex(p => p._ID.Equals(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter()));
                break;
            case InGameItem.ItemType.Glove:
                items = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllGlovesData();
                index = items.FindIndex(p => p._ID.Equals(VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedGlove()));
                break;
        }
        for (int i = 0; i < items.Count; i++) {
            GameObject itemObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_InGameItem");
            itemObj.transform.SetParent(ContentParent.transform);
            itemObj.transform.localScale = Vector3.one;
            itemObj.transform.localEulerAngles = Vector3.zero;
            // Only z is zeroed; x and y are kept.
            Vector3 pos = itemObj.transform.localPosition;
            pos.z = 0;
            itemObj.transform.localPosition = pos;

            itemObj.GetComponent<UIInGameItem>().Init(items[i]);
            itemsList.Add(itemObj);
        }
        ScrollToCurrentSelected(index, items.Count);
    }

    void ScrollToCurrentSelected(int index, int totalItems) {
        // Rows hold three tiles. With 10 items and selection index 7, the row is 2 and the last
        // row is 3, and the helper's result becomes the vertical position, where 1 is the top and
        // 0 the bottom.
        int currRow = index / 3;
        int maxRow = totalItems / 3;
        float scrollVal = VELTEREL_Utilities.GetLinearlyInterpolatedYForX(currRow, 0, 1, maxRow + 1, 0);
        scroller.verticalNormalizedPosition = scrollVal;
    }

    void Reset() {
        // Jumping to the top and then clearing the list stops tiles from stacking across tab
        // switches.
        scroller.verticalNormalizedPosition = 1;
        for (int i = 0; i < itemsList.Count; i++) {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(itemsList[i]);
        }
        itemsList.Clear();
    }

    public void CloseMenu() {
        VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.MainLevel, true, null);
    }

    void OnTabSelected(InGameItem.ItemType tabType) {
        itemsType = tabType;
        Initialize();
    }

    public void OpenLevelUpMenu() {
        var levelUpMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_LevelUpMenu");
        levelUpMenu.GetComponent<UILevelUpMenu>().Init();
    }
}
