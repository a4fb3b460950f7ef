/*
 * Defines the game's virtual items, two consumable currencies and one non-consumable product, and
 * maps the VID enum to item ID strings.
 */
using UnityEngine;

namespace RalraTo
{
    public class VirtualAssets : IVirtualAssets
    {
        public enum VID
        {
            Gems,
            Cash
        }

        public static VirtualItem GEMS = new VirtualItem("Gems", "Gems", "Gems", VirtualItem.VirtualItemType.Consumable, 10, string.Empty);

        public static VirtualItem CASH = new VirtualItem("Cash", "Cash", "Cash", VirtualItem.VirtualItemType.Consumable, 100, string.Empty);

        public static VirtualItem REMOVE_ADS = new VirtualItem("velterel_jd_remove_ads", "Remove Ads", "Remove Ads", VirtualItem.VirtualItemType.NonConsumable, 0, string.Empty);

        public const string GEMS_ITEM_ID = "Gems";

        public const string CASH_ITEM_ID = "Cash";

        public const string REMOVE_ADS_PRODUCT_ID = "velterel_jd_remove_ads";

        public VirtualItem[] GetVirtualItems()
        {
            // Builds a new array on each call, in the order Gems, Remove Ads, Cash.
            return new VirtualItem[3] { GEMS, REMOVE_ADS, CASH };
        }

        public static string GetVIDString(VID id)
        {
            switch (id)
            {
                case VID.Gems:
                    return "Gems";
                case VID.Cash:
                    return "Cash";
                // Any value outside the two members falls back to the Gems ID.
                default:
                    return "Gems";
            }
        }
    }
}
