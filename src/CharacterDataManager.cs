/*
 * Loads character and glove definitions from two XML TextAssets into InGameItem objects during
 * Init, then answers lookups and unlock queries. Each item goes into a per-type dictionary, list
 * and ID list, and also into inGameItemsDict, which is shared across both types. IDs must
 * therefore be unique across both files, since Dictionary.Add throws on a duplicate. Unlock flags
 * and the Locked/New/Checked statuses live in GameDataManager. CheckForNewItemStatus compares each
 * item's cost with the gem balance or a GameStatistics value to decide when it becomes New.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using UnityEngine;

public class CharacterDataManager : VELTEREL_WB_Singleton<CharacterDataManager>, IInitCallBack
{
    public TextAsset CharactersXML;
    public TextAsset GlovesXML;

    /// <summary>
    /// Keyed by the id attribute. characterList keeps the file order, which the dictionary does not
    /// promise.
    /// </summary>
    private Dictionary<string, InGameItem> charactersDataDict = new Dictionary<string, InGameItem>();
    private List<string> characterIDS = new List<string>();
    private List<InGameItem> characterList = new List<InGameItem>();

    private Dictionary<string, InGameItem> glovesDataDict = new Dictionary<string, InGameItem>();
    private List<string> gloveIDS = new List<string>();
    private List<InGameItem> glovesList = new List<InGameItem>();

    /// <summary>
    /// Holds both characters and gloves, so it can tell whether an ID is known at all before the
    /// type-specific checks.
    /// </summary>
    private Dictionary<string, InGameItem> inGameItemsDict = new Dictionary<string, InGameItem>();

    public void Init(Action callBack)
    {
        // Characters load before gloves, so a glove whose ID repeats a character's ID makes the
        // Add into inGameItemsDict throw.
        LoadCharactersData();
        LoadGlovesData();
        callBack();
        UISplashScreen.UnRegisterSingleton(this.gameObject);
    }

	private void LoadCharactersData()
	{
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(CharactersXML.text);
        // Index 1 takes the document's second top-level node as the root, and each of its children
        // is one item with an id attribute.
        XmlNodeList info = xmlDoc.ChildNodes[1].ChildNodes;

        for (int i = 0; i < info.Count; ++i)
        {
            InGameItem newItem = new InGameItem();
            newItem._ID = info[i].Attributes["id"].Value;
            newItem._ItemType = InGameItem.ItemType.Character;
            XmlNodeList itemInfo = info[i].ChildNodes;

            // Unknown element names are skipped. When several cost elements are present, the last
            // one decides both the kind and the amount. With none, _Cost stays 0 and _CostType
            // keeps its default, Gems.
            for (int j = 0; j < itemInfo.Count; ++j)
            {
                switch(itemInfo[j].Name)
                {
                    case "Cost":
                        newItem._CostType = InGameItem.CostType.Gems;
                        newItem._Cost = int.Parse(itemInfo[j].InnerXml);
                        break;
                    case "WordsRequired":
                        newItem._CostType = InGameItem.CostType.Words;
                        newItem._Cost = int.Parse(itemInfo[j].InnerXml);
                        break;
                    case "ScoreRequired":
                        newItem._CostType = InGameItem.CostType.Score;
                        newItem._Cost = int.Parse(itemInfo[j].InnerXml);
                        break;
                    case "LevelRequired":
                        newItem._CostType = InGameItem.CostType.Level;
                        // Example: <LevelRequired>5</LevelRequired> gives CostType Level and Cost
                        // 5, meaning player level 5 or above.
                        newItem._Cost = int.Parse(itemInfo[j].InnerXml);
                        break;
                    case "Special":
                        string sid = itemInfo[j].Attributes["id"].Value;
                        string sval = itemInfo[j].Attributes["val"].Value;
                        // The numeric id attribute is cast straight to UpgradeType, and val is
                        // kept as a whole-number percent. int.Parse throws on text that is not a
                        // number.
                        UpgradeType type = (UpgradeType) int.Parse(sid);
                        newItem._SpecialAttrType = type;
                        newItem._SpecialAttrPercVal = int.Parse(sval);
                        break;
                }
            }

            // List order follows the file, and IsCharacterUnlocked relies on that for index 0.
            characterList.Add(newItem);
            charactersDataDict.Add(newItem._ID, newItem);
            inGameItemsDict.Add(newItem._ID, newItem);
            characterIDS.Add(newItem._ID);
        }
    }

    /// <summary>
    /// Parses the gloves file exactly as LoadCharactersData parses characters, except that items
    /// are tagged Glove.
    /// </summary>
    private void LoadGlovesData()
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(GlovesXML.text);
        XmlNodeList info = xmlDoc.ChildNodes[1].ChildNodes;

        for (int i = 0; i < info.Count; ++i)
        {
            InGameItem newItem = new InGameItem();
            newItem._ID = info[i].Attributes["id"].Value;
            newItem._ItemType = InGameItem.ItemType.Glove;
            XmlNodeList itemInfo = info[i].ChildNodes;

            for (int j = 0; j < itemInfo.Count; ++j)
            {
                switch (itemInfo[j].Name)
                {
                    case "Cost":
                        newItem._CostType = InGameItem.CostType.Gems;
                        newItem._Cost = int.Parse(itemInfo[j].InnerXml);
                        break;
                    case "WordsRequired":
                        newItem._CostType = InGameItem.CostType.Words;
                        newItem._Cost = int.Parse(itemInfo[j].InnerXml);
                        break;
                    case "ScoreRequired":
                        newItem._CostType = InGameItem.CostType.Score;
                        newItem._Cost = int.Parse(itemInfo[j].InnerXml);
                        break;
                    case "LevelRequired":
                        newItem._CostType = InGameItem.CostType.Level;
                        newItem._Cost = int.Parse(itemInfo[j].InnerXml);
                        break;
                    case "Special":
                        string sid = itemInfo[j].Attributes["id"].Value;
                        string sval = itemInfo[j].Attributes["val"].Value;
                        UpgradeType type = (UpgradeType)int.Parse(sid);
                        newItem._SpecialAttrType = type;
                        newItem._SpecialAttrPercVal = int.Parse(sval);
                        break;
                }
            }

            glovesList.Add(newItem);
            glovesDataDict.Add(newItem._ID, newItem);
            inGameItemsDict.Add(newItem._ID, newItem);
            gloveIDS.Add(newItem._ID);
        }
    }

    public InGameItem GetCharacterData(string cid)
    {
        if(charactersDataDict.ContainsKey(cid))
        {
            return charactersDataDict[cid];
        }
        return null;
    }

    public List<InGameItem> GetAllCharactersData()
    {
        // A new list built from the dictionary values, so callers may change it. Its order comes
        // from the dictionary, not the file.
        return new List<InGameItem>(charactersDataDict.Values);
    }    

    public List<string> GetAllCharacterIDS()
    {
        // Returns the internal list itself, so changes made by a caller reach the manager.
        return characterIDS;
    }

    public InGameItem GetGloveData(string id)
    {
        if (glovesDataDict.ContainsKey(id))
        {
            return glovesDataDict[id];
        }
        return null;
    }

    public List<InGameItem> GetAllGlovesData()
    {
        return new List<InGameItem>(glovesDataDict.Values);
    }

    public List<string> GetAllGloveIDS()
    {
        return gloveIDS;
    }

    /// <summary>
    /// The first character in the file always counts as unlocked. Other characters use the player's
    /// UnlockDict, and an ID missing from it counts as locked.
    /// </summary>
    public bool IsCharacterUnlocked(string cid)
    {
        if (cid.Equals(characterList[0]._ID))
        {
            return true;
        }

        PlayerCharacterData ownedCharacters = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPlayerCharacterData();
        if (ownedCharacters.UnlockDict.ContainsKey(cid))
        {
            return ownedCharacters.UnlockDict[cid];
        }
        return false;
    }

    /// <summary>
    /// Follows the same rule as IsCharacterUnlocked, using the first glove in the file and the
    /// player's glove UnlockDict.
    /// </summary>
    public bool IsGloveUnlocked(string id)
    {        
        if (id.Equals(glovesList[0]._ID))
        {
            return true;
        }

        PlayerGlovesData ownedGloves = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetPlayerGloveData();
        if (ownedGloves.UnlockDict.ContainsKey(id))
        {
            return ownedGloves.UnlockDict[id];
        }
        return false;
    }

    public bool IsItemUnlocked(string id)
    {
        bool retVal = false;
        // An ID found in neither file returns false.
        if(inGameItemsDict.ContainsKey(id))
        {
            if(charactersDataDict.ContainsKey(id))
            {
                retVal = IsCharacterUnlocked(id);
            }
            else if(glovesDataDict.ContainsKey(id))
            {
                retVal = IsGloveUnlocked(id);
            }
        }
        return retVal;
    }

    /// <summary>
    /// Records the purchase in GameDataManager under the item's type. An unknown ID is ignored.
    /// </summary>
    public void SetItemUnlocked(string id)
    {
        if (inGameItemsDict.ContainsKey(id))
        {
            if (charactersDataDict.ContainsKey(id))
            {
                VELTEREL_WB_Singleton<GameDataManager>.Instance.SetCharacterBought(id);
            }
            else if (glovesDataDict.ContainsKey(id))
            {
                VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGloveBought(id);
            }
        }
    }

    public List<string> GetAllItemIDS()
    {
        return new List<string>(inGameItemsDict.Keys);
    }

    /// <summary>
    /// Stops at the first item whose status is New.
    /// </summary>
    public bool isNewItemAvailableToCheck()
    {
        bool retVal = false;
        List<string> idList = GetAllItemIDS();
        for(int k = 0; k < idList.Count; ++k)
        {
            if (VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(idList[k]) == NewItemStatus.New)
            {
                retVal = true;
            }

            if(retVal)
            {
                break;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Marks items whose requirement is now met as New and returns them; each item is reported once
    /// per Locked-to-New change.
    /// </summary>
    public List<InGameItem> CheckForNewItemStatus()
    {
        // An item with cost 0 is set to Checked on every call and is never reported.
        List<InGameItem> newItems = new List<InGameItem>();
        List<string> idList = GetAllItemIDS();
        for (int k = 0; k < idList.Count; ++k)
        {
            InGameItem currItem = inGameItemsDict[idList[k]];
            if(currItem._Cost == 0)
            {
                VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameItemStatus(currItem._ID, NewItemStatus.Checked);
            }
            else
            {
                // Example: a Score item costing 5000, with a highscore of 6000 and status Locked,
                // is returned and set to New. On the next call its status is New, so it is
                // skipped.
                switch(currItem._CostType)
                {
                    case InGameItem.CostType.Gems:
                        // Only items still Locked can become New, so an item already marked New
                        // is not reported again.
                        if (VELTEREL_WB_Singleton<GameManager>.Instance.GetGemsBalance() >= currItem._Cost && 
                            VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(currItem._ID) == NewItemStatus.Locked)
                        {
                            newItems.Add(currItem);
                            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameItemStatus(currItem._ID, NewItemStatus.New);
                        }
                        break;
                    case InGameItem.CostType.Words:
                        // Words items compare the collected-words statistic, Score items compare
                        // the highscore, and Level items compare the player level, each with >=
                        // against _Cost.
                        if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_WORDS_COLLECTED") >= currItem._Cost &&
                            VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(currItem._ID) == NewItemStatus.Locked)
                        {
                            newItems.Add(currItem);
                            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameItemStatus(currItem._ID, NewItemStatus.New);
                        }
                        break;
                    case InGameItem.CostType.Score:
                        if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_HIGHSCORE") >= currItem._Cost &&
                            VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(currItem._ID) == NewItemStatus.Locked)
                        {
                            newItems.Add(currItem);
                            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameItemStatus(currItem._ID, NewItemStatus.New);
                        }
                        break;
                    case InGameItem.CostType.Level:
                        if (VELTEREL_WB_Singleton<GameStatistics>.Instance.GetStatValue("STAT_PLAYER_LEVEL") >= currItem._Cost &&
                            VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(currItem._ID) == NewItemStatus.Locked)
                        {
                            newItems.Add(currItem);
                            VELTEREL_WB_Singleton<GameDataManager>.Instance.SetGameItemStatus(currItem._ID, NewItemStatus.New);
                        }
                        break;
                }                
            }
        }
        return newItems;
    }

    /// <summary>
    /// Looks only at character IDs, in file order, and stops at the first New one.
    /// </summary>
    public bool isNewCharacterAvailableToCheck()
    {
        bool retVal = false;
        List<string> idList = GetAllCharacterIDS();
        for (int k = 0; k < idList.Count; ++k)
        {
            if (VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(idList[k]) == NewItemStatus.New)
            {
                retVal = true;
            }

            if (retVal)
            {
                break;
            }
        }
        return retVal;
    }

    /// <summary>
    /// Looks only at glove IDs, in file order, and stops at the first New one.
    /// </summary>
    public bool isNewGloveAvailableToCheck()
    {
        bool retVal = false;
        List<string> idList = GetAllGloveIDS();
        for (int k = 0; k < idList.Count; ++k)
        {
            if (VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameItemStatus(idList[k]) == NewItemStatus.New)
            {
                retVal = true;
            }

            if (retVal)
            {
                break;
            }
        }
        return retVal;
    }
}
