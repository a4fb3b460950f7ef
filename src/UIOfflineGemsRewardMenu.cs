/*
 * Presents gems earned while offline and hands the payout to a pooled reward popup. Initialize
 * stores the amount and an optional callback and shows the collect view. CollectReward swaps to
 * the after-collect view and starts the popup, whose completion runs the callback and then returns
 * this menu to the pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOfflineGemsRewardMenu : MonoBehaviour {
    public Text GemsEarnedText;
    public Image VCImg;
    public UIGemFragments GemsFragmentsScript;

    public Text AfterCollectAmtDisplayText;
    public GameObject CollectObj, AfterAmtObj;

    int rewardAmt;
    System.Action onCollect;

    public void Initialize(int gemsEarned,System.Action callbackOnCollect = null) {
        CollectObj.SetActive(true);
        AfterAmtObj.SetActive(false);

        onCollect = callbackOnCollect;
        AfterCollectAmtDisplayText.text = Mathf.Sign(gemsEarned) == -1 ? "-":"+"+gemsEarned;
        
        //Initialize the Menu
        GemsEarnedText.text = gemsEarned.ToString();
        rewardAmt = gemsEarned;
    }

    //button related
    public void CollectReward() {
        CollectObj.SetActive(false);
        AfterAmtObj.SetActive(true);
        GameObject obj = VELTEREL_WB_Singleton<ObjectPool>.Instance.GetItemFromPool(Tags.GameTags.UI,"UI_VirtualCurrencyReward");
        obj.GetComponent<UIVirtualCurrencyReward>().Initialize(rewardAmt,()=> {
            // The callback is optional and may be null, so it is checked before invoking.
            if(onCollect != null)
                onCollect.Invoke();
            CloseMenu();
        });
    }

    void CloseMenu() {
        VELTEREL_WB_Singleton<ObjectPool>.Instance.ReturnItemToPool(this.gameObject);
    }
}
