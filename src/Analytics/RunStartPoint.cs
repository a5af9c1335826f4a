public enum RunStartPoint
{
    MainMenu,
    Replay,
    Restart
}

/// <summary>
/// Where the player bought the ad removal.
/// </summary>
public enum CONVERSION_LOCATION
{
    MAIN_MENU,
    INTERSTITIAL
}
