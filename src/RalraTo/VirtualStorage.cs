using System;
using System.Collections.Generic;
using UnityEngine;

namespace RalraTo
{
    /// <summary>
    /// The list of items a game's wallet holds.
    /// </summary>
    public interface IVirtualAssets
    {
        VirtualItem[] GetVirtualItems();
    }

    /// <summary>
    /// The wallet. Initialize registers the items of an IVirtualAssets, each with the balance
    /// GameDataManager has saved for it, else its default balance. Every change goes to
    /// GameDataManager (UpdateVirtualItemDetails, then Save) and is raised as
    /// VirtualItem.onItemBalanceUpdated.
    /// </summary>
    public static class VirtualStorage
    {
        public static event Action onVirtualStorageInit;

        private static Dictionary<string, VirtualItem> virtualItems = new Dictionary<string, VirtualItem>();
        private static Dictionary<string, int> balances = new Dictionary<string, int>();

        /// <summary>
        /// Registers the items afresh, so a second call starts again from the saved balances.
        /// </summary>
        public static void Initialize(IVirtualAssets assets)
        {
            virtualItems.Clear();
            balances.Clear();

            List<VirtualItemsData> savedItems = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetAllVirtualItemsData();

            VirtualItem[] items = assets.GetVirtualItems();
            for (int i = 0; i < items.Length; i++)
            {
                VirtualItem item = items[i];
                VirtualItemsData saved = savedItems.Find(p => p.virtualItemID.Equals(item.ItemID));
                virtualItems[item.ItemID] = item;
                balances[item.ItemID] = (saved != null) ? saved.balance : item.DefaultBalance;
            }

            if (onVirtualStorageInit != null)
            {
                onVirtualStorageInit();
            }
        }

        /// <summary>
        /// 0 for an item not registered, or before Initialize has run.
        /// </summary>
        public static int GetItemBalance(string itemID)
        {
            if (itemID != null && balances.ContainsKey(itemID))
            {
                return balances[itemID];
            }
            return 0;
        }

        /// <summary>
        /// Adds amount to the item's balance; 0 changes nothing. An item bought once (NonConsumable) holds at most 1,
        /// so giving it again, as a restore does, changes nothing.
        /// </summary>
        public static void GiveItem(string itemID, int amount)
        {
            if (!IsKnownItem(itemID) || amount < 0)
            {
                Debug.LogWarning("VirtualStorage: cannot give " + amount + " of " + itemID);
                return;
            }

            int balance = balances[itemID];
            int newBalance = balance + amount;
            if (virtualItems[itemID].ItemType == VirtualItem.VirtualItemType.NonConsumable)
            {
                newBalance = Mathf.Min(newBalance, 1);
            }

            SetBalance(itemID, newBalance, newBalance - balance);
        }

        /// <summary>
        /// Takes amount from the item's balance. Callers check the balance first; taking more than
        /// the balance takes nothing and returns false, so a balance never goes below 0.
        /// </summary>
        public static bool TakeItem(string itemID, int amount)
        {
            if (!IsKnownItem(itemID) || amount < 0)
            {
                Debug.LogWarning("VirtualStorage: cannot take " + amount + " of " + itemID);
                return false;
            }

            int balance = balances[itemID];
            if (amount > balance)
            {
                Debug.LogWarning("VirtualStorage: cannot take " + amount + " of " + itemID + ", the balance is " + balance);
                return false;
            }

            SetBalance(itemID, balance - amount, -amount);
            return true;
        }

        private static bool IsKnownItem(string itemID)
        {
            return itemID != null && virtualItems.ContainsKey(itemID);
        }

        private static void SetBalance(string itemID, int balance, int amountAdded)
        {
            if (amountAdded == 0)
            {
                return;
            }

            VirtualItem item = virtualItems[itemID];
            balances[itemID] = balance;

            VELTEREL_WB_Singleton<GameDataManager>.Instance.UpdateVirtualItemDetails(item, balance);
            VELTEREL_WB_Singleton<GameDataManager>.Instance.Save();

            item.NotifyBalanceUpdated(balance, amountAdded);
        }
    }
}
