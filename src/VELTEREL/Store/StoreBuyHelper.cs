/*
 * Fills a store button with a product's price, title and icon, and starts the purchase when it is
 * pressed. On enable it looks up the product ID for prodIDIndex from UnityIAPManager and writes
 * the price and title. Initialize can instead set the ID and texts directly, then raises sbhInit
 * with this object. BuyMarketItem asks the Store to buy the product, but for non-consumables only
 * when the player's balance of it is zero.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace VELTEREL.Store
{
    public class StoreBuyHelper : MonoBehaviour, IResetToDefaults
    {
        public delegate void SBHInit(GameObject obj);

        public int prodIDIndex;

        public Text priceField;

        public Text descriptionField;

        public Image icon;

        private string prod_id;

        public static event SBHInit sbhInit;

        private void OnEnable()
        {
            // Runs on every enable, so price and title refresh whenever the button is shown, and
            // any ID set by Initialize is replaced by the indexed one.
            prod_id = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetProductIDForIndex(prodIDIndex);
            UpdatePriceDetails();
            UpdateDetails();
        }

        private void UpdateDetails()
        {
            VELTEREL_IAPData iAPDataFor = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetIAPDataFor(prod_id);
            // The title is written only when IAP data exists and a description field is assigned.
            if (iAPDataFor != null && descriptionField != null)
            {
                descriptionField.text = iAPDataFor.title;
            }
        }

        private void UpdatePriceDetails()
        {
            if (priceField != null)
            {
                // GetPrice falls back to the word Buy, so the field is never left empty by a
                // missing product.
                priceField.text = GetPrice(prod_id);
            }
        }

        public void Initialize(string id, string priceText, string description)
        {
            prod_id = id;
            if (icon != null)
            {
                icon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetUIIconFor(id);
            }
            if (priceField != null)
            {
                priceField.text = priceText;
            }
            if (descriptionField != null)
            {
                descriptionField.text = description;
            }
            if (sbhInit != null)
            {
                // Listeners get the button's GameObject only after its ID and fields are set.
                sbhInit(base.gameObject);
            }
        }

        public void BuyMarketItem()
        {
            // prod_id must have IAP data here, because iapType is read without a null check.
            VELTEREL_IAPData iAPDataFor = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetIAPDataFor(prod_id);
            if (iAPDataFor.iapType == VELTEREL_IAPData.IAPType.NonConsumable)
            {
                // A balance of zero means not owned yet; any other balance shows the
                // already-purchased notice instead of buying.
                if (RalraTo.VirtualStorage.GetItemBalance(prod_id) == 0)
                {
                    Debug.Log("Buying Market Item: " + prod_id);
                    VELTEREL_WB_Singleton<global::VELTEREL.Store.Store>.Instance.BuyMarketItemWithID(prod_id);
                }
                else
                {
                    Debug.Log("Market Item already purchased: " + prod_id);
                    VELTEREL_WB_Singleton<UISystem>.Instance.ShowGenericUINotification("ALREADY PURCHASED!");
                }
            }
            else
            {
                VELTEREL_WB_Singleton<global::VELTEREL.Store.Store>.Instance.BuyMarketItemWithID(prod_id);
            }
        }

        public void BuyVirtualItem()
        {
        }

        public string GetPrice(string productId)
        {
            ProductMetadata productMetadata = VELTEREL_WB_Singleton<UnityIAPManager>.Instance.GetProductMetadata(productId);
            if (productMetadata != null)
            {
                // A price of exactly 0 or 0.01 shows the word Buy instead of the localized price
                // string.
                if (productMetadata.localizedPrice == 0.0100m || productMetadata.localizedPrice == 0m)
                {
                    return "Buy";
                }
                return productMetadata.localizedPriceString;
            }
            // Missing metadata also shows Buy.
            return "Buy";
        }

        public void ResetToDefaults()
        {
            if (icon != null)
            {
                icon.sprite = VELTEREL_WB_Singleton<SpritesManager>.Instance.GetEmptySprite();
            }
        }
    }
}
