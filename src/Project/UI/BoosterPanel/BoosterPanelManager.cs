/*
 * Singleton that owns the four booster pop-up panels and keeps them from overlapping. Start
 * instantiates each panel prefab under the canvas, initializes it and subscribes to the ad
 * controller's rewarded-video event, so no other method may run before Start. Each opener closes
 * the panels it conflicts with, then pops its own. The watch-video opener also remembers the
 * booster that OnRewarded later credits.
 */
using UnityEngine;

public class BoosterPanelManager : GenericSingletonMonoBehaviour<BoosterPanelManager> {

    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private GameObject lockedBoosterGo;
    [SerializeField]
    private GameObject watchVideoGo;
    [SerializeField]
    private GameObject warningGo;
    [SerializeField]
    private GameObject claimPanelGo;


    /// <summary>
    /// Set by TriggerWatchVideoPanel and read by OnRewarded, which expects it to be non-null.
    /// </summary>
    private BoosterBase videoRequestedBooster; 

    private LockedBoosterPanel lockedBoosterPanel;
    private TokenRefillPanel watchVideoPanel;
    private BoosterWarningPanel boosterWarningPanel;
    private BoosterClaimPanel boosterClaimPanel;

	void Awake (){
        base.Awake();
	}

    void Start(){
        GameObject lockedPanel = GameObject.Instantiate(lockedBoosterGo, canvas.transform);
        // Only this panel has its local scale reset to one after instantiation.
        lockedPanel.transform.localScale = Vector3.one;
        lockedBoosterPanel = lockedPanel.GetComponent<LockedBoosterPanel>();
        lockedBoosterPanel.InitializePanel();

        GameObject watchPanel = GameObject.Instantiate(watchVideoGo, canvas.transform);
        watchVideoPanel = watchPanel.GetComponent<TokenRefillPanel>();
        watchVideoPanel.InitializePanel();

        GameObject warningPanel = GameObject.Instantiate(warningGo, canvas.transform);
        boosterWarningPanel = warningPanel.GetComponent<BoosterWarningPanel>();
        boosterWarningPanel.InitializePanel();

        GameObject claimPanel = GameObject.Instantiate(claimPanelGo, canvas.transform);
        boosterClaimPanel = claimPanel.GetComponent<BoosterClaimPanel>();
        boosterClaimPanel.InitializePanel();

        GenericSingletonMonoBehaviour<AdController>.Instance.OnVideoRewarded += OnRewarded;
    }

    public void TriggerClaimAnimation(BoosterButton booster){
        boosterClaimPanel.PopUpWithBooster(booster);
    }

    public void TriggerWatchVideoPanel(BoosterBase booster){
        // Closes the other panels without checking pop, unlike the other openers; the claim panel
        // stays as it is.
        lockedBoosterPanel.CloseImmediately();
        boosterWarningPanel.CloseImmediately();
        videoRequestedBooster = booster;
        watchVideoPanel.PopUpWithBooster(booster);
    }

    public void CloseAllPanels(){
        lockedBoosterPanel.CloseImmediately();
        boosterWarningPanel.CloseImmediately();
        watchVideoPanel.CloseImmediately();
        boosterClaimPanel.CloseImmediately();
    }

    public void TriggerUnlockedBoosterPanel(BoosterBase booster){
        if(boosterWarningPanel.pop == true){
            boosterWarningPanel.CloseImmediately();
        }
        if(watchVideoPanel.pop == true){
            watchVideoPanel.CloseImmediately();
        }
        lockedBoosterPanel.PopUpWithBooster(booster);
    }

    public bool HasOpenPanel{
        // True while any of the four panels reports pop.
        get{ return boosterWarningPanel.pop || watchVideoPanel.pop || lockedBoosterPanel.pop || boosterClaimPanel.pop;}
    }

    /// <summary>
    /// Marks the game idle, reopens the watch panel for the same booster, announces the reward,
    /// bumps that booster's saved refill counter and always bumps the run's video count. Example: a
    /// Lightning reward adds 1 to both LightningRefillCount and RunVideoWatchCount, while StillWind
    /// and MulticolorPiece add only to RunVideoWatchCount.
    /// </summary>
    public void OnRewarded(){
        SessionEventController.TriggerGameIdle(true);
        watchVideoPanel.PopUpWithBooster(videoRequestedBooster);
        UIEventController.TriggerBoosterRewarded(videoRequestedBooster.booster);
        switch(videoRequestedBooster.booster){
            case Booster.StillWind:
                break;
            case Booster.CrossWinds:
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.CrosswindsRefillCount += 1;
                break;
            case Booster.WhirlWind:
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.WhirlwindRefillCount += 1;
                break;
            case Booster.Lightning:
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LightningRefillCount += 1;
                break;
            case Booster.MulticolorPiece:
                break;
            case Booster.RainbowBonanza:
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RainbowRefillCount += 1;
                break;
            case Booster.Undo:
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.UndoRefillCount += 1;
                break;
        }
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunVideoWatchCount += 1;
    }

    public void TriggerBoosterWarningPanel(BoosterBase booster){
        // Mirror of TriggerUnlockedBoosterPanel: closes the locked and watch-video panels if they
        // are open and leaves the claim panel as it is.
        if(lockedBoosterPanel.pop == true){
            lockedBoosterPanel.CloseImmediately();
        }
        if(watchVideoPanel.pop == true){
            watchVideoPanel.CloseImmediately();
        }
        boosterWarningPanel.PopUpWithBooster(booster);
    }
}
