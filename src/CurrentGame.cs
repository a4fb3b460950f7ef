/// <summary>
/// Holds the active level's data in one static field for shared access.
/// </summary>
public class CurrentGame
{
    public static LevelMap currentLevelData;
}
