/*
 * Keeps BalanceText showing the balance of one virtual item. On enable it subscribes to
 * VirtualItem.onItemBalanceUpdated and reads the stored balance once. Updates for other items are
 * skipped by comparing each item's ID with the string for VirtualItemID.
 */
using UnityEngine;
using UnityEngine.UI;
using RalraTo;

public class UIVirtualItemBalance : MonoBehaviour
{
    public Text BalanceText;
    
    public RalraTo.VirtualAssets.VID VirtualItemID;
    
    public bool tweenBalance;

    private void OnEnable()
    {
       VirtualItem.onItemBalanceUpdated += VirtualItem_onItemBalanceUpdated;
       
       this.RefreshBalance();
    }
    
    private void OnDisable()
    {
        VirtualItem.onItemBalanceUpdated -= VirtualItem_onItemBalanceUpdated;
    }
    
    private void VirtualItem_onItemBalanceUpdated(VirtualItem item, int balance, int amtAdded)
    {
        if (item.ItemID.Equals(VirtualAssets.GetVIDString(this.VirtualItemID)))
        {
            if (tweenBalance)
            {
                LeanTween.cancel(gameObject);
                // The number counts over half a second from the old balance to the new one. For
                // example, a balance of 120 after adding 20 counts from 100 to 120. The tween runs
                // in unscaled time, so the count still animates while time is scaled to 0.
                LeanTween.value(gameObject, balance - amtAdded, balance, 0.5f).setOnUpdate((val)=>{this.BalanceText.text = ((int)val).ToString();}).setIgnoreTimeScale(true) ;
            }
            else
            {
                BalanceText.text = balance.ToString();
            }
        }
    }
    
    private void RefreshBalance()
    {
        int bal = VirtualStorage.GetItemBalance(VirtualAssets.GetVIDString(this.VirtualItemID));
        BalanceText.text = bal.ToString();
    }
}
