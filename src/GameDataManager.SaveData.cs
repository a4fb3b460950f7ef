/*
 * Serializable containers for the player's saved progress. GameDataManager copies its live state
 * into one SaveData object and writes it as BSON through Json.NET, then reads the same shape back
 * on load. Each nested class holds one slice: currency balances, character and glove picks,
 * word-pickup position and upgrade levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalraTo;

/// <summary>
/// Holds one level's ID plus completion and bonus-completion flags, both false until set.
/// </summary>
[Serializable]
public class CareerLevelData
{
  public string level_id;
  public bool isComplete = false;
  public bool isBonusComplete = false;
}

[Serializable]
public class VirtualItemsData
{
  public string virtualItemID;
  public int balance;

  public VirtualItemsData()
  {
    virtualItemID = string.Empty;
    balance = 0;
  }

  public VirtualItemsData(string itemID, int balance)
  {
    this.virtualItemID = itemID;
    this.balance = balance;
  }
}

[Serializable]
public class PlayerCharacterData
{
  public string CurrSelected;
  public Dictionary<string, bool> UnlockDict;
}

[Serializable]
public class PlayerGlovesData
{
  public string CurrSelected;
  public Dictionary<string, bool> UnlockDict;
}

/// <summary>
/// A value of -1 in either "last" index means nothing has been picked or completed yet.
/// </summary>
[Serializable]
public class PickupWordsData {
  public int currentWordIndex;
  public int lastPickedLetterIndex = -1;
  public int lastCompletedWordIndex = -1;

  public PickupWordsData()
  {
    currentWordIndex = 0;
    lastPickedLetterIndex = -1;
    lastCompletedWordIndex = -1;
  }
}

[Serializable]
public class GameUpgradesData
{
  public int GemsPerHourLevel;
  public int FuelLevel;
  public int EarningsLevel;
  public int OfflineEarningsLevel;
  /// <summary>
  /// Starts as the default DateTime converted to UTC. LoadSaveData converts the loaded value to UTC
  /// again.
  /// </summary>
  public DateTime LastOfflineStamp;

  public GameUpgradesData()
  {
    LastOfflineStamp = new DateTime ().ToUniversalTime ();
    GemsPerHourLevel = 0;
    FuelLevel = 0;
    EarningsLevel = 0;
    OfflineEarningsLevel = 0;
  }
}

/// <summary>
/// Each field mirrors one private field of GameDataManager. A field missing from an older file
/// deserializes as null or 0, and LoadSaveData keeps its defaults for it.
/// </summary>
[Serializable]
public class SaveData
{
  public int Highscore = 0;
  public Dictionary<string, GameStat> GameStats;
  public List<VirtualItemsData> virtualItemsData;
  public PlayerCharacterData playerCharacterData;
  public PlayerGlovesData playerGloveData;
  public Dictionary<string, VELTEREL_DR_Objective> GameObjectives;
  public PickupWordsData pickupWordsData;
  public GameUpgradesData gameUpgradesData;
  public Dictionary<string, NewItemStatus> gameItemsNewStatusMap;
}
