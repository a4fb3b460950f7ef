/*
 * A plain data record for one character or glove: its ID, its cost and cost kind, its item kind,
 * and an optional special upgrade with a percent value.
 */
using UnityEngine;

public class InGameItem
{
    public enum CostType { Gems, Words, Score, Level }
    public enum ItemType { Character, Glove }

    public string _ID;
    public int _Cost;
    public ItemType _ItemType;
    public CostType _CostType;
    public UpgradeType _SpecialAttrType;
    public int _SpecialAttrPercVal;

    public InGameItem(){}

    public InGameItem(string id, int cost, ItemType type)
    {
        _ID = id;
        _Cost = cost;
        _ItemType = type;
    }
}
