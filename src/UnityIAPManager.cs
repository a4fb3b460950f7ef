using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// The game's IAP products and the bridge to Unity IAP: buys, restores and hands a paid product's
/// items to the virtual storage.
/// </summary>
public class UnityIAPManager : VELTEREL_WB_Singleton<UnityIAPManager>, IInitCallBack, IStoreListener
{
	public delegate void IAPPurchaseEvent();

	public static event IAPPurchaseEvent onSuccessfulIAPPurchase;

	// The store listing is not part of the source: remove-ads is the only product the game names.
	// The index in this list is what GetProductIDForIndex hands out.
	private List<VELTEREL_IAPData> iapProducts = new List<VELTEREL_IAPData> {
		new VELTEREL_IAPData("velterel_jd_remove_ads", "Remove Ads", new List<VELTEREL_IAPVirtualItemData> { new VELTEREL_IAPVirtualItemData("velterel_jd_remove_ads", 1) }, "", VELTEREL_IAPData.IAPType.NonConsumable)
	};

	private IStoreController storeController;
	private IExtensionProvider storeExtensions;

	/// <summary>
	/// The store is asked for the products here; the splash does not wait for its answer, so buying
	/// is refused until OnInitialized has come back.
	/// </summary>
	public void Init (Action callBack)
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (VELTEREL_IAPData data in iapProducts) {
			builder.AddProduct(data.iapProductID, data.iapType == VELTEREL_IAPData.IAPType.NonConsumable ? ProductType.NonConsumable : ProductType.Consumable);
		}
		UnityPurchasing.Initialize(this, builder);

		UISplashScreen.UnRegisterSingleton(gameObject);
		callBack.Invoke();
	}

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		storeController = controller;
		storeExtensions = extensions;
	}

	public void OnInitializeFailed (InitializationFailureReason error)
	{
		Debug.Log("IAP initialization failed: " + error);
	}

	public void BuyProduct (string productID)
	{
		if (storeController == null) {
			Debug.Log("IAP not initialized, cannot buy: " + productID);
			return;
		}
		Product product = storeController.products.WithID(productID);
		if (product != null && product.availableToPurchase) {
			storeController.InitiatePurchase(product);
		} else {
			Debug.Log("IAP product not available: " + productID);
		}
	}

	/// <summary>
	/// Restored purchases come back through ProcessPurchase, like a new purchase.
	/// </summary>
	public void RestorePurchases ()
	{
		if (storeExtensions == null) {
			Debug.Log("IAP not initialized, cannot restore");
			return;
		}
		storeExtensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) => {
			Debug.Log("IAP restore finished: " + result);
		});
	}

	/// <summary>
	/// A paid product gives its items, then the store and the listeners are told.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
	{
		VELTEREL_IAPData data = GetIAPDataFor(e.purchasedProduct.definition.id);
		if (data == null) {
			Debug.Log("IAP purchase of an unknown product: " + e.purchasedProduct.definition.id);
			return PurchaseProcessingResult.Complete;
		}
		foreach (VELTEREL_IAPVirtualItemData item in data.listOfItemsToBeGiven) {
			RalraTo.VirtualStorage.GiveItem(item.itemID, item.amountToBeGiven);
		}
		VELTEREL_WB_Singleton<VELTEREL.Store.Store>.Instance.NotifyOnStorePurchase(e.purchasedProduct);
		if (onSuccessfulIAPPurchase != null) {
			onSuccessfulIAPPurchase();
		}
		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed (Product product, PurchaseFailureReason reason)
	{
		Debug.Log("IAP purchase failed: " + (product != null ? product.definition.id : "?") + ", " + reason);
	}

	public VELTEREL_IAPData GetIAPDataFor (string productID)
	{
		return iapProducts.Find(p => p.iapProductID == productID);
	}

	/// <summary>
	/// An index outside the list gives an empty id, which matches no product.
	/// </summary>
	public string GetProductIDForIndex (int index)
	{
		if (index < 0 || index >= iapProducts.Count) {
			return string.Empty;
		}
		return iapProducts[index].iapProductID;
	}

	/// <summary>
	/// Null until the store has answered, or for an id it does not list.
	/// </summary>
	public ProductMetadata GetProductMetadata (string productID)
	{
		if (storeController == null) {
			return null;
		}
		Product product = storeController.products.WithID(productID);
		return product != null ? product.metadata : null;
	}
}
