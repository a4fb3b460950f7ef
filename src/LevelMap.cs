/*
 * Describes a level: its game type, ID, name, the level required to unlock it, and its list of
 * environment blocks.
 */
using System.Collections.Generic;

public class LevelMap
{
    public GameType _gameType;

    public string _levelID;

    public string _levelName;
    
    public string _unlockReqLevelID;

    public List<EnvBlockData> _envBlocksList;

    public LevelMap()
    {
    }

    public LevelMap(LevelMap lmap)
    {
        _gameType = lmap._gameType;
        _levelID = lmap._levelID;
        _levelName = lmap._levelName;
        _unlockReqLevelID = lmap._unlockReqLevelID;
        // The copy gets a new list, so adding or removing blocks does not touch the source, but
        // the EnvBlockData entries are shared. The source list must not be null, or the List
        // constructor throws.
        _envBlocksList= new List<EnvBlockData>(lmap._envBlocksList);
    }
}
