/*
 * Displays a GameStatistics value by its ID, followed by an optional suffix, and refreshes each
 * time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStatValue : MonoBehaviour {
    public string StatID;
    public Text statValueText;
    public string suffix = string.Empty;

    void OnEnable()
    {
        RefreshStat();
    }

    void RefreshStat()
    {
        statValueText.text = VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue(StatID).ToString() + suffix;
    }
    
}
