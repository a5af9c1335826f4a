/*
 * Singleton lookup table mapping each Booster value to sprites set in the inspector: holder frames
 * in active and inactive states, regular and big booster icons, plus a level-up reward sprite.
 * Each getter scans its array for an entry whose boosterType matches and returns null when none
 * does.
 */
using System;
using UnityEngine;

public class BoosterHandler : GenericSingletonMonoBehaviour<BoosterHandler>
{
    [SerializeField]
    private BoosterHolderSprites[] boosterHolderSprites;
    [SerializeField]
    private BoosterSprites[] boosterSprites;
    [SerializeField]
    private BoosterSprites[] bigBoosterSprites;
    [SerializeField]
    public Sprite levelUpReward;


    private void Awake()
    {
        base.Awake();
    }
    /// <summary>
    /// Returns the first matching entry.
    /// </summary>
    public Sprite GetActiveHolderSprite(Booster booster)
    {
        foreach (BoosterHolderSprites holder in boosterHolderSprites)
        {
            if (holder.boosterType == booster)
                return holder.activeHolderSprite;
        }
        return null;
    }
    public Sprite GetInactiveHolderSprite(Booster booster)
    {
        Sprite result = null;
        // Loops once per Booster enum value, so boosterHolderSprites needs at least that many
        // entries; with duplicates the last match wins.
        Array boosters = Enum.GetValues(typeof(Booster));
        for (int i = 0; i < boosters.Length; i++)
        {
            if (booster == boosterHolderSprites[i].boosterType)
                result = boosterHolderSprites[i].inactiveHolderSprite;
        }
        return result;
    }
    /// <summary>
    /// Scans the whole array and keeps the last match.
    /// </summary>
    public Sprite GetActiveSprite(Booster booster)
    {
        Sprite result = null;
        for (int i = 0; i < boosterSprites.Length; i++)
        {
            if (booster == boosterSprites[i].boosterType)
                result = boosterSprites[i].activeSprite;
        }
        return result;
    }
    public Sprite GetBigActiveSprite(Booster booster)
    {
        Sprite result = null;
        Array boosters = Enum.GetValues(typeof(Booster));
        // Like the inactive lookup it needs an entry per enum value, but it stops at the first
        // match.
        for (int i = 0; i < boosters.Length; i++)
        {
            if (booster == bigBoosterSprites[i].boosterType)
            {
                result = bigBoosterSprites[i].activeSprite;
                break;
            }
        }
        return result;
    }

    [Serializable]
    class BoosterHolderSprites
    {
        public Booster boosterType;
        public Sprite activeHolderSprite;
        public Sprite inactiveHolderSprite;
    }
    [Serializable]
    class BoosterSprites
    {
        public Booster boosterType;
        public Sprite activeSprite;
        public Sprite inactiveSprite;
    }
}
