/*
 * Shows the current gems-per-hour rate and the cost of the next upgrade, and performs the upgrade
 * when the player can pay. ProcessUIStuff reads the rate and cost from GameManager and pulses the
 * rate label and indicator. Upgrade spends gems, raises GemsPerHourLevel in the saved upgrade
 * data, then runs ProcessUIStuff again so the labels are read anew. Closing returns this menu to
 * the pool and reopens the main menu, whose Initialize refreshes its upgrade badge.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOfflineGemsMenu : MonoBehaviour {
    public Text CurrentGemsPerHourText;

    public Text UpgradeCurrentGPH,UpgradeNextGPH, UpgradeCostText;
    public CanvasGroup CurrentIndicator;
    public GameObject UpgradeObj, MaxObj, CostObj;   

    public void Initialize() {
        CurrentIndicator.alpha = 0f;
        ProcessUIStuff();        
    }

    void ProcessUIStuff() {
        CurrentGemsPerHourText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetCurrentOfflineRewardsPerHour().ToString();
        UpgradeCurrentGPH.text = CurrentGemsPerHourText.text;        
        UpgradeCostText.text = VELTEREL_WB_Singleton<GameManager>.Instance.GetNextGemsPerHourUpgradeCost().ToString();

        GameUpgradesData upg = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();

        // After a 0.5 s delay the label grows to 1.2 scale over 0.5 s and shrinks back over
        // another 0.5 s, ending 1.5 s after the call.
        LeanTween.scale(CurrentGemsPerHourText.gameObject,new Vector3(1.2f,1.2f,1.2f),0.5f).setOnComplete(()=> {
            LeanTween.scale(CurrentGemsPerHourText.gameObject,Vector3.one,0.5f);
        }).setDelay(0.5f);

        // The indicator fades in and back out on the same timing, ending hidden as Initialize left
        // it.
        LeanTween.alphaCanvas(CurrentIndicator,1f,0.5f).setOnComplete(()=> {
            LeanTween.alphaCanvas(CurrentIndicator,0f,0.5f);
        }).setDelay(0.5f);
    }

    //button related
    public void Upgrade() {
        GameUpgradesData upg = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameUpgradesData();
        // The comparison allows spending the whole balance; 100 gems against a cost of 100 passes.
        if(VELTEREL_WB_Singleton<GameManager>.Instance.GetGemsBalance() >= VELTEREL_WB_Singleton<GameManager>.Instance.GetNextGemsPerHourUpgradeCost()) {
            VELTEREL_WB_Singleton<GameManager>.Instance.ConsumeVirtualCurrency(CurrencyType.Gems, VELTEREL_WB_Singleton<GameManager>.Instance.GetNextGemsPerHourUpgradeCost());
            // The level is raised on the fetched data and then written back through
            // SetGameUpgradesData.
            upg.GemsPerHourLevel++;
            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameUpgradesData(upg);            
        } else {
            VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("NOT ENOUGH GEMS!",UISystem.NotificationLocation.Top);
        }

        ProcessUIStuff();
    }

    //button related
    public void CloseMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject,()=> {
            GameObject menu = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_MainMenu");
            menu.GetComponent<UIMainMenu>().Initialize();
        });
    }
}
