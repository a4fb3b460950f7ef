using System;
using System.Collections.Generic;

/// <summary>
/// One named statistic, kept in the save file by GameDataManager.
/// </summary>
[Serializable]
public class GameStat
{
    public string ID;
    public int Count;

    public GameStat()
    {
        ID = string.Empty;
        Count = 0;
    }

    public GameStat(string id, int count)
    {
        ID = id;
        Count = count;
    }
}

/// <summary>
/// Logs the game's statistics ("STAT_PLAY_COUNT", "STAT_HIGHSCORE", ...). The values live in
/// GameDataManager's stats, so they are saved and loaded with the rest of the game data; a stat
/// never logged reads 0. Every change raises gameStatUpdated with the stat and the amount it
/// moved by, then saves.
/// </summary>
public class GameStatistics : VELTEREL_WB_Singleton<GameStatistics>
{
    public static event Action<string, GameStat, int> gameStatUpdated;

    /// <summary>
    /// Adds amount to the stat, e.g. one more game played.
    /// </summary>
    public void LogIncreasingStat(string statID, int amount)
    {
        Dictionary<string, GameStat> stats = GetStats();
        GameStat stat = GetOrAddStat(stats, statID);
        stat.Count += amount;
        StatChanged(stats, statID, stat, amount);
    }

    /// <summary>
    /// Keeps the larger of the stored value and value; nothing changes, and nothing is raised,
    /// when value is not larger.
    /// </summary>
    public void LogMaxStat(string statID, int value)
    {
        Dictionary<string, GameStat> stats = GetStats();
        GameStat stat = GetOrAddStat(stats, statID);
        if (value > stat.Count)
        {
            int amountAdded = value - stat.Count;
            stat.Count = value;
            StatChanged(stats, statID, stat, amountAdded);
        }
    }

    /// <summary>
    /// Records value as the stat, e.g. the game count of the last perfect stop.
    /// </summary>
    public void LogGenericStat(string statID, int value)
    {
        SetStatValue(statID, value);
    }

    public void SetGameStat(string statID, int value)
    {
        SetStatValue(statID, value);
    }

    public int GetStatValue(string statID)
    {
        Dictionary<string, GameStat> stats = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameStats();
        if (stats != null && stats.ContainsKey(statID))
        {
            return stats[statID].Count;
        }
        return 0;
    }

    private void SetStatValue(string statID, int value)
    {
        Dictionary<string, GameStat> stats = GetStats();
        GameStat stat = GetOrAddStat(stats, statID);
        int amountAdded = value - stat.Count;
        stat.Count = value;
        StatChanged(stats, statID, stat, amountAdded);
    }

    /// <summary>
    /// A copy of the stored stats; the GameStat objects in it are the stored ones.
    /// </summary>
    private Dictionary<string, GameStat> GetStats()
    {
        Dictionary<string, GameStat> stats = VELTEREL_WB_Singleton<GameDataManager>.Instance.GetGameStats();
        if (stats == null)
        {
            stats = new Dictionary<string, GameStat>();
        }
        return stats;
    }

    private GameStat GetOrAddStat(Dictionary<string, GameStat> stats, string statID)
    {
        if (!stats.ContainsKey(statID))
        {
            stats.Add(statID, new GameStat(statID, 0));
        }
        return stats[statID];
    }

    /// <summary>
    /// Listeners run before the save, so what they update (objective progress) is written with
    /// the stat.
    /// </summary>
    private void StatChanged(Dictionary<string, GameStat> stats, string statID, GameStat stat, int amountAdded)
    {
        VELTEREL_WB_Singleton<GameDataManager>.Instance.SaveStats(stats);

        if (gameStatUpdated != null)
        {
            gameStatUpdated(statID, stat, amountAdded);
        }

        VELTEREL_WB_Singleton<GameDataManager>.Instance.Save();
    }
}
