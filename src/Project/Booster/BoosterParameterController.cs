/*
 * Singleton that starts its booster buttons and answers per-booster tuning lookups from saved
 * player data. Start calls CustomStart on each serialized button in list order. The getters are
 * plain switches: unlock scores depend on the saved Version103RunCompleted flag, token counts
 * depend on whether ads are removed, and store IDs depend on the booster alone.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoosterParameterController : GenericSingletonMonoBehaviour<BoosterParameterController> {

    [SerializeField]
    private List<BoosterButton> boosterList = new List<BoosterButton>();

    void Awake(){
        base.Awake();
    }

    void Start(){
        boosterList.ForEach(item => item.CustomStart());
    }

    public int GetUnlockedScore(Booster booster){
        // Boosters without a case, such as StillWind or Undo, keep this 10000 default in either
        // branch. Example: CrossWinds needs 2500 while Version103RunCompleted is false and 500
        // once it is true.
        int unlockedScore = 10000;
        if(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.Version103RunCompleted == false){
            switch(booster){
                case Booster.CrossWinds:
                    unlockedScore = 2500;
                    break;
                case Booster.WhirlWind:
                    unlockedScore = 5000;
                    break;
                case Booster.Lightning:
                    unlockedScore = 10000;
                    break;
                case Booster.RainbowBonanza:
                    unlockedScore = 25000;
                    break;
            }
        }
        else{
            switch(booster){
                case Booster.CrossWinds:
                    unlockedScore = 500;
                    break;
                case Booster.WhirlWind:
                    unlockedScore = 1000;
                    break;
                case Booster.Lightning:
                    unlockedScore = 2500;
                    break;
                case Booster.RainbowBonanza:
                    unlockedScore = 8000;
                    break;
            }
        }
        return unlockedScore;
    }

    public int GetBoosterToken(Booster booster){
        // Undo joins CrossWinds, WhirlWind and Lightning in rising to 6 tokens when ads are
        // removed. RainbowBonanza stays at 3, and unlisted boosters keep the default 3.
        int tokenCount = 3;
        bool adsRemoved = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved;
        switch(booster){
            case Booster.CrossWinds:
            case Booster.WhirlWind:
            case Booster.Lightning:
            case Booster.Undo:
                tokenCount = adsRemoved ? 6 : 3;
                break;
            case Booster.RainbowBonanza:
                tokenCount = 3;
                break;
        }
        return tokenCount;
    }

    public string GetBoosterStoreID(Booster booster){
        // Undo and MulticolorPiece have no case, so they get string.Empty.
        string storeID = string.Empty;
        switch(booster){
            case Booster.StillWind:
                storeID = "stillWindStoreID";
                break;
            case Booster.CrossWinds:
                storeID = "crossWindsStoreID";
                break;
            case Booster.WhirlWind:
                storeID = "whirlWindStoreID";
                break;
            case Booster.Lightning:
                storeID = "lightningStoreID";
                break;
            case Booster.RainbowBonanza:
                storeID = "rainbowBonanzaStoreID";
                break;
        }
        return storeID;
    }

    public string GetBoosterTokenRefillStoreID(Booster booster){
        string storeID = string.Empty;
        // Only RainbowBonanza has a refill ID; every other booster yields string.Empty.
        if(booster == Booster.RainbowBonanza){
            storeID = "rainbowBonanzaTokenRefillStoreID";
        }
        return storeID;
    }
}
