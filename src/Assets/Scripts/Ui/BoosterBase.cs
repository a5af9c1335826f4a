/*
 * Base component for boosters, plus the serializable per-booster state they carry.
 */
using System;
using UnityEngine;

public class BoosterBase : MonoBehaviour 
{
	//Booster inner Data.
	public BoosterData thisBoosterData { get; set; }

    public bool IsPremium { get; protected set; }
	[SerializeField]
	public Booster booster;

	/// <summary>
	/// No-op by default; subclasses override it to hide themselves.
	/// </summary>
	public virtual bool Hide {set{}}
}

[Serializable]
public class BoosterData
{
	public bool unlocked;
	public int token;
	public bool claimed;

    public bool purchasedOnce;
    public bool unlockedWithpurchase;

	public int timeToUnlock;

    public bool restored; //Indicate that this booster has been restored. Only applicable for premium booster.

    public BoosterData()
	{

	}
	public BoosterData(bool unlocked, int token)
	{
		this.unlocked = unlocked;
		this.token = token;
	}

    /// <summary>
    /// Premium boosters report their own flag; others also count as purchased once ads are removed.
    /// </summary>
    public bool PurchasedOnce(BoosterBase boosterBase)
    {
        if (boosterBase.IsPremium)
        {
            return purchasedOnce;
        }
        else
        {
            //if remove ad - return true;
            return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved? true : purchasedOnce;
        }

    }

	public bool IsUsable
	{
		get
		{
			// A booster needs to be unlocked and hold at least one token.
			return unlocked && token > 0;
		}
	}

}
