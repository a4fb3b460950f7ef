using System;

namespace RalraTo
{
    /// <summary>
    /// An item the wallet holds: a currency, or something bought once such as removing ads.
    /// Balances are kept by VirtualStorage, which raises onItemBalanceUpdated through this item.
    /// </summary>
    public class VirtualItem
    {
        public enum VirtualItemType
        {
            Consumable,
            NonConsumable
        }

        public delegate void VirtualItemBalanceEvent(VirtualItem item, int balance, int amountAdded);

        public static event VirtualItemBalanceEvent onItemBalanceUpdated;

        public string ItemID { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public VirtualItemType ItemType { get; private set; }

        /// <summary>
        /// The balance the item starts with before anything is saved.
        /// </summary>
        public int DefaultBalance { get; private set; }

        public string IconName { get; private set; }

        public VirtualItem(string itemID, string name, string description, VirtualItemType itemType, int defaultBalance, string iconName)
        {
            ItemID = itemID;
            Name = name;
            Description = description;
            ItemType = itemType;
            DefaultBalance = defaultBalance;
            IconName = iconName;
        }

        internal void NotifyBalanceUpdated(int balance, int amountAdded)
        {
            if (onItemBalanceUpdated != null)
            {
                onItemBalanceUpdated(this, balance, amountAdded);
            }
        }
    }
}
