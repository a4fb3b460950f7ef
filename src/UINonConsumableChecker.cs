/*
 * Shows one of two objects according to whether the purchase at index prodIDIndex is owned: a
 * positive balance shows EnableObject and hides DisableObject, otherwise the reverse. The product
 * ID is resolved and checked on each enable, and any item balance change while enabled re-runs the
 * check.
 */
using UnityEngine;

public class UINonConsumableChecker : MonoBehaviour {
    //cool shortcut to check non consumables status
    public int prodIDIndex;
    public GameObject DisableObject;
    public GameObject EnableObject;

    private string productID;

    private void OnEnable() {
        productID = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetProductIDForIndex(prodIDIndex);
        CheckStatus();
        RalraTo.VirtualItem.onItemBalanceUpdated += VirtualItem_onItemBalanceUpdated;
    }

    private void OnDisable() {
        RalraTo.VirtualItem.onItemBalanceUpdated -= VirtualItem_onItemBalanceUpdated;
    }

    void VirtualItem_onItemBalanceUpdated(RalraTo.VirtualItem item, int balance, int amtAdded) {
        CheckStatus();
    }

    void CheckStatus() {
        if(RalraTo.VirtualStorage.GetItemBalance(productID) > 0) {
            DisableObject.SetActive(false);
            EnableObject.SetActive(true);
        } else {
            DisableObject.SetActive(true);
            EnableObject.SetActive(false);
        }
    }
}
