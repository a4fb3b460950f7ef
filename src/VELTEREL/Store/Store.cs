/*
 * Fronts in-app purchases. Init sets up the virtual item storage, buy and restore requests pass
 * straight to UnityIAPManager, and NotifyOnStorePurchase rebroadcasts a completed product's
 * store-specific ID to onStorePurchase subscribers.
 */
using System;
using UnityEngine;

namespace VELTEREL.Store
{
	public class Store : VELTEREL_WB_Singleton<Store>, IInitCallBack
	{
		public delegate void StoreMarketPurchaseEvent(string prodID);

		public static event StoreMarketPurchaseEvent onStorePurchase;

		public void Init (Action callBack)
		{
			RalraTo.VirtualStorage.Initialize(new RalraTo.VirtualAssets());
			InitComplete();
			callBack.Invoke();
		}

		void InitComplete ()
		{
			UISplashScreen.UnRegisterSingleton(gameObject);
		}

		public void BuyMarketItemWithID (string id)
		{
			try {
				// Exceptions from the purchase call are logged and not rethrown, so callers get no
				// failure signal from this method.
				UnityIAPManager.Instance.BuyProduct(id);
			} catch(Exception ex) {
				Debug.LogException(ex);
			}
		}

		public void RestoreTransactions ()
		{
			UnityIAPManager.Instance.RestorePurchases();
		}

		public void NotifyOnStorePurchase (UnityEngine.Purchasing.Product p)
		{
			if (onStorePurchase != null) {
				onStorePurchase(p.definition.storeSpecificId);
			}
		}

	}
}
