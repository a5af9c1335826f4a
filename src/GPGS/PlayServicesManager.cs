/*
 * Connects to Google Play Games and turns gameplay events into leaderboard scores and achievement
 * unlocks. Awake activates the platform, starts authentication and builds one AchievementHandler
 * for each progressive category. Each handler holds a list of ascending thresholds, a matching
 * list of achievements and a starting value read from PlayerData. Event methods update the saved
 * counters and pass values to their handler. A handler calls back into UnlockAchievement, and
 * Converter maps the enum to a Play Games ID. Reports and unlocks only go out after authentication
 * has succeeded.
 */
using System;
using System.Collections.Generic;
using GooglePlayGames;
using UnityEngine;

public class PlayServicesManager : GenericSingletonMonoBehaviour<PlayServicesManager>
{
#region Private Fields
    
    /// <summary>
    /// Set from the authentication callback, so it stays false until that callback reports success.
    /// Until then, UnlockAchievement and ReportScore do nothing.
    /// </summary>
    private bool success;
    private Converter converter = new Converter();
    
    //achievement lists
    
    //runs
    private readonly List<int> runList = new List<int>{25,50,75,100,150,200,250,500,750,1000};
    /// <summary>
    /// Matched by position with runList: the achievement at index i unlocks when the count reaches
    /// runList[i]. Each threshold list here has the same length as its achievement list.
    /// </summary>
    private readonly List<Achievements> runAchievements = new List<Achievements>
    {
        Achievements.Breeze_Runner_I, Achievements.Breeze_Runner_II, Achievements.Wind_Runner_I,
        Achievements.Wind_Runner_II, Achievements.Gale_Runner_I, Achievements.Gale_Runner_II,
        Achievements.Storm_Runner_I, Achievements.Storm_Runner_II, Achievements.Eyes_of_the_Hurricane,
        Achievements.Eyes_of_the_Hurricane_II
    };
    
    
    
    //score
    private readonly List<int> scoreList = new List<int>
    {
        500,1000,1500,2000,3000,4000,5000,7500,10000,12500,15000,20000
    };
    
    private readonly List<Achievements> scoreAchievements = new List<Achievements>
    {
        Achievements.Breeze_Highscorer_I,
        Achievements.Breeze_Highscorer_II,
        Achievements.Wind_Highscorer_I,
        Achievements.Wind_Highscorer_II,
        Achievements.Gale_Highscorer_I,
        Achievements.Gale_Highscorer_II,
        Achievements.Storm_Highscorer_I,
        Achievements.Storm_Highscorer_II,
        Achievements.Hurricane_Highscorer_I,
        Achievements.Hurricane_Highscorer_II,
        Achievements.Hurricane_Highscorer_III,
        Achievements.Hurricane_Highscorer_IV,  
    };
    
    //cascade
    private readonly List<int> cascadeList = new List<int>{10,50,100,250,500,1000,2500,5000,10000,25000};
    private readonly List<Achievements> cascadeAchievements = new List<Achievements>
    {
        Achievements.Light_as_the_Breeze, Achievements.Light_as_the_Breeze_II, Achievements.Blowin_in_the_Wind,
        Achievements.Blowin_in_the_Wind_II, Achievements.Gale_at_Dawn, Achievements.Gale_at_Dawn_II,
        Achievements.Crushing_Storm, Achievements.Crushing_Storm_II, Achievements.Crossfire_Hurricane,
        Achievements.Crossfire_Hurricane_II
    };



    //explode
    private readonly List<int> explodeList = new List<int>{10,50,100,250,500,1000,1500,2000,2500,5000};
    private readonly List<Achievements> explodeAchievements = new List<Achievements>
    {
        Achievements.Breeze_Destroyer_I,Achievements.Breeze_Destroyer_II,Achievements.Wind_Destroyer_I,Achievements.Wind_Destroyer_II,
        Achievements.Gale_Destroyer_I,Achievements.Gale_Destroyer_II,Achievements.Storm_Destroyer_I,Achievements.Storm_Destroyer_II,
        Achievements.Hurricane_Destroyer_I,Achievements.Hurricane_Destroyer_II
    };
    
    
    //multiMatchAchievements
    private readonly List<int> multiMatchList = new List<int>{10,50,100,250,500,1000,2500,5000,10000,25000};
    private readonly List<Achievements> multiMatchAchievements = new List<Achievements>
    {
        Achievements.Light_Crosswinds, Achievements.Light_Crosswinds_II, Achievements.Singing_Crosswinds, 
		Achievements.Singing_Crosswinds_II, Achievements.Heavy_Crosswinds, Achievements.Heavy_Crosswinds_II , 
        Achievements.Crushing_Crosswinds, Achievements.Crushing_Crosswinds_II,Achievements.Crosswinds_Hurricane , 
        Achievements.Crosswinds_Hurricane_II
    }; 
    
    
    private AchievementHandler runHandler;
    private AchievementHandler scoreHandler;
    private AchievementHandler cascadeHandler;
    private AchievementHandler explodeHandler;
    private AchievementHandler multiMatchHandler;
    
#endregion

#region Methods
    private void Awake()
    {
        base.Awake();
        // The platform is activated before Connect so that Social.localUser authenticates through
        // Play Games.
        PlayGamesPlatform.Activate();
        PlayGamesPlatform.DebugLogEnabled = true;
        Connect();
        
        // Each handler starts from the saved value, so thresholds at or below it are not unlocked
        // again by later increases.
        runHandler = new AchievementHandler(runList,runAchievements,PlayerData.Instance.SavedData.RunCount);
        scoreHandler = new AchievementHandler(scoreList,scoreAchievements,PlayerData.Instance.SavedData.HighScore);
        cascadeHandler = new AchievementHandler(cascadeList,cascadeAchievements,PlayerData.Instance.SavedData.LifetimeCascadeCount);
        explodeHandler = new AchievementHandler(explodeList, explodeAchievements,PlayerData.Instance.SavedData.ExplodeCount);
        multiMatchHandler = new AchievementHandler(multiMatchList,multiMatchAchievements,PlayerData.Instance.SavedData.LifetimeMultiMatchCount);
    }
    
