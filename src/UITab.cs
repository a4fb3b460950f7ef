/*
 * Tab button for the item screens. Select raises the static onTabSelected, and every enabled tab
 * colors itself as enabled or disabled depending on whether the type matches its own. A "new"
 * badge shows when CharacterDataManager reports unchecked characters or gloves for the tab's type.
 * The badge is rechecked on enable and whenever an item is selected, and the Character tab starts
 * enabled each time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UITab : MonoBehaviour {
    public InGameItem.ItemType tabType;
    public Image baseImage;

    public GameObject NewIndicator;

    /// <summary>
    /// Color32 converts implicitly to Color for these inspector defaults.
    /// </summary>
    public Color disabledColor = new Color32(142, 142, 142, 255);
    public Color enabledColor = new Color32(48, 167, 49, 255);

    /// <summary>
    /// Static, so a single Select reaches every subscribed tab, including the one that raised it.
    /// </summary>
    public static event Action<InGameItem.ItemType> onTabSelected;

    void OnEnable()
    {
        // Both subscriptions are removed in OnDisable, so disabled tabs ignore these events.
        onTabSelected += UITab_onTabSelected;
        UIInGameItem.onItemSelected += UIInGameItem_onItemSelected;
        CheckForNewItems();
        if (tabType == InGameItem.ItemType.Character)
        {
            // EnableTab also plays the click sound, so enabling the Character tab plays the click
            // sound.
            EnableTab();
        }
        else
        {
            DisableTab();
        }
    }

    void OnDisable()
    {
        onTabSelected -= UITab_onTabSelected;
        UIInGameItem.onItemSelected -= UIInGameItem_onItemSelected;
    }

    void UIInGameItem_onItemSelected(InGameItem obj, bool temporary)
    {        
        CheckForNewItems();
    }

    void UITab_onTabSelected(InGameItem.ItemType type)
    {
        if (type == tabType)
        {
            EnableTab();
        }
        else
        {
            DisableTab();
        }
    }

    void DisableTab()
    {
        baseImage.color = disabledColor;
    }

    void EnableTab()
    {
        baseImage.color = enabledColor;
        VELTEREL_WB_Singleton<AudioManager>.Instance.PlayAudioClip("UIClick");
    }

    void CheckForNewItems()
    {
        // Types without a case leave the badge as it is.
        switch (tabType)
        {
            case InGameItem.ItemType.Character:
                if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.isNewCharacterAvailableToCheck())
                {
                    NewIndicator.SetActive(true);
                }
                else
                {
                    NewIndicator.SetActive(false);
                }
                break;

            case InGameItem.ItemType.Glove:
                if (VELTEREL_WB_Singleton<CharacterDataManager>.Instance.isNewGloveAvailableToCheck())
                {
                    NewIndicator.SetActive(true);
                }
                else
                {
                    NewIndicator.SetActive(false);
                }
                break;
        }
    }

    public void Select()
    {
        // Null when no tab is enabled and subscribed.
        if (onTabSelected != null)
        {
            onTabSelected(tabType);
        }
    }
}
