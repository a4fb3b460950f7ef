/*
 * Shows the balance of one virtual currency in a Text and keeps it current. It reads the balance
 * when enabled and at Start, rereads it when storage finishes initialising, and animates the
 * number when this currency's balance changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICurrencyReader : MonoBehaviour
{
    public Text Amount;
    public RalraTo.VirtualAssets.VID CurrencyID;

    int currAmount;

    void OnEnable()
    {
        RalraTo.VirtualItem.onItemBalanceUpdated += HandleonVirtualItemBalanceUpdated;
        RalraTo.VirtualStorage.onVirtualStorageInit += HandleonVirtualStorageInit;
        ReadCurrency();
    }

    void OnDisable()
    {
        RalraTo.VirtualItem.onItemBalanceUpdated -= HandleonVirtualItemBalanceUpdated;
        RalraTo.VirtualStorage.onVirtualStorageInit -= HandleonVirtualStorageInit;
    }

    void HandleonVirtualStorageInit()
    {
        currAmount = RalraTo.VirtualStorage.GetItemBalance(RalraTo.VirtualAssets.GetVIDString(CurrencyID));

        SetAmount(currAmount);
    }

    void HandleonVirtualItemBalanceUpdated(RalraTo.VirtualItem vi, int balance, int amountAdded)
    {
        if (vi.ItemID.Equals(RalraTo.VirtualAssets.GetVIDString(CurrencyID)))
        {
            currAmount = balance;

            // Counts up from the balance before the change: a balance of 150 with 50 added tweens
            // the text from 100 to 150 over 0.7 s.
            int oldVal = currAmount - amountAdded;
            LeanTween.value(gameObject, SetAmount, oldVal, balance, 0.7f).setEase(LeanTweenType.easeOutSine).setIgnoreTimeScale(true);
        }
        else
        {
            // An update to any other item triggers a plain reread of this currency instead of an
            // animation.
            ReadCurrency();
        }
    }

    void Start()
    {
        ReadCurrency();
    }

    void ReadCurrency()
    {
        currAmount = RalraTo.VirtualStorage.GetItemBalance(RalraTo.VirtualAssets.GetVIDString(CurrencyID));
        SetAmount(currAmount);
    }

    void SetAmount(float value)
    {
        // Floors the tweened value, so 149.6 shows as 149.
        int shownAmount = Mathf.FloorToInt(value);
        Amount.text = shownAmount + "";
    }

}
