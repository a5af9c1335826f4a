/*
 * Turns gameplay, booster and lifecycle callbacks into named analytics events, each carrying a
 * dictionary of parameters, and keeps the per-run and lifetime counters those events report in the
 * saved player data. Callers invoke the On* methods as things happen in the game. Each method
 * updates counters in the saved data, asks GetParameters to snapshot the values named in a fixed
 * list, adds any event-specific values, and passes the result to TriggerEvent. TriggerEvent always
 * forwards it to AnalyticsEventManager and also to Facebook app events once that SDK is
 * initialized. A DurationHandler timer, paused and resumed around runs and app pauses, supplies
 * the play-time values; RUN_DURATION is derived from it and the start time saved when a run
 * begins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnalyticsController : GenericSingletonMonoBehaviour<AnalyticsController>
{
    /// <summary>
    /// Single timer behind every duration value this class reports: RunStartTime, RUN_DURATION,
    /// LIFETIME_PLAY_DURATION and the booster unlock and claim times. The methods below pause and
    /// resume it.
    /// </summary>
    private DurationHandler runDurationHandler;

    /// <summary>
    /// Calls the base Awake first, then creates the timer that every duration-reading method
    /// depends on, so none of them may run before Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        runDurationHandler = new DurationHandler();
    }


    #region Run Analytics Methods

    /// <summary>
    /// Parameter list for RUN_STARTED. No entry here may produce a key that is added again by hand,
    /// because Dictionary.Add throws on a duplicate key.
    /// </summary>
    private readonly List<EventParameter> runStartedParams = new List<EventParameter>()
    {
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.LANGUAGE,
        EventParameter.SOUND_STATUS,
        EventParameter.MUSIC_STATUS,
        EventParameter.HIGH_SCORE,
        EventParameter.SCREENSHAKE_STATUS,
        EventParameter.BATTERY_SAVER_STATUS
    };

    /// <summary>
    /// Starts a run. Counters are cleared first so the new run does not inherit values from one
    /// that ended without OnGameOver or OnRunAbandoned. The start point is added by hand because
    /// GetParameters skips RUN_START_POINT.
    /// </summary>
    public void OnRunStarted(RunStartPoint runstartPoint)
    {
        ClearRunParameters();
        var parameters = GetParameters(runStartedParams);
        parameters.Add(EventParameter.RUN_START_POINT.ToString(), runstartPoint.ToString());
        TriggerEvent(EventName.RUN_STARTED, parameters);
        // The timer is resumed before its value is read into RunStartTime. Any later RUN_DURATION
        // is then the timer's growth since this point. For example, 3600 here and 3750 at game
        // over gives 150, in whatever unit DurationHandler uses.
        runDurationHandler.PauseTimer(false);

        PlayerData<PlayerSavedData>.Instance.SavedData.RunStartTime = runDurationHandler.GetCurrentLifeTimeDuration();
        GenericSingletonMonoBehaviour<PlayServicesManager>.Instance.OnRunIncreased();
        // RunCount is a lifetime total. ClearRunParameters never resets it, and GetRunCount
        // returns it.
        PlayerData<PlayerSavedData>.Instance.SavedData.RunCount++;
    }

    /// <summary>
    /// Parameter list for RUN_ABANDONED: the run counters as they stood when the player left, plus
    /// the lifetime abandon count and board state.
    /// </summary>
    private readonly List<EventParameter> runAbandonedParams = new List<EventParameter>()
    {
        EventParameter.RUN_PLACED_BLOCK_COUNT,
        EventParameter.EMPTY_SQUARE_COUNT,
        EventParameter.LIFETIME_ABANDON_COUNT,
        EventParameter.SCORE,
        EventParameter.RUN_MATCH_COUNT,
        EventParameter.RUN_UNDO_COUNT,
        EventParameter.RUN_CROSSWINDS_COUNT,
        EventParameter.RUN_WHIRLWIND_COUNT,
        EventParameter.RUN_LIGHTNING_COUNT,
        EventParameter.RUN_RAINBOW_COUNT
    };

    /// <summary>
    /// Increments the lifetime abandon count before GetParameters reads it, so the event includes
    /// this abandon. Run counters are cleared only after the event has been sent, because clearing
    /// first would report zeros.
    /// </summary>
    public void OnRunAbandoned()
    {
        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeAbandonCount++;
        TriggerEvent(EventName.RUN_ABANDONED, GetParameters(runAbandonedParams));
        ClearRunParameters();
    }

    /// <summary>
    /// Zeroes every per-run counter and refill count, plus the last-passed score milestone, so
    /// CORE_PASSED_* events can fire again in the next run. It leaves lifetime counts, RunCount,
    /// RunStartTime, HighScore and FirstTimePassedScores untouched.
    /// </summary>
    private void ClearRunParameters()
    {
        PlayerData<PlayerSavedData>.Instance.SavedData.RunMatchCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunUndoCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunCrosswindsCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunWhirlwindCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunLightningCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunRainbowCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunPlacedBlockCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunMultiMatchCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunCascadeCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.CrosswindsRefillCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.WhirlwindRefillCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.LightningRefillCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RainbowRefillCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.UndoRefillCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunVideoWatchCount = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunLastPassedScore = 0;
        PlayerData<PlayerSavedData>.Instance.SavedData.RunResignActiveCount = 0;
    }


    /// <summary>
    /// Parameter list for RUN_GAMEOVER. GC_LOGIN has no case in GetParameters, so it adds nothing
    /// itself; the GPGS_LOGIN case writes the GC_LOGIN key. Listing both therefore yields each key
    /// once.
    /// </summary>
    private readonly List<EventParameter> runGameoverParamList = new List<EventParameter>()
    {
        EventParameter.SCORE,
        EventParameter.RUN_DURATION,
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.FB_LOGIN,
        EventParameter.LEADERBOARD_FRIEND_COUNT,
        EventParameter.GC_LOGIN,
        EventParameter.GPGS_LOGIN,
        EventParameter.RUN_RESIGN_ACTIVE_COUNT
    };

    /// <summary>
    /// First game-over report: per-run booster use, block, match, multi-match and cascade counts,
    /// read before ClearRunParameters zeroes them.
    /// </summary>
    private readonly List<EventParameter> runGameoverReport1 = new List<EventParameter>()
    {
        EventParameter.RUN_UNDO_COUNT,
        EventParameter.RUN_CROSSWINDS_COUNT,
        EventParameter.RUN_WHIRLWIND_COUNT,
        EventParameter.RUN_LIGHTNING_COUNT,
        EventParameter.RUN_RAINBOW_COUNT,
        EventParameter.RUN_PLACED_BLOCK_COUNT,
        EventParameter.RUN_MATCH_COUNT,
        EventParameter.RUN_MULTIMATCH_COUNT,
        EventParameter.RUN_CASCADE_COUNT,
        EventParameter.RUN_DURATION
    };

    /// <summary>
    /// Second game-over report: per-run refill and rewarded-video counts. RUN_DURATION is computed
    /// again on each GetParameters call, so the two reports may show slightly different durations.
    /// </summary>
    private readonly List<EventParameter> runGameoverReport2 = new List<EventParameter>()
    {
        EventParameter.UNDO_REFILL_COUNT,
        EventParameter.CROSSWINDS_REFILL_COUNT,
        EventParameter.WHIRLWIND_REFILL_COUNT,
        EventParameter.LIGHTNING_REFILL_COUNT,
        EventParameter.RAINBOW_REFILL_COUNT,
        EventParameter.RUN_WATCHEDVIDEO_COUNT,
        EventParameter.RUN_DURATION
    };

    /// <summary>
    /// GameOverCount is raised before any event is built, so every LIFETIME_GAMEOVER_COUNT value
    /// sent here already includes this run. All three reports go out before the timer pauses and
    /// before the counters are cleared.
    /// </summary>
    public void OnGameOver(int score)
    {
        PlayerData<PlayerSavedData>.Instance.SavedData.GameOverCount++;
        TriggerEvent(EventName.RUN_GAMEOVER, GetParameters(runGameoverParamList));
        TriggerEvent(EventName.RUN_GAMEOVER_REPORT1, GetParameters(runGameoverReport1));
        TriggerEvent(EventName.RUN_GAMEOVER_REPORT2, GetParameters(runGameoverReport2));

        // Compares against the saved high score as it stands now; nothing in this method updates
        // it. With score 1200 and a stored high score of 1000, RUN_HIGHSCORE is sent with SCORE
        // taken from TurnManager and DELTA_OLDHIGHSCORE of 200.
        if (score > PlayerData<PlayerSavedData>.Instance.SavedData.HighScore)
        {
            var parameters = GetParameters(new List<EventParameter>()
            {
                EventParameter.SCORE
            });
            // DELTA_OLDHIGHSCORE is added by hand because its case in GetParameters adds nothing.
            parameters.Add(EventParameter.DELTA_OLDHIGHSCORE.ToString(),
                score - PlayerData<PlayerSavedData>.Instance.SavedData.HighScore);
            TriggerEvent(EventName.RUN_HIGHSCORE, parameters);
        }
        // Stops the run timer so time spent outside a run is not counted until the next
        // OnRunStarted or ResumeRun.
        runDurationHandler.PauseTimer(true);
        ClearRunParameters();
    }

    /// <summary>
    /// Unity calls this with true when the app is paused and false when it resumes. The timer
    /// follows that state directly.
    /// </summary>
    private void OnApplicationPause(bool value)
    {
        runDurationHandler.PauseTimer(value);

        // On each pause the run's resign-active count is raised and the saved data is written out
        // immediately, so counters gathered so far are kept even if the app is never resumed.
        if (value)
        {
            PlayerData<PlayerSavedData>.Instance.SavedData.RunResignActiveCount++;
            PlayerData<PlayerSavedData>.Instance.Save();
        }
    }

    #endregion

    #region CoreEvents

    /// <summary>
    /// Names the parameters CORE_MATCH carries. OnMatch builds those values by hand rather than
    /// through GetParameters.
    /// </summary>
    private readonly List<EventParameter> coreMatchParams = new List<EventParameter>()
    {
        EventParameter.MATCH_PIECE_COUNT,
        EventParameter.RUN_MATCH_COUNT
    };

    /// <summary>
    /// Handles one resolution step of matches. Each group raises the run and lifetime match counts
    /// and fires its own CORE_MATCH. Then one cascade event fires if cascadeOrder is above zero,
    /// and one multi-match event fires if there were two or more groups. Example: groups of 3 and 4
    /// pieces with cascadeOrder 1 produce two CORE_MATCH events, RunMatchCount up by 2, and cascade
    /// and multi-match events each reporting 2 matches and 7 pieces. An empty list fires no
    /// CORE_MATCH, but can still fire a cascade with zero counts.
    /// </summary>
    public void OnMatch(List<MatchGroup> matchList, int cascadeOrder)
    {
        var totalMatchCount = 0;
        foreach (MatchGroup matchGroup in matchList)
        {
            PlayerData<PlayerSavedData>.Instance.SavedData.RunMatchCount++;
            PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeMatchCount++;
            var parameters = new Dictionary<string, object>();
            parameters.Add(EventParameter.MATCH_PIECE_COUNT.ToString(), matchGroup.list.Count);
            // RUN_MATCH_COUNT is read after this group's increment, so the first group of a run
            // reports 1.
            parameters.Add(EventParameter.RUN_MATCH_COUNT.ToString(),
                PlayerData<PlayerSavedData>.Instance.SavedData.RunMatchCount);
            // Sends 1 if at least one piece in the group has Multicolor as its top colour, and 0
            // otherwise.
            parameters.Add(EventParameter.CONTAINS_RAINBOWSTONE.ToString(),
                matchGroup.list.Find(item => item.GetTopColor() == PieceColor.Multicolor) != null ? 1 : 0);
            TriggerEvent(EventName.CORE_MATCH, parameters);
            // Sums piece counts across all groups for the cascade and multi-match totals below.
            totalMatchCount += matchGroup.list.Count;
        }

        // A cascadeOrder of zero or less sends no cascade event and does not notify
        // PlayServicesManager.
        if (cascadeOrder > 0)
        {
            PlayerData<PlayerSavedData>.Instance.SavedData.RunCascadeCount++;
            var parameters = new Dictionary<string, object>();
            parameters.Add(EventParameter.CASCADE_ORDER.ToString(), cascadeOrder);
            // The cascade's match count is the number of groups in this step, not the run total.
            parameters.Add(EventParameter.CASCADE_MATCH_COUNT.ToString(), matchList.Count);
            parameters.Add(EventParameter.CASCADE_TOTALPIECE_COUNT.ToString(), totalMatchCount);
            parameters.Add(EventParameter.RUN_CASCADE_COUNT.ToString(),
                PlayerData<PlayerSavedData>.Instance.SavedData.RunCascadeCount);
            TriggerEvent(EventName.CORE_CASCADE, parameters);
            GenericSingletonMonoBehaviour<PlayServicesManager>.Instance.OnCascade();
        }

        // Multi-match means more than one group resolved in the same call. The run counter is
        // raised before being reported, so the first one in a run sends 1.
        if (matchList.Count > 1)
        {
            PlayerData<PlayerSavedData>.Instance.SavedData.RunMultiMatchCount++;
            var parameters = new Dictionary<string, object>();
            parameters.Add(EventParameter.MULTIMATCH_MATCH_COUNT.ToString(), matchList.Count);
            parameters.Add(EventParameter.MULTIMATCH_TOTALPIECE_COUNT.ToString(), totalMatchCount);
            parameters.Add(EventParameter.RUN_MULTIMATCH_COUNT.ToString(),
                PlayerData<PlayerSavedData>.Instance.SavedData.RunMultiMatchCount);
            TriggerEvent(EventName.CORE_MULTIMATCH, parameters);
            GenericSingletonMonoBehaviour<PlayServicesManager>.Instance.OnMultiMatch();
        }
    }

    private readonly List<EventParameter> rainbowCreatedParam = new List<EventParameter>()
    {
        EventParameter.RUN_PLACED_BLOCK_COUNT,
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.SCORE,
        EventParameter.EMPTY_SQUARE_COUNT
    };

    /// <summary>
    /// Sends only a snapshot of run and board state. It changes no counter; RunRainbowCount is not
    /// raised here.
    /// </summary>
    public void OnRainbowCreated()
    {
        TriggerEvent(EventName.CORE_RAINBOWSTONE, GetParameters(rainbowCreatedParam));
    }

    /// <summary>
    /// Joins the colour names of the dealt pieces with commas in list order and no trailing comma.
    /// Three pieces give three names separated by two commas; an empty list sends an empty string.
    /// </summary>
    public void OnHandSpawned(List<Piece> pieceList)
    {
        var parameters = new Dictionary<string, object>();
        var builder = String.Empty;
        for (int i = 0; i < pieceList.Count; i++)
        {
            Piece item = pieceList[i];
            // The separator is prefixed for every element after index 0, which keeps the result
            // free of a leading or trailing comma.
            builder += (i != 0 ? "," : String.Empty) + item.PieceColor.ToString();
        }

        parameters.Add(EventParameter.BLOCK_COMPOSITION.ToString(),
            builder);
        TriggerEvent(EventName.CORE_BLOCKSDEALT, parameters);
    }

    private readonly List<EventParameter> blockPlacedParams = new List<EventParameter>()
    {
        EventParameter.RUN_PLACED_BLOCK_COUNT
    };

    /// <summary>
    /// Raises the per-run placed-block count before the snapshot, so the event reports the count
    /// including this block.
    /// </summary>
    public void OnBlockPlaced()
    {
        PlayerData<PlayerSavedData>.Instance.SavedData.RunPlacedBlockCount++;
        TriggerEvent(EventName.CORE_BLOCKPLACED,
            GetParameters(blockPlacedParams));
    }

    #endregion

    #region Paused and Resumed

    /// <summary>
    /// Resumes the run timer without touching RunStartTime, so time spent paused is left out of
    /// RUN_DURATION.
    /// </summary>
    public void ResumeRun()
    {
        runDurationHandler.PauseTimer(false);
    }

    /// <summary>
    /// Pauses the run timer. It has the same effect on the timer as OnApplicationPause(true), but
    /// changes no counter and does not save.
    /// </summary>
    public void PauseRun()
    {
        runDurationHandler.PauseTimer(true);
    }

    #endregion

    #region Utilities

    /// <summary>
    /// Sends the enum name as the event name. The event always goes to AnalyticsEventManager, and
    /// to Facebook app events only once the Facebook SDK reports itself initialized; before that,
    /// Facebook receives nothing. No value-to-sum is passed to Facebook.
    /// </summary>
    public void TriggerEvent(EventName eventName, Dictionary<string, object> parameters = null)
    {
        AnalyticsEventManager.TriggerLogAnalyticsEvent(eventName.ToString(), parameters);
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.LogAppEvent(eventName.ToString(), null, parameters);
        }
    }

    /// <summary>
    /// Overload for event names built at runtime, such as the CORE_PASSED_* names from
    /// CheckScorePass. It routes events exactly like the enum overload.
    /// </summary>
    public void TriggerEvent(string eventName, Dictionary<string, object> parameters = null)
    {
        AnalyticsEventManager.TriggerLogAnalyticsEvent(eventName, parameters);
        if (Facebook.Unity.FB.IsInitialized)
        {
            Facebook.Unity.FB.LogAppEvent(eventName, null, parameters);
        }
    }

    /// <summary>
    /// Builds a fresh dictionary keyed by enum name, holding the current value for each parameter
    /// in the list. Values are read when this is called, so a later counter change does not alter a
    /// dictionary already built. Parameters with an empty case, or with no case, add nothing; those
    /// are values only the caller knows, such as match piece counts. A list must not repeat a
    /// parameter, since Add throws on a duplicate key.
    /// </summary>
    public Dictionary<string, object> GetParameters(List<EventParameter> paramList)
    {
        var parameters = new Dictionary<string, object>();

        foreach (var parameter in paramList)
        {
            switch (parameter)
            {
                case EventParameter.RUN_START_POINT:

                    break;
                case EventParameter.RUN_UNDO_COUNT:
                    parameters.Add(parameter.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.RunUndoCount);
                    break;
                case EventParameter.UNDO_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.UndoRefillCount);
                    break;
                case EventParameter.LIFETIME_PLAY_DURATION:
                    // The timer's total reading is used as is, so this value covers play across
                    // runs for as long as this handler has been running.
                    parameters.Add(parameter.ToString(), runDurationHandler.GetCurrentLifeTimeDuration());
                    break;
                case EventParameter.BLOCK_COMPOSITION:
                    break;
                case EventParameter.MATCH_PIECE_COUNT:
                    break;
                case EventParameter.CASCADE_ORDER:
                    break;
                case EventParameter.MULTIMATCH_MATCH_COUNT:
                    break;
                case EventParameter.LIFETIME_GAMEOVER_COUNT:
                    parameters.Add(parameter.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.GameOverCount);
                    break;
                case EventParameter.DELTA_TIME_SINCE_UNLOCK:
                    break;
                case EventParameter.RUN_PLACED_BLOCK_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunPlacedBlockCount);
                    break;
                case EventParameter.LIFETIME_RATEPROMPT_RATE_TAP_COUNT:
                    break;
                case EventParameter.LIFETIME_RATEPROMPT_CLOSE_TAP_COUNT:
                    break;
                case EventParameter.LIFETIME_RATEPROMPT_SNOOZE_YES_TAP_COUNT:
                    break;
                case EventParameter.LIFETIME_RATEPROMPT_SNOOZE_NO_TAP_COUNT:
                    break;
                case EventParameter.LIFETIME_FBPROMPT_CONNECT_TAP_COUNT:
                    break;
                case EventParameter.LIFETIME_FBPROMPT_CLOSED_TAP_COUNT:
                    break;
                case EventParameter.LIFETIME_INTERSTITIAL_COUNT:
                    break;
                case EventParameter.LIFETIME_VIDEO_COUNT:
                    break;
                case EventParameter.LEADERBOARD_FRIEND_COUNT:
                    parameters.Add(parameter.ToString(),
                        GenericSingletonMonoBehaviour<FacebookHandler>.Instance.FbLeaderboardCount);
                    break;
                case EventParameter.SCORE:
                    // Score comes from TurnManager's live value rather than from a method
                    // argument, so it reflects the score at the moment the event is built.
                    parameters.Add(parameter.ToString(), GenericSingletonMonoBehaviour<TurnManager>.Instance.CurrentScore);
                    break;
                case EventParameter.EMPTY_SQUARE_COUNT:
                    parameters.Add(parameter.ToString(), GenericSingletonMonoBehaviour<BoardManager>.Instance.EmptyCellCount);
                    break;
                case EventParameter.RUN_DURATION:
                    // Run length is the timer's current reading minus the reading stored when the
                    // run started. Time while the timer is paused does not count.
                    parameters.Add(parameter.ToString(), runDurationHandler.GetCurrentLifeTimeDuration() -
                                                         PlayerData<PlayerSavedData>.Instance.SavedData.RunStartTime);
                    break;
                case EventParameter.RUN_CROSSWINDS_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunCrosswindsCount);
                    break;
                case EventParameter.CROSSWINDS_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.CrosswindsRefillCount);
                    break;
                case EventParameter.DELTA_OLDHIGHSCORE:
                    break;
                case EventParameter.RUN_MATCH_COUNT:
                    parameters.Add(parameter.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.RunMatchCount);
                    break;
                case EventParameter.CASCADE_MATCH_COUNT:
                    break;
                case EventParameter.MULTIMATCH_TOTALPIECE_COUNT:
                    break;
                case EventParameter.UNLOCK_TYPE:
                    break;
                case EventParameter.HIGH_SCORE:
                    parameters.Add(parameter.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.HighScore);
                    break;
                case EventParameter.LANGUAGE:
                    parameters.Add(parameter.ToString(), Lean.LeanLocalization.CurrentLanguage);
                    break;
                case EventParameter.LIFETIME_ABANDON_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeAbandonCount);
                    break;
                case EventParameter.RUN_WHIRLWIND_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunWhirlwindCount);
                    break;
                case EventParameter.WHIRLWIND_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.WhirlwindRefillCount);
                    break;
                case EventParameter.CONTAINS_RAINBOWSTONE:
                    break;
                case EventParameter.CASCADE_TOTALPIECE_COUNT:
                    break;
                case EventParameter.RUN_MULTIMATCH_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunMultiMatchCount);
                    break;
                case EventParameter.SOUND_STATUS:
                    // Inverted flag: 1 means sound is on (not muted) and 0 means muted.
                    // MUSIC_STATUS below uses the same encoding.
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.IsSoundMute ? 0 : 1);
                    break;
                case EventParameter.FB_LOGIN:
                    parameters.Add(parameter.ToString(),
                        GenericSingletonMonoBehaviour<FacebookHandler>.Instance.IsLoggedIn ? 1 : 0);
                    break;
                case EventParameter.RUN_LIGHTNING_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunLightningCount);
                    break;
                case EventParameter.LIGHTNING_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.LightningRefillCount);
                    break;
                case EventParameter.MUSIC_STATUS:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.IsMusicMute ? 0 : 1);
                    break;
                case EventParameter.RUN_RAINBOW_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunRainbowCount);
                    break;
                case EventParameter.RAINBOW_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RainbowRefillCount);
                    break;
                case EventParameter.RUN_WATCHEDVIDEO_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunVideoWatchCount);
                    break;
                case EventParameter.RUN_CASCADE_COUNT:
                    parameters.Add(parameter.ToString(), 
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunCascadeCount);
                    break;
                case EventParameter.LIFETIME_UNDO_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeUndoRefillCount);
                    break;
                case EventParameter.LIFETIME_CROSSWINDS_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeCrosswindsRefillCount);
                    break;
                case EventParameter.LIFETIME_WHIRLWIND_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeWhirlwindRefillCount);
                    break;
                case EventParameter.LIFETIME_LIGHTNING_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeLightningRefillCount);
                    break;
                case EventParameter.LIFETIME_RAINBOW_REFILL_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRainbowRefillCount);
                    break;
                case EventParameter.SCREENSHAKE_STATUS:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.ScreenShakeEnabled ? 1 : 0);
                    break;        
                // This case also writes GC_LOGIN as a constant 0, which is why GC_LOGIN has no
                // case of its own. A list holding GPGS_LOGIN must not also produce GC_LOGIN
                // through another path.
                case EventParameter.GPGS_LOGIN:
                    parameters.Add(parameter.ToString(),
                        GenericSingletonMonoBehaviour<PlayServicesManager>.Instance.LoggedIn ? 1 : 0);
                    parameters.Add(EventParameter.GC_LOGIN.ToString(),
                        0);
                    break;
                case EventParameter.BATTERY_SAVER_STATUS:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.BatterySaveModeOn ? 1 : 0);
                    break;
                case EventParameter.LIFETIME_REVIEWAPIDIALOG_DISPLAY_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeReviewAPIDisplayCount);
                    break;
                case EventParameter.RUN_RESIGN_ACTIVE_COUNT:
                    parameters.Add(parameter.ToString(),
                        PlayerData<PlayerSavedData>.Instance.SavedData.RunResignActiveCount);
                    break;
            }
        }

        // An empty or fully skipped list returns an empty dictionary, not null.
        return parameters;
    }

    #endregion

    /// <summary>
    /// Lifetime number of runs started, as incremented in OnRunStarted.
    /// </summary>
    public int GetRunCount()
    {
        return PlayerData<PlayerSavedData>.Instance.SavedData.RunCount;
    }

    /// <summary>
    /// Lifetime match total, raised once per match group in OnMatch and never reset here.
    /// </summary>
    public int MatchCount => PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeMatchCount;

    /// <summary>
    /// Snapshot sent with each first-time score event: total play time and the lifetime game-over
    /// count.
    /// </summary>
    private readonly List<EventParameter> firstTimeParams = new List<EventParameter>
    {
        EventParameter.LIFETIME_PLAY_DURATION,
        EventParameter.LIFETIME_GAMEOVER_COUNT
    };

    /// <summary>
    /// Thresholds are tested from low to high in one else-if chain, so each call sends at most one
    /// first-time event, the lowest threshold not yet flagged. If a new player's score jumps from 0
    /// to 600, this call fires the 300 event, and 500 fires on a later call with score 500 or more.
    /// The flags live in saved data and are never cleared here, so each event fires once per
    /// player. CheckScorePass runs on every call either way.
    /// </summary>
    public void OnScoreChanged(int score)
    {
        if (score >= 300 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[0])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_300, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[0] = true;
        }
        else if (score >= 500 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[1])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_500, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[1] = true;
        }
        else if (score >= 1000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[2])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_1000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[2] = true;
        }
        else if (score >= 2000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[3])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_2000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[3] = true;
        }
        else if (score >= 3000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[4])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_3000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[4] = true;
        }
        else if (score >= 4000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[5])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_4000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[5] = true;
        }
        else if (score >= 5000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[6])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_5000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[6] = true;
        }
        else if (score >= 6000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[7])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_6000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[7] = true;
        }
        else if (score >= 7000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[8])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_7000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[8] = true;
        }
        else if (score >= 8000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[9])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_8000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[9] = true;
        }
        else if (score >= 9000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[10])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_9000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[10] = true;
        }
        else if (score >= 10000 && !PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[11])
        {
            TriggerEvent(EventName.CORE_FIRSTTIMEPASSED_10000, GetParameters(firstTimeParams));
            PlayerData<PlayerSavedData>.Instance.SavedData.FirstTimePassedScores[11] = true;
        }

        CheckScorePass(score);
    }

    /// <summary>
    /// Ascending score milestones for the per-run CORE_PASSED_* events. CheckScorePass relies on
    /// the ascending order to pick the lowest milestone not yet passed. Zero cannot be a milestone,
    /// because 0 is the value Find returns when nothing matches.
    /// </summary>
    private readonly List<int> scorePassList = new List<int>
    {
        500, 1000, 1500, 2000, 2500, 3000, 3500, 4000, 4500, 5000, 5500, 6000, 6500, 7000,
        7500, 8000, 8500, 9000, 9500, 10000, 11000, 12000, 13000, 14000, 15000, 16000,
        17000, 18000, 19000, 20000, 30000, 40000, 50000, 60000, 70000, 80000, 90000, 100000,
        100000, 110000, 120000, 130000, 140000, 150000, 160000, 170000, 180000, 190000,
        200000, 250000, 300000, 350000, 400000, 450000, 500000
    };

    private readonly List<EventParameter> scorePassParamList = new List<EventParameter>
    {
        EventParameter.RUN_DURATION,
        EventParameter.RUN_PLACED_BLOCK_COUNT,
        EventParameter.RUN_MATCH_COUNT
    };

    /// <summary>
    /// Reports at most one milestone per call: the first list entry above the last one reported
    /// this run and no higher than the current score. From a last-passed value of 0, a score of
    /// 1200 reports 500 only. The next call with 1200 or more reports 1000, and so on.
    /// </summary>
    private void CheckScorePass(int score)
    {
        int lastPassedScore = PlayerData<PlayerSavedData>.Instance.SavedData.RunLastPassedScore;

        int detectedScore = scorePassList.Find(item => item > lastPassedScore && item <= score);

        // List.Find returns default(int), which is 0, when no entry matches, so 0 here means no
        // new milestone was crossed.
        if (detectedScore != 0)
        {
            var eventname = "CORE_PASSED_" + detectedScore.ToString();
            var parameters = GetParameters(scorePassParamList);

            TriggerEvent(eventname, parameters);
            // Storing the milestone stops it from being reported again. ClearRunParameters resets
            // it, so the milestones repeat each run.
            PlayerData<PlayerSavedData>.Instance.SavedData.RunLastPassedScore = detectedScore;
        }
    }

    #region Booster Log

    private readonly List<EventParameter> boosterUnlockParams = new List<EventParameter>
    {
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.LIFETIME_PLAY_DURATION,
        EventParameter.HIGH_SCORE
    };

    /// <summary>
    /// Stores the current timer reading on the booster's data as its unlock time, which
    /// OnBoosterClaimed later subtracts from. The event family depends on unlockedWithpurchase:
    /// purchase events carry an unlock-type label, score-unlock events do not. Boosters with no
    /// case, such as None or Undo, fire nothing, but their unlock time is still stored and
    /// PlayServicesManager is still notified.
    /// </summary>
    public void OnBoosterUnlocked(BoosterBase boosterBase)
    {
        GenericSingletonMonoBehaviour<PlayServicesManager>.Instance.OnBoosterUnlocked(boosterBase.booster);

        boosterBase.thisBoosterData.timeToUnlock = runDurationHandler.GetCurrentLifeTimeDuration();
        var parameters = GetParameters(boosterUnlockParams);
        if (boosterBase.thisBoosterData.unlockedWithpurchase)
        {
            // Chooses the label from the restored flag: "Restore purchases" for a restored unlock,
            // "1st time ever" otherwise.
            parameters.Add(EventParameter.UNLOCK_TYPE.ToString(),
                boosterBase.thisBoosterData.restored ? "Restore purchases" : "1st time ever");
            switch (boosterBase.booster)
            {
                case Booster.CrossWinds:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_CROSSWINDS, parameters);
                    break;
                case Booster.WhirlWind:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_WHIRLWIND, parameters);
                    break;
                case Booster.Lightning:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_LIGHTNING, parameters);
                    break;
                case Booster.RainbowBonanza:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_RAINBOW, parameters);
                    break;
                case Booster.None:
                    break;
            }
        }
        else
        {
            switch (boosterBase.booster)
            {
                case Booster.CrossWinds:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_CROSSWINDS, parameters);
                    break;
                case Booster.WhirlWind:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_WHIRLWIND, parameters);
                    break;
                case Booster.Lightning:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_LIGHTNING, parameters);
                    break;
                case Booster.RainbowBonanza:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_RAINBOW, parameters);
                    break;
                case Booster.None:
                    break;
            }
        }
    }

    /// <summary>
    /// Reports how long after unlocking the booster was claimed. If it was unlocked at a timer
    /// reading of 500 and claimed at 620, the delta is 120. If OnBoosterUnlocked never ran for this
    /// booster, the delta is measured from whatever timeToUnlock already held. Parameters are built
    /// by hand, with no GetParameters snapshot.
    /// </summary>
    public void OnBoosterClaimed(BoosterBase boosterBase)
    {
        var parameters = new Dictionary<string, object>();
        parameters.Add(EventParameter.DELTA_TIME_SINCE_UNLOCK.ToString(),
            runDurationHandler.GetCurrentLifeTimeDuration() - boosterBase.thisBoosterData.timeToUnlock);
        if (boosterBase.thisBoosterData.unlockedWithpurchase)
        {
            parameters.Add(EventParameter.UNLOCK_TYPE.ToString(),
                boosterBase.thisBoosterData.restored ? "Restore purchases" : "1st time ever");
            switch (boosterBase.booster)
            {
                case Booster.CrossWinds:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_CROSSWINDS_CLAIMED, parameters);
                    break;
                case Booster.WhirlWind:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_WHIRLWIND_CLAIMED, parameters);
                    break;
                case Booster.Lightning:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_LIGHTNING_CLAIMED, parameters);
                    break;
                case Booster.RainbowBonanza:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_RAINBOW_CLAIMED, parameters);
                    break;
                case Booster.None:
                    break;
            }
        }
        else
        {
            switch (boosterBase.booster)
            {
                case Booster.CrossWinds:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_CROSSWINDS_CLAIMED, parameters);
                    break;
                case Booster.WhirlWind:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_WHIRLWIND_CLAIMED, parameters);
                    break;
                case Booster.Lightning:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_LIGHTNING_CLAIMED, parameters);
                    break;
                case Booster.RainbowBonanza:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_RAINBOW_CLAIMED, parameters);
                    break;
                case Booster.None:
                    break;
            }
        }
    }

    private readonly List<EventParameter> boosterUsedParams = new List<EventParameter>
    {
        EventParameter.RUN_PLACED_BLOCK_COUNT,
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.EMPTY_SQUARE_COUNT,
    };

    /// <summary>
    /// Chooses the event by unlock path and booster type. Undo sends the same BOOSTER_UNDO_USED
    /// event on both paths, with its own parameter list that adds SCORE. Boosters with no case fire
    /// nothing. This method changes no counter.
    /// </summary>
    public void OnBoosterUsed(BoosterBase boosterBase)
    {
        var parameters = GetParameters(boosterUsedParams);
        if (boosterBase.thisBoosterData.unlockedWithpurchase)
        {
            switch (boosterBase.booster)
            {
                case Booster.CrossWinds:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_CROSSWINDS_USED, parameters);
                    break;
                case Booster.WhirlWind:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_WHIRLWIND_USED, parameters);
                    break;
                case Booster.Lightning:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_LIGHTNING_USED, parameters);
                    break;
                case Booster.RainbowBonanza:
                    TriggerEvent(EventName.BOOSTER_PURCHASE_RAINBOW_USED, parameters);
                    break;
                case Booster.Undo:
                    TriggerEvent(EventName.BOOSTER_UNDO_USED,
                        GetParameters(undoUsedParams));
                    break;
            }
        }
        else
        {
            switch (boosterBase.booster)
            {
                case Booster.CrossWinds:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_CROSSWINDS_USED, parameters);
                    break;
                case Booster.WhirlWind:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_WHIRLWIND_USED, parameters);
                    break;
                case Booster.Lightning:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_LIGHTNING_USED, parameters);
                    break;
                case Booster.RainbowBonanza:
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_RAINBOW_USED, parameters);
                    break;
                case Booster.Undo:
                    TriggerEvent(EventName.BOOSTER_UNDO_USED,  GetParameters(undoUsedParams));
                    break;
            }
        }
    }

    /// <summary>
    /// Undo's list differs from boosterUsedParams only by including SCORE.
    /// </summary>
    private readonly List<EventParameter> undoUsedParams = new List<EventParameter>
    {
        EventParameter.RUN_PLACED_BLOCK_COUNT,
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.SCORE,
        EventParameter.EMPTY_SQUARE_COUNT,
    };

    /// <summary>
    /// Snapshot for abort events, which share one event family regardless of unlock path.
    /// </summary>
    private readonly List<EventParameter> boosterAbortParams = new List<EventParameter>
    {
        EventParameter.RUN_PLACED_BLOCK_COUNT,
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.HIGH_SCORE
    };

    /// <summary>
    /// Undo and any booster without a case send no abort event.
    /// </summary>
    public void OnBoosterAborted(BoosterBase boosterBase)
    {
        var parameters = GetParameters(boosterAbortParams);
        switch (boosterBase.booster)
        {
            case Booster.CrossWinds:
                TriggerEvent(EventName.BOOSTER_CROSSWINDS_ABORTED, parameters);
                break;
            case Booster.WhirlWind:
                TriggerEvent(EventName.BOOSTER_WHIRLWIND_ABORTED, parameters);
                break;
            case Booster.Lightning:
                TriggerEvent(EventName.BOOSTER_LIGHTNING_ABORTED, parameters);
                break;
            case Booster.RainbowBonanza:
                TriggerEvent(EventName.BOOSTER_RAINBOWBONANZA_ABORTED, parameters);
                break;
            case Booster.Undo:
                break;
        }
    }

    /// <summary>
    /// These lists must not contain the LIFETIME_*_REFILL_COUNT parameters, because
    /// OnBoosterRefilled adds those keys by hand and a second Add with the same key throws.
    /// </summary>
    private readonly List<EventParameter> boosterRefillParams = new List<EventParameter>
    {
        EventParameter.RUN_PLACED_BLOCK_COUNT,
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.SCORE,
        EventParameter.EMPTY_SQUARE_COUNT
    };

    /// <summary>
    /// Each case pre-increments the lifetime refill counter for its booster inside the Add call.
    /// The event therefore carries the new total: a stored 4 is saved and sent as 5. Both unlock
    /// paths raise the same counters and differ only in event name. Undo fires
    /// BOOSTER_UNDO_REFILLED on either path. The per-run refill counts cleared by
    /// ClearRunParameters are not raised here.
    /// </summary>
    public void OnBoosterRefilled(BoosterBase boosterBase)
    {
        var parameters = GetParameters(boosterRefillParams);
        if (boosterBase.thisBoosterData.unlockedWithpurchase)
        {
            switch (boosterBase.booster)
            {
                case Booster.CrossWinds:
                    parameters.Add(
                        EventParameter.LIFETIME_CROSSWINDS_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeCrosswindsRefillCount);
                    TriggerEvent(EventName.BOOSTER_PURCHASE_CROSSWINDS_REFILLED,
                        parameters);
                    break;
                case Booster.WhirlWind:
                    parameters.Add(EventParameter.LIFETIME_WHIRLWIND_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeWhirlwindRefillCount);
                    TriggerEvent(EventName.BOOSTER_PURCHASE_WHIRLWIND_REFILLED,
                        parameters);
                    break;
                case Booster.Lightning:
                    parameters.Add(EventParameter.LIFETIME_LIGHTNING_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeLightningRefillCount);
                    TriggerEvent(EventName.BOOSTER_PURCHASE_LIGHTNING_REFILLED,
                        parameters);
                    break;
                case Booster.RainbowBonanza:
                    parameters.Add(EventParameter.LIFETIME_RAINBOW_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRainbowRefillCount);
                    TriggerEvent(EventName.BOOSTER_PURCHASE_RAINBOW_REFILLED,
                        parameters);
                    break;
                case Booster.Undo:
                    parameters.Add(EventParameter.LIFETIME_UNDO_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeUndoRefillCount);
                    TriggerEvent(EventName.BOOSTER_UNDO_REFILLED,
                        parameters);
                    break;
            }
        }
        else
        {
            switch (boosterBase.booster)
            {
                case Booster.CrossWinds:
                    parameters.Add(EventParameter.LIFETIME_CROSSWINDS_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeCrosswindsRefillCount);
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_CROSSWINDS_REFILLED,
                        parameters);
                    break;
                case Booster.WhirlWind:
                    parameters.Add(EventParameter.LIFETIME_WHIRLWIND_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeWhirlwindRefillCount);
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_WHIRLWIND_REFILLED,
                        parameters);
                    break;
                case Booster.Lightning:
                    parameters.Add(EventParameter.LIFETIME_LIGHTNING_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeLightningRefillCount);
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_LIGHTNING_REFILLED,
                        parameters);
                    break;
                case Booster.RainbowBonanza:
                    parameters.Add(EventParameter.LIFETIME_RAINBOW_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRainbowRefillCount);
                    TriggerEvent(EventName.BOOSTER_SCOREUNLOCK_RAINBOW_REFILLED,
                        parameters);
                    break;
                case Booster.Undo:
                    parameters.Add(EventParameter.LIFETIME_UNDO_REFILL_COUNT.ToString(),
                        ++PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeUndoRefillCount);
                    TriggerEvent(EventName.BOOSTER_UNDO_REFILLED,
                        parameters);
                    break;
            }
        }
    }

    /// <summary>
    /// Snapshot for taps on locked booster buttons, shared by the plain tap event and the
    /// unlock-now tap event.
    /// </summary>
    private readonly List<EventParameter> lockedBoosterParams = new List<EventParameter>
    {
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.HIGH_SCORE,
    };

    /// <summary>
    /// Only the four unlockable boosters have an event; Undo and None fall through and send
    /// nothing.
    /// </summary>
    public void OnLockedBoosterTapped(BoosterBase boosterBase)
    {
        var parameters = GetParameters(lockedBoosterParams);
        switch (boosterBase.booster)
        {
            case Booster.CrossWinds:
                TriggerEvent(EventName.BOOSTER_LOCKED_CROSSWINDS_TAPPED, parameters);
                break;
            case Booster.WhirlWind:
                TriggerEvent(EventName.BOOSTER_LOCKED_WHIRLWIND_TAPPED, parameters);
                break;
            case Booster.Lightning:
                TriggerEvent(EventName.BOOSTER_LOCKED_LIGHTNING_TAPPED, parameters);
                break;
            case Booster.RainbowBonanza:
                TriggerEvent(EventName.BOOSTER_LOCKED_RAINBOW_TAPPED, parameters);
                break;
        }
    }

    /// <summary>
    /// Uses the same parameters and switch shape as OnLockedBoosterTapped, but sends the unlock-now
    /// event family.
    /// </summary>
    public void OnUnLockNowBoosterTapped(BoosterBase boosterBase)
    {
        var parameters = GetParameters(lockedBoosterParams);
        switch (boosterBase.booster)
        {
            case Booster.CrossWinds:
                TriggerEvent(EventName.BOOSTER_LOCKED_CROSSWINDS_UNLOCKNOW_TAPPED, parameters);
                break;
            case Booster.WhirlWind:
                TriggerEvent(EventName.BOOSTER_LOCKED_WHIRLWIND_UNLOCKNOW_TAPPED, parameters);
                break;
            case Booster.Lightning:
                TriggerEvent(EventName.BOOSTER_LOCKED_LIGHTNING_UNLOCKNOW_TAPPED, parameters);
                break;
            case Booster.RainbowBonanza:
                TriggerEvent(EventName.BOOSTER_LOCKED_RAINBOW_UNLOCKNOW_TAPPED, parameters);
                break;
        }
    }

    #endregion
}
