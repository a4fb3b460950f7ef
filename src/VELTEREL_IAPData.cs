using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is the base class which defines the Data used in the IAP Purchase mechanism for this project.
/// The IAP Data is of two types (IAPType) - Consumable and NonConsumable
/// 
/// As per documentation - the Consumable type should be one that is recorded as a fulfilled transaction
/// versus one that is cataloged in your game, such as upgrades or other resources. 
/// These are one-time delivery items that cannot be"restocked"through Apple’s restore transactions.
/// Examples include health packs, grenades, and similar in game currency(Non-Renewing SubEscription?).
/// 
/// While the Non-Consumable type is one that is synced between the device and iTunes. Once marked as purchased, 
/// it also has the capability to be restored to any other devices linked to your iTunes account.
/// </summary>
public class VELTEREL_IAPData 
{
    public string iapProductID;
    public IAPType iapType;
    
    public string title;
    public string description;
    
    /// <summary>
    /// Each entry pairs an item ID with an amount.
    /// </summary>
    public List<VELTEREL_IAPVirtualItemData> listOfItemsToBeGiven;
    
    /// <summary>
    /// descr must not be null, because Equals is called on it. An empty description falls back to
    /// the title.
    /// </summary>
    public VELTEREL_IAPData(string prodID, string displayname, List<VELTEREL_IAPVirtualItemData> itemsList, string descr = "", IAPType iaptype = IAPType.Consumable)
    {
        this.iapProductID = prodID;
        this.title = displayname;
        // The list is stored as given, so later changes by the caller show through.
        this.listOfItemsToBeGiven = itemsList;
        iapType = iaptype;
        
        if (descr.Equals(string.Empty))
        {
            this.description = this.title;
        }
        else
        {
            this.description = descr;
        }
    }
    
    /// <summary>
    /// Consumable is the default when no type is passed to the constructor.
    /// </summary>
    public enum IAPType
    {
        Consumable,
        NonConsumable
    }
}

/// <summary>
/// One item ID paired with the amount to give.
/// </summary>
public class VELTEREL_IAPVirtualItemData
{
    public string itemID;
    public int amountToBeGiven;

    public VELTEREL_IAPVirtualItemData(string id, int amt)
    {
        this.itemID = id;
        this.amountToBeGiven = amt;
    }
}
