/*
 * Keeps a player's persisted game state (settings, counters, board and hand snapshots, tutorial
 * and prompt flags) in one private dictionary keyed by PersistanceKeys. Each property getter calls
 * GetValue with its own default and key, and each setter calls SetValue. The first read of a key
 * that was never set writes that default into the dictionary, so later reads return the same
 * stored value or object. Values are held as object and cast back on read, so a key must be read
 * with the same type it was written with. The dictionary is the only state, and neither the
 * constructor nor Initialize adds anything to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable marks the class for serialization, but the data lives in a Dictionary field.
/// Whether it is saved depends on the serializer used elsewhere.
/// </summary>
[System.Serializable]
public class PlayerSavedData :IPlayerSavedData
{
    /// <summary>
    /// Holds every saved value as a boxed object. A key is absent until its property is first read
    /// or written. After that it stays present, even when the stored value is null.
    /// </summary>
    private Dictionary<PersistanceKeys, object> dictionary = new Dictionary<PersistanceKeys, object>();

    public PlayerSavedData()
    {
    }

    /// <summary>
    /// Empty, so calling it or skipping it leaves the dictionary as the field initializer made it.
    /// </summary>
    public void Initialize()
    {
    }

    #region IPlayerSavedData
    /// <summary>
    /// Direction.Empty is the value returned, and stored, for a player with no saved wind
    /// direction.
    /// </summary>
    public Direction WindDirection
    {
        get { return GetValue(Direction.Empty, PersistanceKeys.WindDirection); }
        set { SetValue(value, PersistanceKeys.WindDirection); }
    }

    /// <summary>
    /// On first read, default(Board) is stored under the key. If Board is a class this is null, and
    /// callers get null until a board is assigned.
    /// </summary>
    public Board BoardState
    {
        get { return GetValue(default(Board), PersistanceKeys.BoardState); }
        set { SetValue(value, PersistanceKeys.BoardState); }
    }

    /// <summary>
    /// Behaves like BoardState: default(Hand) is stored and returned until a hand is set.
    /// </summary>
    public Hand HandState
    {
        get { return GetValue(default(Hand), PersistanceKeys.HandState); }
        set { SetValue(value, PersistanceKeys.HandState); }
    }

    public int ScorePoints
    {
        get { return GetValue(0, PersistanceKeys.ScorePoints); }
        set { SetValue(value, PersistanceKeys.ScorePoints); }
    }

    public int HighScore
    {
        get
        {
            return GetValue(0, PersistanceKeys.HighScore);
        }
        set
        {
            SetValue(value, PersistanceKeys.HighScore);
        }
    }

    /// <summary>
    /// Level starts at 1, not 0, unlike the counters around it.
    /// </summary>
    public int Level
    {
        get { return GetValue(1, PersistanceKeys.Level); }
        set { SetValue(value, PersistanceKeys.Level); }
    }

    public bool IsSoundMute
    {
        get { return GetValue(false, PersistanceKeys.IsSoundMute); }
        set { SetValue(value, PersistanceKeys.IsSoundMute); }
    }

    public bool IsMusicMute
    {
        get { return GetValue(false, PersistanceKeys.IsMusicMute); }
        set { SetValue(value, PersistanceKeys.IsMusicMute); }
    }

    /// <summary>
    /// -1 is returned until an index is set, so a negative result means no language has been chosen
    /// through this setter.
    /// </summary>
    public int LanguageIndex
    {
        get { return GetValue(-1, PersistanceKeys.LanguageIndex); }
        set { SetValue(value, PersistanceKeys.LanguageIndex); }
    }

    /// <summary>
    /// DateTime.UtcNow is evaluated on every read, but it is stored only on the first read of an
    /// unset key. From then on, the getter returns that first moment rather than the current time.
    /// </summary>
    public DateTime LastRecordedTime
    {
        get { return GetValue(DateTime.UtcNow, PersistanceKeys.LastRecordedTime); }
        set { SetValue(value, PersistanceKeys.LastRecordedTime); }
    }

    /// <summary>
    /// LifeSystemManager.MaxLifeCount is read on every call because C# evaluates arguments before
    /// GetValue runs. Its type fixes T, so a later cast back to uint depends on the stored value
    /// having that exact boxed type.
    /// </summary>
    public uint LastRecordedLifeCount
    {
        get { return GetValue(LifeSystemManager.MaxLifeCount, PersistanceKeys.LastRecordedLifeCount); }
        set { SetValue(value, PersistanceKeys.LastRecordedLifeCount); }
    }

    public int GameOverCount
    {
        get { return GetValue(0, PersistanceKeys.GameOverCount); }
        set { SetValue(value, PersistanceKeys.GameOverCount); }
    }

    public int RunCount
    {
        get { return GetValue(0, PersistanceKeys.RunCount); }
        set { SetValue(value, PersistanceKeys.RunCount); }
    }

    public int RunStartTime
    {
        get { return GetValue(0, PersistanceKeys.RunStartTime); }
        set { SetValue(value, PersistanceKeys.RunStartTime); }
    }

    public int LifetimeCascadeCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeCascadeCount); }
        set { SetValue(value, PersistanceKeys.LifetimeCascadeCount); }
    }

    public int LifetimeMultiMatchCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeMultiMatchCount); }
        set { SetValue(value, PersistanceKeys.LifetimeMultiMatchCount); }
    }

    public int ExplodeCount
    {
        get { return GetValue(0, PersistanceKeys.ExplodeCount); }
        set { SetValue(value, PersistanceKeys.ExplodeCount); }
    }

    public int RewardedCount
    {
        get { return GetValue(0, PersistanceKeys.RewardedCount); }
        set { SetValue(value, PersistanceKeys.RewardedCount); }
    }

    public int LifetimeMatchCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeMatchCount); }
        set { SetValue(value, PersistanceKeys.LifetimeMatchCount); }
    }

    public int LifetimeInterstitialCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeInterstitialCount); }
        set { SetValue(value, PersistanceKeys.LifetimeInterstitialCount); }
    }

    /// <summary>
    /// Defaults to true, so a fresh save shows the tutorial until it is explicitly set to false.
    /// </summary>
    public bool TutorialEnabled
    {
        get { return GetValue(true, PersistanceKeys.TutorialEnabled); }
        set { SetValue(value, PersistanceKeys.TutorialEnabled); }
    }

    /// <summary>
    /// -1 is the unset value here, unlike TutorialTestIndex further down, which starts at 0.
    /// </summary>
    public int TutorialIndex
    {
        get { return GetValue(-1, PersistanceKeys.TutorialIndex); }
        set { SetValue(value, PersistanceKeys.TutorialIndex); }
    }

    /// <summary>
    /// UnDoController.Instance is dereferenced on every read, even when the key already holds a
    /// value, because the default argument is built first. Reading this property therefore needs
    /// that instance to exist.
    /// </summary>
    public int UndoCount
    {
        get { return GetValue(UnDoController.Instance.MaxUnDoCount, PersistanceKeys.UnDoCount); }
        set { SetValue(value, PersistanceKeys.UnDoCount); }
    }

    /// <summary>
    /// As with BoardState, default(BoardCell) is stored on first read and returned until a cell is
    /// assigned.
    /// </summary>
    public BoardCell LastPlacedCell
    {
        get { return GetValue(default(BoardCell), PersistanceKeys.LastPlacedCell); }
        set { SetValue(value, PersistanceKeys.LastPlacedCell); }
    }

    /// <summary>
    /// default(Block) is stored and returned until a placed block is recorded.
    /// </summary>
    public Block LastPlacedBlock
    {
        get { return GetValue(default(Block), PersistanceKeys.LastPlacedBlock); }
        set { SetValue(value, PersistanceKeys.LastPlacedBlock); }
    }

    /// <summary>
    /// A fresh 35-element array of false is allocated on every read, but it is kept only on the
    /// first one. After that the stored array is returned, so writing to an element changes saved
    /// state directly. A set array of a different length is stored as given.
    /// </summary>
    public bool[] TutorialPersistance
    {
        get { return GetValue(new bool[35], PersistanceKeys.TutorialPersistance); }
        set { SetValue(value, PersistanceKeys.TutorialPersistance); }
    }

    public int BufferedCount
    {
        get { return GetValue(0, PersistanceKeys.BufferedCount); }
        set { SetValue(value, PersistanceKeys.BufferedCount); }
    }

    public int NumberOfUndos
    {
        get { return GetValue(0, PersistanceKeys.NumberOfUndos); }
        set { SetValue(value, PersistanceKeys.NumberOfUndos); }
    }

    /// <summary>
    /// Starts true, like TutorialEnabled, so this tutorial is also on for a new save.
    /// </summary>
    public bool RainbowTutorialEnabled
    {
        get { return GetValue(true, PersistanceKeys.RainbowTutorialEnabled); }
        set { SetValue(value, PersistanceKeys.RainbowTutorialEnabled); }
    }

    public bool FBLoggedIn
    {
        get { return GetValue(false, PersistanceKeys.FBLoggedIn); }
        set { SetValue(value, PersistanceKeys.FBLoggedIn); }
    }

    /// <summary>
    /// On first read a new empty list is stored, and that same list instance is returned
    /// afterwards. Adding to the returned list therefore updates the saved data without calling the
    /// setter.
    /// </summary>
    public List<SerializableUser> FbCachedUsers
    {
        get { return GetValue(new List<SerializableUser>(), PersistanceKeys.FbCachedUsers); }
        set { SetValue(value, PersistanceKeys.FbCachedUsers); }
    }

    /// <summary>
    /// The stored dictionary is returned by reference, so changes to its entries persist without
    /// the setter. Assigning null stores null, and the getter then returns null rather than a new
    /// empty dictionary, because the key is already present.
    /// </summary>
    public Dictionary<Booster, BoosterData> BoostersData
    {
        get { return GetValue(new Dictionary<Booster, BoosterData>(), PersistanceKeys.BoostersData); }
        set { SetValue(value, PersistanceKeys.BoostersData); }
    }

    public int NewHighScoreScoreCount
    {
        get { return GetValue(0, PersistanceKeys.NewHighScoreScoreCount); }
        set { SetValue(value, PersistanceKeys.NewHighScoreScoreCount); }
    }

    public bool RateSnoozing
    {
        get { return GetValue(false, PersistanceKeys.RateSnoozing); }
        set { SetValue(value, PersistanceKeys.RateSnoozing); }
    }

    public bool RateDeclined
    {
        get { return GetValue(false, PersistanceKeys.RateDeclined); }
        set { SetValue(value, PersistanceKeys.RateDeclined); }
    }

    public int RateSessionCount
    {
        get { return GetValue(0, PersistanceKeys.RateSessionCount); }
        set { SetValue(value, PersistanceKeys.RateSessionCount); }
    }

    /// <summary>
    /// Starts true, unlike RateSnoozing, which starts false.
    /// </summary>
    public bool FBSnoozing
    {
        get { return GetValue(true, PersistanceKeys.FBSnoozing); }
        set { SetValue(value, PersistanceKeys.FBSnoozing); }
    }

    public int FBPanelLastPromptedCount
    {
        get { return GetValue(0, PersistanceKeys.FBPanelLastPromptedCount); }
        set { SetValue(value, PersistanceKeys.FBPanelLastPromptedCount); }
    }

    public int SessionCounter
    {
        get { return GetValue(0, PersistanceKeys.SessionCounter); }
        set { SetValue(value, PersistanceKeys.SessionCounter); }
    }

    public int LastPlayedMusicIndex
    {
        get { return GetValue(0, PersistanceKeys.LastPlayedMusicIndex); }
        set { SetValue(value, PersistanceKeys.LastPlayedMusicIndex); }
    }

    public int RunPlacedBlockCount
    {
        get { return GetValue(0, PersistanceKeys.RunPlacedBlockCount); }
        set { SetValue(value, PersistanceKeys.RunPlacedBlockCount); }
    }

    public int LifetimeAbandonCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeAbandonCount); }
        set { SetValue(value, PersistanceKeys.LifetimeAbandonCount); }
    }

    public int RunMatchCount
    {
        get { return GetValue(0, PersistanceKeys.RunMatchCount); }
        set { SetValue(value, PersistanceKeys.RunMatchCount); }
    }

    public int RunUndoCount
    {
        get { return GetValue(0, PersistanceKeys.RunUndoCount); }
        set { SetValue(value, PersistanceKeys.RunUndoCount); }
    }

    public int RunVideoWatchCount
    {
        get { return GetValue(0, PersistanceKeys.RunVideoWatchCount); }
        set { SetValue(value, PersistanceKeys.RunVideoWatchCount); }
    }

    public int RainbowRefillCount
    {
        get { return GetValue(0, PersistanceKeys.RainbowRefillCount); }
        set { SetValue(value, PersistanceKeys.RainbowRefillCount); }
    }

    public int WhirlwindRefillCount
    {
        get { return GetValue(0, PersistanceKeys.WhirlwindRefillCount); }
        set { SetValue(value, PersistanceKeys.WhirlwindRefillCount); }
    }

    public int LightningRefillCount
    {
        get { return GetValue(0, PersistanceKeys.LightningRefillCount); }
        set { SetValue(value, PersistanceKeys.LightningRefillCount); }
    }

    public int CrosswindsRefillCount
    {
        get { return GetValue(0, PersistanceKeys.CrosswindsRefillCount); }
        set { SetValue(value, PersistanceKeys.CrosswindsRefillCount); }
    }

    public int UndoRefillCount
    {
        get { return GetValue(0, PersistanceKeys.UndoRefillCount); }
        set { SetValue(value, PersistanceKeys.UndoRefillCount); }
    }

    public int RunCascadeCount
    {
        get { return GetValue(0, PersistanceKeys.RunCascadeCount); }
        set { SetValue(value, PersistanceKeys.RunCascadeCount); }
    }

    public int RunMultiMatchCount
    {
        get { return GetValue(0, PersistanceKeys.RunMultiMatchCount); }
        set { SetValue(value, PersistanceKeys.RunMultiMatchCount); }
    }

    public int RunRainbowCount
    {
        get { return GetValue(0, PersistanceKeys.RunRainbowCount); }
        set { SetValue(value, PersistanceKeys.RunRainbowCount); }
    }

    public int RunLightningCount
    {
        get { return GetValue(0, PersistanceKeys.RunLightningCount); }
        set { SetValue(value, PersistanceKeys.RunLightningCount); }
    }

    public int RunWhirlwindCount
    {
        get { return GetValue(0, PersistanceKeys.RunWhirlwindCount); }
        set { SetValue(value, PersistanceKeys.RunWhirlwindCount); }
    }

    public int RunCrosswindsCount
    {
        get { return GetValue(0, PersistanceKeys.RunCrosswindsCount); }
        set { SetValue(value, PersistanceKeys.RunCrosswindsCount); }
    }

    public int LifetimeLightningRefillCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeLightningRefillCount); }
        set { SetValue(value, PersistanceKeys.LifetimeLightningRefillCount); }
    }

    public int LifetimeRainbowRefillCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeRainbowRefillCount); }
        set { SetValue(value, PersistanceKeys.LifetimeRainbowRefillCount); }
    }

    public int LifetimeWhirlwindRefillCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeWhirlwindRefillCount); }
        set { SetValue(value, PersistanceKeys.LifetimeWhirlwindRefillCount); }
    }

    public int LifetimeCrosswindsRefillCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeCrosswindsRefillCount); }
        set { SetValue(value, PersistanceKeys.LifetimeCrosswindsRefillCount); }
    }

    public int LifetimeUndoRefillCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeUndoRefillCount); }
        set { SetValue(value, PersistanceKeys.LifetimeUndoRefillCount); }
    }

    public int LifetimePlayDuration
    {
        get { return GetValue(0, PersistanceKeys.LifetimePlayDuration); }
        set { SetValue(value, PersistanceKeys.LifetimePlayDuration); }
    }

    public int LifetimeFBPromptConnectTapCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeFBPromptConnectTapCount); }
        set { SetValue(value, PersistanceKeys.LifetimeFBPromptConnectTapCount); }
    }

    public int LifetimeRateSnoozeNoTapCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeRateSnoozeNoTapCount); }
        set { SetValue(value, PersistanceKeys.LifetimeRateSnoozeNoTapCount); }
    }

    public int LifetimeRateSnoozeYesTapCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeRateSnoozeYesTapCount); }
        set { SetValue(value, PersistanceKeys.LifetimeRateSnoozeYesTapCount); }
    }

    public int LifetimeRateCloseTapCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeRateCloseTapCount); }
        set { SetValue(value, PersistanceKeys.LifetimeRateCloseTapCount); }
    }

    public int LifetimeRateTapCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeRateTapCount); }
        set { SetValue(value, PersistanceKeys.LifetimeRateTapCount); }
    }

    public int LifetimeFBPromptCloseTapCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeFBPromptCloseTapCount); }
        set { SetValue(value, PersistanceKeys.LifetimeFBPromptCloseTapCount); }
    }

    public int LifetimeWatchedVideoCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeWatchedVideoCount); }
        set { SetValue(value, PersistanceKeys.LifetimeWatchedVideoCount); }
    }

    /// <summary>
    /// Screen shake is on unless the player has turned it off.
    /// </summary>
    public bool ScreenShakeEnabled
    {
        get { return GetValue(true, PersistanceKeys.ScreenShakeEnabled); }
        set { SetValue(value, PersistanceKeys.ScreenShakeEnabled); }
    }

    public bool Version104Introduced
    {
        get { return GetValue(false, PersistanceKeys.Version104Introduced); }
        set { SetValue(value, PersistanceKeys.Version104Introduced); }
    }

    public bool Version103RunCompleted
    {
        get { return GetValue(false, PersistanceKeys.Version103RunCompleted); }
        set { SetValue(value, PersistanceKeys.Version103RunCompleted); }
    }

    public bool AdsAreRemoved
    {
        get { return GetValue(false, PersistanceKeys.AdsAreRemoved); }
        set { SetValue(value, PersistanceKeys.AdsAreRemoved); }
    }

    public int BasicReminderCounter
    {
        get { return GetValue(0, PersistanceKeys.BasicReminderCounter); }
        set { SetValue(value, PersistanceKeys.BasicReminderCounter); }
    }

    public bool BasicReminderHighlighted
    {
        get { return GetValue(false, PersistanceKeys.BasicReminderHighlighted); }
        set { SetValue(value, PersistanceKeys.BasicReminderHighlighted); }
    }

    public bool AdvanceTipsReminderHighlighted
    {
        get { return GetValue(false, PersistanceKeys.AdvanceTipsReminderHighlighted); }
        set { SetValue(value, PersistanceKeys.AdvanceTipsReminderHighlighted); }
    }

    public int AdvanceTipsReminderCounter
    {
        get { return GetValue(0, PersistanceKeys.AdvanceTipsReminderCounter); }
        set { SetValue(value, PersistanceKeys.AdvanceTipsReminderCounter); }
    }

    public bool BatterySaveModeOn
    {
        get { return GetValue(false, PersistanceKeys.BatterySaveModeOn); }
        set { SetValue(value, PersistanceKeys.BatterySaveModeOn); }
    }

    public int LifetimeReviewAPIDisplayCount
    {
        get { return GetValue(0, PersistanceKeys.LifetimeReviewAPIDisplayCount); }
        set { SetValue(value, PersistanceKeys.LifetimeReviewAPIDisplayCount); }
    }

    /// <summary>
    /// Works like TutorialPersistance but with 20 elements. Index i is valid only for the array
    /// actually stored, which may differ in length if a caller set its own array.
    /// </summary>
    public bool[] FirstTimePassedScores
    {
        get { return GetValue(new bool[20], PersistanceKeys.FirstTimePassedScores); }
        set { SetValue(value, PersistanceKeys.FirstTimePassedScores); }
    }

    public int TutorialTestIndex
    {
        get { return GetValue(0, PersistanceKeys.TutorialTestIndex); }
        set { SetValue(value, PersistanceKeys.TutorialTestIndex); }
    }

    public bool TutorialTestDecided
    {
        get { return GetValue(false, PersistanceKeys.TutorialTestDecided); }
        set { SetValue(value, PersistanceKeys.TutorialTestDecided); }
    }

    public int RunLastPassedScore
    {
        get { return GetValue(0, PersistanceKeys.RunLastPassedScore); }
        set { SetValue(value, PersistanceKeys.RunLastPassedScore); }
    }

    public int RunResignActiveCount
    {
        get { return GetValue(0, PersistanceKeys.RunResignActiveCount); }
        set { SetValue(value, PersistanceKeys.RunResignActiveCount); }
    }

    /// <summary>
    /// Uses local DateTime.Now, whereas LastRecordedTime uses UtcNow. Values read from the two
    /// properties have different DateTimeKind. Here too, the first read pins the stored time.
    /// </summary>
    public DateTime LastInterstitialShowTime
    {
        get { return GetValue(DateTime.Now, PersistanceKeys.LastInterstitialShowTime); }
        set { SetValue(value, PersistanceKeys.LastInterstitialShowTime); }
    }

    /// <summary>
    /// used to check when the ad panel was last displayed
    /// </summary>
    public System.DateTime LastRemoveAdsPoppedTime
    {
        // Same pattern as LastInterstitialShowTime: local time, captured at the first read of an
        // unset key.
        get { return GetValue(System.DateTime.Now, PersistanceKeys.LastRemoveAdsPoppedTime); }
        set { SetValue(value, PersistanceKeys.LastRemoveAdsPoppedTime); }
    }

    #endregion

    #region tools


   /// <summary>
   /// Returns the stored value when the key exists. Otherwise it stores defaultValue and returns
   /// it. A read therefore always leaves the key present, so a getter call changes the dictionary.
   /// </summary>
   public T GetValue<T>(T defaultValue, PersistanceKeys key)
        {
            object outValue;
            // The cast unboxes or downcasts the stored object, and it throws InvalidCastException
            // if the stored type differs from T. For example, an int stored under a key cannot be
            // read back as uint.
            if (dictionary.TryGetValue(key, out outValue))
                return (T)outValue;

            // Add cannot hit a duplicate key here, because TryGetValue just reported the key
            // missing. Storing the default means the next read returns this same instance, rather
            // than a newly built default.
            dictionary.Add(key, defaultValue);
            return defaultValue;
        }


        /// <summary>
        /// Adds or replaces the entry with no type check. The value set here decides which T later
        /// reads must use.
        /// </summary>
        public void SetValue<T>(T value, PersistanceKeys key)
        {
            // The indexer overwrites any existing entry, including one created by an earlier
            // read's default. Assigning null for a reference type stores null, and reads then
            // return null instead of the getter's default.
            dictionary[key] = value;
        }

    #endregion



}
