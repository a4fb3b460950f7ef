/*
 * Drives a pooled pop-up in two modes. The message-only Initialize sets the text and an optional
 * icon, and Confirm, Cancel or Ok then close it at once. The overloads that take a callback start
 * a coroutine that polls each frame until Confirm or Cancel clears the wait flag. The coroutine
 * then passes the choice to the callback and closes the pop-up. ResetToDefaults clears the text,
 * flags, callback, title and icon for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using static Tags;

public class UIPopUpHelper: MonoBehaviour, IResetToDefaults {
    public Text InfoText;
    public Text PopUpTitle;

    public Image OptionalIcon;

    /// <summary>
    /// Set only by waitForConfirm. While it is true, the buttons record a choice instead of closing
    /// the pop-up.
    /// </summary>
    bool isWaitingForConfirm;

    bool isConfirm;

    System.Action<bool> confirmCallback;

    /// <summary>
    /// Written back to the title by ResetToDefaults.
    /// </summary>
    string defaultTitle = "Are You Sure?";

    public void Initialize(string InfoMessage, string iconID = "")
    {
        InfoText.text = InfoMessage;

        if(OptionalIcon != null)
        {
            OptionalIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(iconID);
        }
    }

    public void Initialize(string message, System.Action<bool> onConfirmAction)
    {
        confirmCallback = onConfirmAction;
        InfoText.text = message;
        StartCoroutine(waitForConfirm());
    }

    public void Initialize(string message, string title, System.Action<bool> onConfirmAction)
    {
        if(PopUpTitle != null)
        {
            PopUpTitle.text = title;
        }

        Initialize(message, onConfirmAction);
    }

    public void Initialize(string message, string title, System.Action<bool> onConfirmAction, string iconID)
    {
        if (PopUpTitle != null)
        {
            PopUpTitle.text = title;
        }

        if (OptionalIcon != null)
        {
            OptionalIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(iconID);
        }

        Initialize(message, onConfirmAction);
    }

    /// <summary>
    /// Polls once per frame, so the callback runs on the frame after the button press and before
    /// the pop-up returns to the pool.
    /// </summary>
    IEnumerator waitForConfirm()
    {
        isWaitingForConfirm = true;

        while(isWaitingForConfirm)
        {
            yield return null;
        }

        // Receives true from Confirm or Ok and false from Cancel.
        confirmCallback(isConfirm);
        CloseMenu();
    }    

    /// <summary>
    /// Ok routes here too.
    /// </summary>
    public void Confirm()
    { 
        if(isWaitingForConfirm)
        {
            isConfirm = true;
            isWaitingForConfirm = false;
        }
        else
        {
            isConfirm = true;
            CloseMenu();
        }
    }

    public void Cancel()
    {
        if (isWaitingForConfirm)
        {
            isConfirm = false;
            isWaitingForConfirm = false;
        }
        else
        {
            // In message-only mode, Cancel closes the pop-up just as Confirm does.
            isConfirm = true;
            CloseMenu();
        }
    }

    public void Ok()
    {
        Confirm();
    }

    public void CloseMenu()
    {        
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }

    /// <summary>
    /// Restores the default title and sets the icon to the manager's empty sprite, so a pooled
    /// pop-up shows nothing stale.
    /// </summary>
    public void ResetToDefaults()
    {
        InfoText.text = string.Empty;
        isConfirm = false;
        isWaitingForConfirm = false;

        confirmCallback = null;

        if(PopUpTitle != null)
        {
            PopUpTitle.text = defaultTitle;
        }

        if (OptionalIcon != null)
        {
            OptionalIcon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetEmptySprite();
        }

    }
}