    public void UnlockAchievement(Achievements ach)
    {
        if (success)
        {
            string gpsid = converter.GetPGSID(ach);
            Debug.Log(gpsid);
            // Progress of 100 marks the achievement as fully unlocked. The callback result is
            // ignored.
            Social.ReportProgress(gpsid, 100.0f, (bool success) => {
            });
        }
    }
    public void ReportScore(LeaderBoards leaderboard, int score)
    {
        if (success)
        {
            string board = converter.GetLeaderBoard(leaderboard);
            Social.ReportScore(score, board , (bool success) => {
            });
        }
    }
    public void ShowLeaderBoard()
    {
        
        // If the user is not signed in, this only starts a new sign-in and shows nothing. The
        // board appears on a later call once success is true.
        if (!success) Connect();
        else Social.ShowLeaderboardUI();
        
    }
    private void Connect()
    {
        Social.localUser.Authenticate((bool success) => {
            this.success = success;
        });
    }

    public bool LoggedIn => success;

    
    
    
    //EVENTS
    
    
    //Progressive

    public void OnMultiMatch()
    {
        // The saved lifetime counter is incremented before the handler sees it. OnValueChanged
        // then unlocks every threshold between the old and new value.
        PlayerData.Instance.SavedData.LifetimeMultiMatchCount++;
        multiMatchHandler.OnValueChanged(PlayerData.Instance.SavedData.LifetimeMultiMatchCount);
    }
    public void OnCascade()
    {
        PlayerData.Instance.SavedData.LifetimeCascadeCount++;
        cascadeHandler.OnValueChanged(PlayerData.Instance.SavedData.LifetimeCascadeCount);
    }
    
    /// <summary>
    /// Reports the score and unlocks every score achievement whose threshold lies above the
    /// handler's value and at or below this score. The handler started from the saved HighScore.
    /// </summary>
    public void OnScoreReached(int score)
    {
        ReportScore(LeaderBoards.LeaderBoard,score);
        scoreHandler.OnValueChanged(score);
    }

    public void OnScoreChanged(int score)
    {
       ReportScore(LeaderBoards.LeaderBoard,score); 
    }

    public void OnRunIncreased()
    {
        // Advances only the handler's own count by one. An achievement unlocks when the new count
        // equals a threshold.
        runHandler.OnValueIncreased(1);
    }

    public void OnBoosterUnlocked(Booster booster)
    {
        // This value acts as the fallback for any booster that is not listed in the switch.
        // Booster.None returns without unlocking anything.
        Achievements achievement = Achievements.Gonna_Ride_the_Whirlwind;
        
        switch (booster)
        {
            case Booster.CrossWinds:
                achievement = Achievements.Wind_of_Change;
                break;
            case Booster.WhirlWind:
                achievement = Achievements.Gonna_Ride_the_Whirlwind;
                break;
            case Booster.Lightning:
                achievement = Achievements.Ride_the_Lightning;
                break;
            case Booster.MulticolorPiece:
                achievement = Achievements.Any_Colour_You_Like;
                break;
            case Booster.RainbowBonanza:
                achievement = Achievements.The_Great_Gig_in_the_Sky;
                break;
            case Booster.None:
                return;
        }
        UnlockAchievement(achievement);
    }

    public void OnPiecesExploded(int pieceCount)
    {
        // Goes up one step at a time because OnValueIncreased only unlocks on exact equality with
        // a threshold. For example, going from 8 with 5 pieces passes through 10 on the second
        // step.
        for (int i = 0; i < pieceCount; i++)
        {
            explodeHandler.OnValueIncreased(1);
        }

        // The handler's running total is written back, so the next launch builds the handler from
        // it.
        PlayerData.Instance.SavedData.ExplodeCount = explodeHandler.Value;
    }

#endregion
}

