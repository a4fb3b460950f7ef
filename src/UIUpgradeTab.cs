/*
 * Shows one upgrade type's next cost and level, shows whether that upgrade can be bought, and
 * forwards clicks. Refresh pulls every value from GameManager. It runs on enable, whenever
 * GameManager raises onUpgradeType, and whenever any tab is selected through the static SelectTab,
 * which every enabled tab hears. OnClickUpgrade does not refresh the tab itself; the display
 * changes when onUpgradeType arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUpgradeTab : MonoBehaviour 
{
    public UpgradeType Type;
    public Text TitleText;
    public Text UpgradeAmtText;
    public Button UpgradeBtn;
    public Image UpgradeBtnImg;
    public GameObject AvailableFX;
    public static event System.Action<UpgradeType> onUpgradeTabSelected;
    
    void OnEnable () 
    {
        this.Refresh();
        
        // Each tab subscribes to the shared static event, so one SelectTab call reaches every
        // enabled tab, the chosen one included.
        UIUpgradeTab.onUpgradeTabSelected += UIUpgradeTab_onUpgradeTabSelected;
        GameManager.onUpgradeType += GameManager_onUpgradeType;
    }

    private void OnDisable()
    {
        UIUpgradeTab.onUpgradeTabSelected -= UIUpgradeTab_onUpgradeTabSelected;
        GameManager.onUpgradeType -= GameManager_onUpgradeType;
    }

    private void GameManager_onUpgradeType(UpgradeType upgType)
    {
        this.Refresh();
    }
    
    private void UIUpgradeTab_onUpgradeTabSelected(UpgradeType type)
    {
        if (type == this.Type)
        {
            this.SetActiveTab(true);
        }
        else
        {
            this.SetActiveTab(false);
        }
        
        this.Refresh();
    }

    private void SetActiveTab(bool active)
    {
        if (active)
        {
           
        }
        else
        {
            
        }
    }

    private void Refresh()
    {
        this.UpgradeAmtText.text = "$" + VELTEREL_WB_Singleton<GameManager>.Instance.GetNextUpgradeCostFor(this.Type);
        // One is added to GetCurrUpgradeLevelFor, so a current level of 0 shows as "(1)" after the
        // type name.
        this.TitleText.text = this.Type.ToString() + " (" + (VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrUpgradeLevelFor(this.Type) + 1) + ")";
        
        // When the next upgrade is available, the button is clickable, AvailableFX is shown and
        // the button image takes the upgrade's color. Otherwise the button is disabled and grey.
        if (VELTEREL_WB_Singleton<GameManager>.Instance.IsNextUpgradeAvailableFor(this.Type))
        {
            this.UpgradeBtn.interactable = true;
            this.AvailableFX.SetActive(true);
            this.UpgradeBtnImg.color = VELTEREL_WB_Singleton<GameManager>.Instance.GetColorForUpgrade(this.Type);
        }
        else
        {
            this.UpgradeBtn.interactable = false;
            this.AvailableFX.SetActive(false);
            this.UpgradeBtnImg.color = Color.grey;
        }
    }

    public void OnClickUpgrade()
    {
        VELTEREL_WB_Singleton<GameManager>.Instance.UpgradeFor(this.Type, null);
    }

    public void OnClickTab()
    {
        SelectTab(this.Type);
    }
    
    public static void SelectTab(UpgradeType upgType)
    {
        // The null check skips the invoke when no tab is enabled to listen.
        if (UIUpgradeTab.onUpgradeTabSelected != null)
        {
            UIUpgradeTab.onUpgradeTabSelected(upgType);
        }
    }
}
