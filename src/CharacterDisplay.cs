/*
 * Shows the selected player character, taken from the object pool, on a placeholder, and turns the
 * placeholder toward a preset angle for the character tab or for other tabs. Enabling the
 * component builds the model and subscribes to tab and item selections. A tab change rebuilds the
 * model through Init. An item selection swaps the model only when a different character is picked,
 * and passes a chosen glove on. Both paths parent the model to the placeholder and zero its local
 * position and rotation.
 */
using UnityEngine;

public class CharacterDisplay : MonoBehaviour
{
    public Transform placeholder;

    public Vector3 defRot;

    public Vector3 glovesRot;

    private GameObject playerChar;

    /// <summary>
    /// Starts at the enum's default member; Init only tweens the placeholder when the requested
    /// type differs from this.
    /// </summary>
    private InGameItem.ItemType currType;

    private void OnEnable()
    {
        Init(InGameItem.ItemType.Character);
        UIInGameItem.onItemSelected += UIInGameItem_onItemSelected;
        UITab.onTabSelected += UITab_onTabSelected;
    }

    private void OnDisable()
    {
        UIInGameItem.onItemSelected -= UIInGameItem_onItemSelected;
        UITab.onTabSelected -= UITab_onTabSelected;
    }

    private void UITab_onTabSelected(InGameItem.ItemType type)
    {
        Init(type);
    }

    private void UIInGameItem_onItemSelected(InGameItem item, bool temporary)
    {
        if (playerChar == null)
        {
            // With no model yet, a character item spawns that character and any other item spawns
            // the saved selection.
            playerChar = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Player, (item._ItemType == InGameItem.ItemType.Character) ? item._ID : VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter());
        }
        else if (item._ItemType == InGameItem.ItemType.Character && item._ID != playerChar.name)
        {
            // The old model goes back to the pool before the new character is taken.
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(playerChar);
            // This branch already requires a Character item, so the ID passed here is always
            // item._ID.
            playerChar = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Player, (item._ItemType == InGameItem.ItemType.Character) ? item._ID : VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter());
        }
        // Glove items pass their ID and false; every other item passes an empty glove ID and true.
        playerChar.GetComponent<PlayerCharacter>().Init(CharacterMode.DisplayOnly, (item._ItemType == InGameItem.ItemType.Glove) ? item._ID : string.Empty, (item._ItemType == InGameItem.ItemType.Glove) ? false : true);
        playerChar.transform.SetParent(placeholder);
        playerChar.transform.localEulerAngles = Vector3.zero;
        playerChar.transform.localPosition = Vector3.zero;
        // Unlike Init, this path also resets local scale to one.
        playerChar.transform.localScale = Vector3.one;
    }

    private void Init(InGameItem.ItemType type)
    {
        print("Init character display");
        // The previous model is returned first, so the component only holds the newly taken one.
        if (playerChar != null)
        {
            VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(playerChar);
        }

        playerChar = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.Player, VELTEREL_WB_Singleton<GameDataManager>.Instance.GetCurrentSelectedCharacter());
        playerChar.transform.SetParent(placeholder);
        playerChar.transform.localEulerAngles = Vector3.zero;
        playerChar.transform.localPosition = Vector3.zero;
        PlayerCharacter pc = playerChar.GetComponent<PlayerCharacter>();
        pc.Init(CharacterMode.DisplayOnly, string.Empty, true);

        // Idle display is on for the character tab and off for every other tab.
        if(type == InGameItem.ItemType.Character)
        {
            pc.SetIdleDisplay(true);
        }
        else
        {
            pc.SetIdleDisplay(false);
        }

        if (currType != type)
        {
            // Cancelled first so a quick second tab change does not leave two rotation tweens
            // running on the placeholder.
            LeanTween.cancel(base.gameObject);
            // Tweens from the placeholder's current Euler angles to defRot or glovesRot over 0.5
            // s.
            LeanTween.value(base.gameObject, placeholder.transform.localEulerAngles, GetEulersFor(type), 0.5f).setEase(LeanTweenType.easeOutSine).setOnUpdate(delegate (Vector3 val)
            {
                placeholder.transform.localEulerAngles = val;
            });
        }
        currType = type;
    }

    private Vector3 GetEulersFor(InGameItem.ItemType type)
    {
        // Only Character maps to defRot; every other type uses glovesRot.
        return (type == InGameItem.ItemType.Character) ? defRot : glovesRot;
    }
}
