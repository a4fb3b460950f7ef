/*
 * Fills a horizontal strip with pooled icons for newly unlocked items and scrolls it into view.
 * ResetToDefaults hands the icons back to the pool, and the Show Me button loads the skin selector
 * and opens a character selector there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIItemSuggestMenu : MonoBehaviour, IResetToDefaults {
    public Transform content;
    public Text headerText;
    public ScrollRect scroller;

    List<GameObject> iconsList = new List<GameObject>();

    public void Init(List<InGameItem> items) {
        // The D format prints the count as an integer, so three items read "Unlocked! (3)".
        headerText.text = string.Format("Unlocked! ({0:D})", items.Count);
        for (int i = 0; i < items.Count; i++) {
            GameObject iconObj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_Icon");
            iconObj.transform.SetParent(content);
            iconObj.GetComponent<Image>().sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(items[i]._ID);
            // Scale is reset after reparenting so that a pooled icon keeps unit size under
            // content.
            iconObj.transform.localScale = Vector3.one;
            iconsList.Add(iconObj);
        }

        // Tweening from 1 to 0 over one second slides the scroll view from its right end to its
        // left end.
        LeanTween.value(gameObject, 1, 0, 1)
            .setOnUpdate((val)=> {
                scroller.horizontalNormalizedPosition = val;
            });
    }
    
    public void ShowMeClick() {
        VELTEREL_WB_Singleton<LevelLoader>.Instance.LoadLevel(GameLevels.SkinSelector, true, () => {
            var customizeMenu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, "UI_CharacterSelector");
            customizeMenu.GetComponent<IInitialize>().Initialize();
        });
    }

    public void ResetToDefaults() {
        for (int i = 0; i < iconsList.Count; i++) {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(iconsList[i]);
        }
        iconsList.Clear();
    }
}
