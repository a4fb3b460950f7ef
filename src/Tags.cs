/// <summary>
/// Maps each GameTags member to a Unity tag string by index, so TagValues must stay in enum order;
/// note that PersistenObject maps to "PersistentObject".
/// </summary>
public class Tags
{
    public enum GameTags
    {
        Player,
        UI,
        PersistenObject,
        EnvBlock,
        FX,
        Pickup,
        Misc,
        Alphabet
    }

    public static string[] TagValues = new string[8] { "Player", "UI", "PersistentObject", "EnvBlock", "FX", "Pickup", "Misc", "Alphabet" };

    public static string GetTagFor(GameTags tag)
    {
        return TagValues[(int)tag];
    }
}
