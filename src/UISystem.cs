using UnityEngine;

/// <summary>
/// Shows short toast messages ("NOT ENOUGH GEMS!"). Each one is a "UI_Notification" taken from
/// the pool: its UIInfoNotification shows the text, and its UINotification returns it to the pool
/// after a few seconds.
/// </summary>
public class UISystem : VELTEREL_WB_Singleton<UISystem>
{
    public enum NotificationLocation
    {
        Center,
        Top
    }

    private const string NotificationName = "UI_Notification";

    /// <summary>
    /// Where the text panel sits on its canvas for each location.
    /// </summary>
    public Vector2 CenterPosition = Vector2.zero;
    public Vector2 TopPosition = new Vector2(0f, 700f);

    public void ShowGenericUINotification(string message, NotificationLocation location = NotificationLocation.Center)
    {
        GameObject notification = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI, NotificationName);
        if (notification == null)
        {
            return;
        }

        UIInfoNotification info = notification.GetComponentInChildren<UIInfoNotification>(true);
        if (info == null)
        {
            Debug.LogWarning("UISystem: " + NotificationName + " has no UIInfoNotification to show \"" + message + "\"");
            return;
        }

        info.Initialize(message);

        RectTransform panel = info.transform as RectTransform;
        if (panel != null)
        {
            panel.anchoredPosition = (location == NotificationLocation.Top) ? TopPosition : CenterPosition;
        }
    }
}
