/// <summary>
/// Identifies one environment block in a level map by its ID.
/// </summary>
public class EnvBlockData
{
    public string _ID;
}