/// <summary>
/// Tracks one progressive counter against ascending thresholds and unlocks the achievement at the
/// same index as each threshold that is reached.
/// </summary>
class AchievementHandler
{
    public int Value => currentValue;
    
    private readonly List<int> countList;
    private readonly List<Achievements> achievementList;
    
    private int currentValue;

    public AchievementHandler(List<int> countList, List<Achievements> achievementList,int firstValue)
    {
        this.countList = countList;
        this.achievementList = achievementList;
        currentValue = firstValue;
    }

    /// <summary>
    /// List.Find returns 0 when nothing matches, and no threshold list has a 0, so a non-zero
    /// result means the new value equals a threshold. FindIndex then gives its position in
    /// achievementList.
    /// </summary>
    public void OnValueIncreased(int value)
    {
        currentValue += value;

        var achievementUnlocked = countList.Find(item => item == currentValue);
        if (achievementUnlocked != 0)
        {
            int index = countList.FindIndex(item => item == currentValue);
            Achievements achievement = achievementList[index];
            PlayServicesManager.Instance.UnlockAchievement(achievement);
        }
    }

    /// <summary>
    /// Unlocks every threshold in the range (currentValue, newValue]. For example, with the cascade
    /// list, going from 40 to 120 unlocks the entries for 50 and 100. currentValue is only updated
    /// inside the loop, so it stays unchanged when no threshold is crossed or newValue is not
    /// higher. FindAll is evaluated before the loop, so that update does not change which items are
    /// visited.
    /// </summary>
    public void OnValueChanged(int newValue)
    {
        foreach (var betweenItem in countList.FindAll(item => item > currentValue && !(item>newValue)))
        {
            currentValue = newValue;
            int index = countList.FindIndex(item => item == betweenItem);
            Achievements achievement = achievementList[index];
            PlayServicesManager.Instance.UnlockAchievement(achievement);
        }
    }
}

class Converter
{
#region Private Fields

    /// <summary>
    /// Indexed by the integer value of Achievements, so the enum order has to match this array's
    /// order. There are 57 entries.
    /// </summary>
    public readonly string[] GPSIDList =
    {
        "ACHIEVEMENT_ID_01","ACHIEVEMENT_ID_02","ACHIEVEMENT_ID_03","ACHIEVEMENT_ID_04",
        "ACHIEVEMENT_ID_05","ACHIEVEMENT_ID_06","ACHIEVEMENT_ID_07","ACHIEVEMENT_ID_08",
        "ACHIEVEMENT_ID_09","ACHIEVEMENT_ID_10","ACHIEVEMENT_ID_11","ACHIEVEMENT_ID_12",
        "ACHIEVEMENT_ID_13","ACHIEVEMENT_ID_14","ACHIEVEMENT_ID_15","ACHIEVEMENT_ID_16",
        "ACHIEVEMENT_ID_17","ACHIEVEMENT_ID_18","ACHIEVEMENT_ID_19","ACHIEVEMENT_ID_20",
        "ACHIEVEMENT_ID_21","ACHIEVEMENT_ID_22","ACHIEVEMENT_ID_23","ACHIEVEMENT_ID_24",
        "ACHIEVEMENT_ID_25","ACHIEVEMENT_ID_26","ACHIEVEMENT_ID_27","ACHIEVEMENT_ID_28",
        "ACHIEVEMENT_ID_29","ACHIEVEMENT_ID_30","ACHIEVEMENT_ID_31","ACHIEVEMENT_ID_32",
        "ACHIEVEMENT_ID_33","ACHIEVEMENT_ID_34","ACHIEVEMENT_ID_35","ACHIEVEMENT_ID_36",
        "ACHIEVEMENT_ID_37","ACHIEVEMENT_ID_38","ACHIEVEMENT_ID_39","ACHIEVEMENT_ID_40",
        "ACHIEVEMENT_ID_41","ACHIEVEMENT_ID_42","ACHIEVEMENT_ID_43","ACHIEVEMENT_ID_44",
        "ACHIEVEMENT_ID_45","ACHIEVEMENT_ID_46","ACHIEVEMENT_ID_47","ACHIEVEMENT_ID_48",
        "ACHIEVEMENT_ID_49","ACHIEVEMENT_ID_50","ACHIEVEMENT_ID_51","ACHIEVEMENT_ID_52",
        "ACHIEVEMENT_ID_53","ACHIEVEMENT_ID_54","ACHIEVEMENT_ID_55","ACHIEVEMENT_ID_56",
        "ACHIEVEMENT_ID_57"
    };
    
    private readonly string[] leaderBoardList =
    {
        "LEADERBOARD_ID_01"
    };
#endregion

    public string GetPGSID(Achievements achievement)
    {
        // An enum value outside the array raises IndexOutOfRangeException.
        return GPSIDList[(int)achievement];
    }
    public string GetLeaderBoard(LeaderBoards leaderboard)
    {
        return leaderBoardList[(int)leaderboard];
    }
    
}
