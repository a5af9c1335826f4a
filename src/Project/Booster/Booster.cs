/// <summary>
/// Booster kinds, where StillWinds is an alias of StillWind, and the booster bar's sections.
/// </summary>
public enum Booster
{
    None,
    CrossWinds,
    WhirlWind,
    Lightning,
    RainbowBonanza,
    Undo,
    MulticolorPiece,
    StillWind,
    StillWinds = StillWind
}

public enum BoosterSection
{
    FirstBooster,
    SecondBooster,
    ThirdBooster
}
