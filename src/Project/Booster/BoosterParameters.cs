/// <summary>
/// The booster bar's sections: the points each holds and the level that opens it.
/// </summary>
public static class BoosterParameters
{
    public static int firstSectionPoint = 100;
    public static int secondSectionPoint = 200;
    public static int thirdSectionPoint = 300;

    public static int firstboosterSectionUnlockLevel = 1;
    public static int secondboosterSectionUnlockLevel = 3;
    public static int thirdboosterSectionUnlockLevel = 5;

    /// <summary>
    /// Sets the section points for the saved level.
    /// </summary>
    public static void SetSectionPoints()
    {
        int level = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.Level;
        firstSectionPoint = 100 + 10 * (level - 1);
        secondSectionPoint = 2 * firstSectionPoint;
        thirdSectionPoint = 3 * firstSectionPoint;
    }

    public static int GetMaxPoint()
    {
        int level = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.Level;
        if (level >= thirdboosterSectionUnlockLevel)
        {
            return thirdSectionPoint;
        }
        if (level >= secondboosterSectionUnlockLevel)
        {
            return secondSectionPoint;
        }
        return firstSectionPoint;
    }
}

/// <summary>
/// The boosters' localized names and descriptions.
/// </summary>
public static class BoosterNameParameters
{
    public static string GetBoosterName(Booster booster)
    {
        return new DynamicLocalizedText("boostername" + booster.ToString().ToLowerInvariant()).Text;
    }

    public static string GetBoosterText(Booster booster)
    {
        return new DynamicLocalizedText("boostertext" + booster.ToString().ToLowerInvariant()).Text;
    }
}

/// <summary>
/// The booster a level gives as its reward.
/// </summary>
public static class BoosterUnlockParameters
{
    public static int multicolorBombUnlockLevel = 6;

    public static Booster GetBoosterOnLevel(int level)
    {
        switch (level)
        {
            case 2:
                return Booster.CrossWinds;
            case 3:
                return Booster.WhirlWind;
            case 4:
                return Booster.Lightning;
            case 6:
                return Booster.RainbowBonanza;
            default:
                return Booster.None;
        }
    }
}
