/*
 * Keeps the player's progress in memory and persists it as a BSON file under
 * Application.persistentDataPath. The progress covers the highscore, stats, objectives, currency
 * balances, character and glove unlocks, word pickups, upgrades and per-item status. Init builds
 * defaults from the CharacterDataManager and VirtualAssets catalogs, then loads the file over them
 * or writes a fresh one. Loading merges saved values only for IDs the catalogs still list, so the
 * defaults must exist first. Most setters call Save at once, and every completed write raises
 * gameSaved. SaveStats, SaveObjectives and UpdateVirtualItemDetails only change memory, so their
 * changes reach disk on the next Save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using RalraTo;

public class EnvironmentColor {
  public string TopColor;
  public string BottomColor;
  public string TintColor;

  public EnvironmentColor (string tc, string bc, string tint) {
    TopColor = tc;
    BottomColor = bc;
    TintColor = tint;
  }
}

public class GameDataManager : VELTEREL_WB_Singleton<GameDataManager>, IInitCallBack
{
  #region Static Method & Event

  public delegate void GameDataManagerEvent();
  /// <summary>
  /// Raised only by OverWriteSaveData, after the replacement data has been written.
  /// </summary>
  public static event GameDataManagerEvent gameSaveUpdated;
  public static event Action gameSaved;

  #endregion
  /// <summary>
  /// Appended directly to persistentDataPath, so the leading slash acts as the path separator.
  /// </summary>
  private const string SaveFileName = "/MPData.MPS";

  #region Pie Player Prefs

  private int highscore = 0;

  private Dictionary<string, GameStat> gameStats;

  private List<VirtualItemsData> virtualItemsDataList;

  private PlayerCharacterData _playerCharacterData;
  private PlayerGlovesData _playerGloveData;
  private PickupWordsData _pickupWordsData;
  private GameUpgradesData _gameUpgradesData;
  /// <summary>
  /// Not copied into SaveData, so these IDs are never written to the file.
  /// </summary>
  private List<String> _rewardNotificationIDList = new List<string>();

  /// <summary>
  /// Set by AutoSaveIn while a delayed save is pending. Save stops that coroutine because its own
  /// write makes the delayed one redundant.
  /// </summary>
  private bool isBusyWaitingForAutoSave = false;
  private bool isBusySaving = false;
  private Coroutine autoSaveCoroutine;

  private Dictionary<string, VELTEREL_DR_Objective> gameObjectives;

  private Dictionary<string, NewItemStatus> _gameItemsNewStatusMap = new Dictionary<string, NewItemStatus>();
  #endregion

  /// <summary>
  /// Builds or loads all data synchronously before running the callback, so the callback can read
  /// any getter.
  /// </summary>
  public void Init (Action callBack)
  {
    InitDataManager ();
    InitComplete ();
    callBack.Invoke ();
  }

  private void InitComplete ()
  {
    UISplashScreen.UnRegisterSingleton (this.gameObject);
  }


  /// <summary>
  /// Defaults are created first because LoadSaveData writes into the existing character, glove and
  /// item-status objects rather than replacing them.
  /// </summary>
  public void InitDataManager()
  {
    highscore = 0;
    gameStats = new Dictionary<string, GameStat> ();
    gameObjectives = new Dictionary<string, VELTEREL_DR_Objective> ();
    _pickupWordsData = new PickupWordsData ();
    _gameUpgradesData = new GameUpgradesData ();

    InitCharactersData ();
    InitGlovesData ();
    InitVirtualItemsDetails ();
    InitGameItemsStatusMap ();

    //LOAD FROM FILE SYSTEM
    if (File.Exists (Application.persistentDataPath + SaveFileName)) {
      Load();
    } else {
        Save ();
    }
  }

  #region Save/Load

  /// <summary>
  /// Snapshots the current state into a new SaveData and overwrites the file in full each time.
  /// </summary>
  public void Save()
  {
    if (isBusyWaitingForAutoSave && autoSaveCoroutine != null)
    {
      StopCoroutine (autoSaveCoroutine);
    }

    isBusyWaitingForAutoSave = false;
    isBusySaving = true;

    // When no file exists yet, every persisted field is rebuilt to defaults before writing, so the
    // first file always holds a fresh profile.
    if (!File.Exists (Application.persistentDataPath + SaveFileName))
    {
      highscore = 0;
      gameStats = new Dictionary<string, GameStat> ();
      gameObjectives = new Dictionary<string, VELTEREL_DR_Objective> ();
      _pickupWordsData = new PickupWordsData ();
      _gameUpgradesData = new GameUpgradesData ();

      InitCharactersData ();
      InitGlovesData ();
      InitGameItemsStatusMap ();
      InitVirtualItemsDetails ();
    }

    SaveData data = new SaveData ();

    data.Highscore = highscore;
    data.GameStats = gameStats;
    data.virtualItemsData = virtualItemsDataList;

    data.playerCharacterData = _playerCharacterData;
    data.playerGloveData = _playerGloveData;
    data.GameObjectives = gameObjectives;
    data.pickupWordsData = _pickupWordsData;
    data.gameUpgradesData = _gameUpgradesData;
    data.gameItemsNewStatusMap = _gameItemsNewStatusMap;

    // File.Create creates or truncates the file. CloseOutput is false, so the outer using disposes
    // the stream exactly once.
    using (StreamWriter sw = new StreamWriter (File.Create (Application.persistentDataPath + SaveFileName))) {
      using (BsonWriter writer = new BsonWriter (sw.BaseStream) { CloseOutput = false }) {
        JsonSerializer serializer = new JsonSerializer ();
        serializer.Serialize (writer, data);
      }
    }
    isBusySaving = false;

    if (gameSaved != null) {
      gameSaved ();
    }
  }
  /// <summary>
  /// If reading or merging throws, the file is deleted first. Save then finds no file and writes a
  /// default profile in its place.
  /// </summary>
  public void Load()
  {
    //LOAD FROM DEVICE
    if (File.Exists (Application.persistentDataPath + SaveFileName)) {
      using (StreamWriter sw = new StreamWriter (File.Open (Application.persistentDataPath + SaveFileName, FileMode.Open))) {
        try {
          using (BsonReader reader = new BsonReader (sw.BaseStream) { CloseInput = false }) {
            JsonSerializer serializer = new JsonSerializer ();
            SaveData sdata = serializer.Deserialize<SaveData> (reader);
            LoadSaveData (sdata);
          }
        } catch (Exception e) {
          Debug.Log ("Error loading save file! Overwriting new one..." + e.Message);
          // Closes the stream first, so the file is no longer held open when it is deleted.
          sw.Close ();
          System.IO.File.Delete (Application.persistentDataPath + SaveFileName);
          ResetData ();
          Save ();
        }
      }
    } else {
      Debug.LogWarning ("******* SAVE FILE NOT FOUND, SAVING A NEW FILE***********");
      Save ();
    }
  }

  /// <summary>
  /// Merges a SaveData into the defaults already in memory; it does not replace them wholesale.
  /// Null sections keep their defaults. Character, glove and item-status entries are copied only
  /// for IDs the current catalog lists, so IDs removed from the catalog are dropped and new ones
  /// keep their default values.
  /// </summary>
  void LoadSaveData(SaveData sdata)
  {
    highscore = sdata.Highscore;

    if (sdata.gameUpgradesData != null) {
      _gameUpgradesData = sdata.gameUpgradesData;
      _gameUpgradesData.LastOfflineStamp = _gameUpgradesData.LastOfflineStamp.ToUniversalTime ();
    }


    if (sdata.pickupWordsData != null) {
      _pickupWordsData = sdata.pickupWordsData;
    }

    if (sdata.GameObjectives != null) {
      this.gameObjectives = sdata.GameObjectives;
    } else {
      gameObjectives = new Dictionary<string, VELTEREL_DR_Objective> ();
    }

    if (sdata.playerCharacterData != null) {
      List<string> allCharacterIDS = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharacterIDS ();
      // A selection that is missing from the catalog falls back to the first catalog ID, which
      // InitCharactersData always unlocks.
      if (allCharacterIDS.Contains(sdata.playerCharacterData.CurrSelected)) {
        _playerCharacterData.CurrSelected = sdata.playerCharacterData.CurrSelected;
      } else {
        _playerCharacterData.CurrSelected = allCharacterIDS [0];
      }
      for (int i = 0; i < allCharacterIDS.Count; i++) {
        if (sdata.playerCharacterData.UnlockDict.ContainsKey (allCharacterIDS [i])) {
          _playerCharacterData.UnlockDict [allCharacterIDS [i]] = sdata.playerCharacterData.UnlockDict [allCharacterIDS [i]];
        }
      }
    }

    if (sdata.playerGloveData != null) {
      // Like the character selection, a saved glove that is no longer listed falls back to the
      // first listed glove, which InitGlovesData always unlocks.
      List<string> allGloveIDS = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllGloveIDS ();
      _playerGloveData.CurrSelected = allGloveIDS.Contains (sdata.playerGloveData.CurrSelected) ? sdata.playerGloveData.CurrSelected : allGloveIDS [0];
      for (int i = 0; i < allGloveIDS.Count; i++) {
        if (sdata.playerGloveData.UnlockDict.ContainsKey (allGloveIDS [i])) {
          _playerGloveData.UnlockDict [allGloveIDS [i]] = sdata.playerGloveData.UnlockDict [allGloveIDS [i]];
        }
      }
    }

    if (sdata.gameItemsNewStatusMap != null) {
      List<string> allItemIDs = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllItemIDS ();
      for (int i = 0; i < allItemIDs.Count; i++) {
        if (sdata.gameItemsNewStatusMap.ContainsKey (allItemIDs [i])) {
          _gameItemsNewStatusMap [allItemIDs [i]] = sdata.gameItemsNewStatusMap [allItemIDs [i]];
        }
      }
    }

    // An empty saved stats map is treated the same as a missing one, and both give a new empty
    // dictionary.
    if (sdata.GameStats != null && sdata.GameStats.Count > 0) {
      gameStats = sdata.GameStats;
    } else {
      gameStats = new Dictionary<string, GameStat> ();
    }

    // Each default entry is swapped for the saved entry with the same ID, so the saved balance
    // replaces the catalog's default balance.
    if (sdata.virtualItemsData != null && sdata.virtualItemsData.Count > 0) {
      for (int i = 0; i < virtualItemsDataList.Count; ++i) {
        if (i < sdata.virtualItemsData.Count) {
          VirtualItemsData fromMap = virtualItemsDataList [i];
          VirtualItemsData fromDataStore = sdata.virtualItemsData.FirstOrDefault (p => p.virtualItemID.Equals (fromMap.virtualItemID)); ;
          if (fromDataStore != null) {
            virtualItemsDataList [i] = fromDataStore;
          }
        }
      }
    } else {
      InitVirtualItemsDetails ();
    }
  }

  #endregion

  #region Characters and Gloves

  /// <summary>
  /// Keeps the existing object but rebuilds its unlock map from the catalog, which must hold at
  /// least one character. The first character is selected and always unlocked. Others are unlocked
  /// only if they cost 0, so costs [50, 0, 100] unlock the first two.
  /// </summary>
  void InitCharactersData()
  {
    if (_playerCharacterData == null) {
      _playerCharacterData = new PlayerCharacterData ();
    }
    _playerCharacterData.UnlockDict = new Dictionary<string, bool> ();

    List<InGameItem> charData = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllCharactersData ();
    _playerCharacterData.CurrSelected = charData [0]._ID;
    for (int i = 0; i < charData.Count; i++) {
      if (i == 0) {
        _playerCharacterData.UnlockDict.Add (charData [i]._ID, true);
      } else {
        _playerCharacterData.UnlockDict.Add (charData [i]._ID, charData [i]._Cost == 0 ? true : false);
      }
    }
  }

  /// <summary>
  /// Same scheme as InitCharactersData: the first catalog glove is selected and unlocked, and the
  /// others are unlocked only at cost 0.
  /// </summary>
  void InitGlovesData()
  {
    if (_playerGloveData == null) {
      _playerGloveData = new PlayerGlovesData ();
    }
    _playerGloveData.UnlockDict = new Dictionary<string, bool> ();

    List<InGameItem> gloveData = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllGlovesData ();
    _playerGloveData.CurrSelected = gloveData [0]._ID;
    for (int i = 0; i < gloveData.Count; i++) {
      if (i == 0) {
        _playerGloveData.UnlockDict.Add (gloveData [i]._ID, true);
      } else {
        _playerGloveData.UnlockDict.Add (gloveData [i]._ID, gloveData [i]._Cost == 0 ? true : false);
      }
    }
  }

  /// <summary>
  /// Every catalog item starts as Locked. The map is cleared first so repeated calls do not throw
  /// on duplicate keys.
  /// </summary>
  void InitGameItemsStatusMap()
  {
    _gameItemsNewStatusMap.Clear ();
    List<string> allItemIDs = VELTEREL_WB_Singleton<CharacterDataManager>.Instance.GetAllItemIDS ();
    for (int i = 0; i < allItemIDs.Count; i++) {
      _gameItemsNewStatusMap.Add (allItemIDs [i], NewItemStatus.Locked);
    }
  }

  #endregion

  #region Virtual Items

  /// <summary>
  /// Empties the list in place and refills it with one entry per catalog item at that item's
  /// default balance.
  /// </summary>
  void InitVirtualItemsDetails()
  {
    if (virtualItemsDataList == null) {
      virtualItemsDataList = new List<VirtualItemsData> ();
    }

    virtualItemsDataList.Clear ();
    foreach (VirtualItem vi in new VirtualAssets ().GetVirtualItems ()) {
      AddNewVirtualItemEntry (vi.ItemID, vi.DefaultBalance);
    }
  }

  void AddNewVirtualItemEntry(string id, int balance)
  {
    VirtualItemsData vid = new VirtualItemsData (id, balance);
    virtualItemsDataList.Add (vid);
  }
  #endregion

  #region Public Methods
  /// <summary>
  /// Returns a new dictionary, so adding or removing keys in the result does not change the stored
  /// map.
  /// </summary>
  public Dictionary<string, GameStat> GetGameStats()
  {
    if (gameStats != null) {
      Dictionary<string, GameStat> gd = new Dictionary<string, GameStat> (gameStats);
      return gd;
    }
    return null;
  }

  public List<GameStat> GetGameStatsList()
  {
    if (gameStats != null) {
      List<GameStat> gameStatsList = new List<GameStat> (this.gameStats.Values);
      return gameStatsList;
    }
    Debug.Log ("Stats null?");
    return null;

  }

  /// <summary>
  /// Only swaps the reference. The stats reach disk on the next Save.
  /// </summary>
  public void SaveStats(Dictionary<string, GameStat> stats)
  {
    this.gameStats = stats;
  }

  /// <summary>
  /// The result shares the live objects rather than copies. GameObjectives, upgrades and item
  /// statuses stay null, so passing it to OverWriteSaveData empties the objectives and leaves
  /// upgrades and item statuses unchanged.
  /// </summary>
  public SaveData CreateNewSaveFromCurrent()
  {
    SaveData data = new SaveData ();
    data.Highscore = highscore;
    data.GameStats = gameStats;
    data.virtualItemsData = virtualItemsDataList;

    data.playerCharacterData = _playerCharacterData;
    data.playerGloveData = _playerGloveData;
    data.pickupWordsData = _pickupWordsData;
    return data;
  }

  /// <summary>
  /// Merges through LoadSaveData, writes at once, then raises gameSaveUpdated so listeners can
  /// re-read.
  /// </summary>
  public void OverWriteSaveData(SaveData saveData)
  {
    LoadSaveData (saveData);
    Save ();
    if (gameSaveUpdated != null) {
      gameSaveUpdated ();
    }
  }

  #endregion

  #region Called by Stores

  /// <summary>
  /// Rebuilds the list from the catalog if it is empty, then sets the balance of the entry whose ID
  /// matches. Unknown IDs are ignored, and nothing is written until the next Save.
  /// </summary>
  public void UpdateVirtualItemDetails (RalraTo.VirtualItem virtualGood, int balance)
  {
    if (virtualItemsDataList == null || virtualItemsDataList.Count == 0) {
      InitVirtualItemsDetails ();
    }

    VirtualItemsData vid = virtualItemsDataList.Find (p => p.virtualItemID.Equals(virtualGood.ItemID));
    if (vid != null) {
      vid.balance = balance;
    }
  }
  #endregion

  #region Getters/Setters

  /// <summary>
  /// Returns a new list that holds the same entry objects, so changing a balance through it changes
  /// the stored data.
  /// </summary>
  public List<VirtualItemsData> GetAllVirtualItemsData()
  {
    return new List<VirtualItemsData> (virtualItemsDataList);
  }

  public List<string> GetRewardNotificationIDS()
  {
    return _rewardNotificationIDList;
  }

  /// <summary>
  /// A duplicate ID is not added again, but Save still runs.
  /// </summary>
  public void SetRewardID(string id)
  {
    if (!_rewardNotificationIDList.Contains (id)) {
      _rewardNotificationIDList.Add (id);
    }
    Save ();
  }

  /// <summary>
  /// Only a strictly higher score is stored and saved. With a stored 120, passing 120 does nothing.
  /// </summary>
  public void SetHighscore(int hs)
  {
    int hscore = GetHighscore ();
    if (hs > hscore) {
      highscore = hs;
      Save ();
    }
  }

  public int GetHighscore()
  {
    return this.highscore;
  }

  public PlayerCharacterData GetPlayerCharacterData()
  {
    return _playerCharacterData;
  }

  public void SetPlayerCharacterData(PlayerCharacterData pcd)
  {
    _playerCharacterData = pcd;
    Save ();
  }

  public void SetCharacterBought(string cid)
  {
    if (_playerCharacterData.UnlockDict.ContainsKey (cid)) {
      _playerCharacterData.UnlockDict [cid] = true;
      Save ();
    }
  }

  public string GetCurrentSelectedCharacter()
  {
    return _playerCharacterData.CurrSelected;
  }

  /// <summary>
  /// Requires only that the ID be a key in UnlockDict. The stored unlock value is not checked.
  /// </summary>
  public void SetCurrentSelectedCharacter(string cid)
  {
    if (_playerCharacterData.UnlockDict.ContainsKey (cid)) {
      _playerCharacterData.CurrSelected = cid;
      Save ();
    }
  }

  public PlayerGlovesData GetPlayerGloveData()
  {
    return _playerGloveData;
  }

  public void SetPlayerGloveData(PlayerGlovesData pcd)
  {
    _playerGloveData = pcd;
    Save ();
  }

  public void SetGloveBought(string cid)
  {
    if (_playerGloveData.UnlockDict.ContainsKey (cid)) {
      _playerGloveData.UnlockDict [cid] = true;
      Save ();
    }
  }

  public string GetCurrentSelectedGlove()
  {
    return _playerGloveData.CurrSelected;
  }

  public void SetCurrentSelectedGlove(string pid)
  {
    if (_playerGloveData.UnlockDict.ContainsKey (pid)) {
      _playerGloveData.CurrSelected = pid;
      Save ();
    }
  }

  public Dictionary<string, VELTEREL_DR_Objective> GetGameObjectives()
  {
    return gameObjectives;
  }

  /// <summary>
  /// Only swaps the reference. The objectives reach disk on the next Save.
  /// </summary>
  public void SaveObjectives(Dictionary<string, VELTEREL_DR_Objective> objsDict)
  {
    this.gameObjectives = objsDict;
  }

  public PickupWordsData GetPickupWordsData()
  {
    return _pickupWordsData;
  }

  public void SetPickUpWordsData(PickupWordsData pwd)
  {
    _pickupWordsData = pwd;
    Save ();
  }

  public GameUpgradesData GetGameUpgradesData ()
  {
    return _gameUpgradesData;
  }

  public void SetGameUpgradesData (GameUpgradesData gud)
  {
    _gameUpgradesData = gud;
    Save ();
  }

  /// <summary>
  /// An ID not in the map changes nothing, but Save still runs.
  /// </summary>
  public void SetGameItemStatus(string id, NewItemStatus status)
  {
    if (_gameItemsNewStatusMap.ContainsKey (id)) {
      _gameItemsNewStatusMap [id] = status;
    }

    Save ();
  }

  /// <summary>
  /// Any ID not in the map reports Locked, the same value a new catalog item starts with.
  /// </summary>
  public NewItemStatus GetGameItemStatus(string id)
  {
    if (_gameItemsNewStatusMap.ContainsKey (id)) {
      return _gameItemsNewStatusMap [id];
    } else {
      return NewItemStatus.Locked;
    }
  }
  #endregion

  #region Private Methods
  /// <summary>
  /// A request made while a delayed save is pending, or while a save is running, is dropped rather
  /// than rescheduled.
  /// </summary>
  void AutoSaveIn(int seconds)
  {
    if (isBusyWaitingForAutoSave || isBusySaving) {
      return;
    }

    isBusyWaitingForAutoSave = true;
    autoSaveCoroutine = StartCoroutine (AutoSave (seconds));
  }

  /// <summary>
  /// Save clears both flags itself. The resets after it keep the state consistent once the
  /// coroutine finishes.
  /// </summary>
  IEnumerator AutoSave(int afterSeconds)
  {
    yield return new WaitForSeconds (afterSeconds);
    Save ();
    isBusyWaitingForAutoSave = false;
    autoSaveCoroutine = null;
  }

  void ResetData()
  {

  }

  #endregion

}
