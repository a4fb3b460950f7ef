// The game's small enums, with the values the scripts use.

/// <summary>
/// Track colours. EnvironmentGenerator sorts its colour list by value to restart the same colour
/// order each run, so the order here is the list's starting order.
/// </summary>
public enum BlockColor
{
    Red,
    Blue,
    Green,
    Orange,
    Purple
}

/// <summary>
/// The numeric value is the Special id of the characters and gloves data files.
/// </summary>
public enum UpgradeType
{
    Fuel,
    Money,
    Offline
}

public enum SliderStopType
{
    Perfect,
    Fantastic,
    Normal
}

public enum PickupType
{
    Gem,
    Cash,
    Boost,
    Alphabet
}

public enum PickupAmount
{
    Small,
    Big
}

/// <summary>
/// Same order as RalraTo.VirtualAssets.VID.
/// </summary>
public enum CurrencyType
{
    Gems,
    Cash
}

public enum ColorTheme
{
    Light,
    Dark
}

/// <summary>
/// GameManager.ChangeWeather cycles in this order and then back to Clear.
/// </summary>
public enum WeatherType
{
    Clear,
    Rainy,
    Fog,
    Evening
}

public enum GameType
{
    Highscore,
    Infinite
}

public enum CharacterMode
{
    Normal,
    DisplayOnly
}

public enum PlayerEnterTriggerType
{
    EnterTrigger,
    SwipeTutorial
}

/// <summary>
/// Single sums the amounts given to IncreaseScore; Continuous scores the distance travelled.
/// </summary>
public enum ScoringSystemType
{
    Single,
    Continuous
}

public enum PlatformType
{
    Default,
    Normal,
    ColorChanger
}

public enum BigJumpStatus
{
    NotInProgress,
    WaitingForColorChange
}

/// <summary>
/// GameDifficultyManager picks one of the three by casting 0 to 2.
/// </summary>
public enum ObstaclePathPos
{
    Left,
    Middle,
    Right
}

/// <summary>
/// Items start Locked, become Checked once seen, and New when their goal is met.
/// </summary>
public enum NewItemStatus
{
    Locked,
    Checked,
    New
}

public enum VELTEREL_DR_ObjectiveType
{
    Progressive,
    Repeated
}

/// <summary>
/// A target goes InProgress, Completed when reached, then Claimed once its reward is paid.
/// </summary>
public enum VELTEREL_DR_ObjectiveStatus
{
    InProgress,
    Completed,
    Claimed
}

/// <summary>
/// The tutorial parts a UITutorialComponent reports; the scripts name none of them yet.
/// </summary>
public enum TutorialComponent
{
}
