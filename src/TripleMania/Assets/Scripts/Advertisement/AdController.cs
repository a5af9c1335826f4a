/*
 * Decides whether ads may show and shows them through Unity Ads. The ads-removed flag and the run
 * count are read from saved player data on every check. Interstitials and banners need ads not
 * removed, the setting allowed and the run count reached; rewarded videos skip the ads-removed
 * check. When nothing can be shown, the interstitial still calls onClosed and the rewarded video
 * returns false. A finished rewarded video updates saved counters and goes to the life system if
 * its popup is up, otherwise to OnVideoRewarded.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the ads, by AdParameters' settings; once ads are removed, no interstitial and no banner.
/// </summary>
public class AdController : GenericSingletonMonoBehaviour<AdController>
{
    private const string interstitialPlacement = "interstitial";
    private const string rewardedPlacement = "rewardedVideo";
    private const string bannerPlacement = "banner";

    public event Action OnVideoRewarded;
    public event Action OnRewardedVideoClosed;

    /// <summary>
    /// Only BannerAllowed is set here; the other settings keep AdParameters' defaults.
    /// </summary>
    private readonly AdParameters adParameters = new AdParameters { BannerAllowed = true };

    private void Awake()
    {
        base.Awake();
    }

    private bool AdsRemoved
    {
        get { return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved; }
    }

    private int RunCount
    {
        get { return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunCount; }
    }

    public bool IsInterstitialAvailable
    {
        get
        {
            return !AdsRemoved && adParameters.InterstitialAllowed && RunCount >= adParameters.InterstitialStartRunCount
                && Advertisement.IsReady(interstitialPlacement);
        }
    }

    public bool IsRunInterstitialAvailable
    {
        get { return IsInterstitialAvailable; }
    }

    /// <summary>
    /// Shows an interstitial if one may be shown; onClosed comes either way.
    /// </summary>
    public void ShowInterstitial(string location, Action onClosed)
    {
        if (!IsInterstitialAvailable)
        {
            if (onClosed != null)
            {
                onClosed();
            }
            return;
        }
        Debug.Log("Interstitial at " + location);
        // Counted when the ad starts, before it is known to have played.
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LifetimeInterstitialCount++;
        // onClosed runs whatever the result: finished, skipped or failed.
        Advertisement.Show(interstitialPlacement, result =>
        {
            if (onClosed != null)
            {
                onClosed();
            }
        });
    }

    public void ShowRunInterstitial(string location, Action onClosed)
    {
        ShowInterstitial(location, onClosed);
    }

    /// <summary>
    /// Shows a rewarded video; false when none can be served. A watched video fills the lives when the life panel asked for it,
    /// else rewards the booster that asked.
    /// </summary>
    public bool ShowRewardedVideo()
    {
        if (!adParameters.RewardedAllowed || RunCount < adParameters.RewardedStartRunCount || !Advertisement.IsReady(rewardedPlacement))
        {
            return false;
        }
        Advertisement.Show(rewardedPlacement, result =>
        {
            // A skipped or failed video gives no reward and no count, but OnRewardedVideoClosed
            // still fires.
            if (result == ShowResult.Finished)
            {
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LifetimeWatchedVideoCount++;
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RewardedCount++;
                // The life popup takes the reward first; OnVideoRewarded listeners then get
                // nothing.
                if (GenericSingletonMonoBehaviour<LifeSystemManager>.Instance.PopUpEnable)
                {
                    GenericSingletonMonoBehaviour<LifeSystemManager>.Instance.OnRewarded();
                }
                else if (OnVideoRewarded != null)
                {
                    OnVideoRewarded();
                }
            }
            if (OnRewardedVideoClosed != null)
            {
                OnRewardedVideoClosed();
            }
        });
        return true;
    }

    public void ShowBanner(bool show)
    {
        // A show request that fails these checks does nothing, so a banner already visible stays
        // shown.
        if (show && !AdsRemoved && adParameters.BannerAllowed && RunCount >= adParameters.BannerStartRunCount)
        {
            Advertisement.Banner.Show(bannerPlacement);
        }
        else if (!show)
        {
            Advertisement.Banner.Hide();
        }
    }
}
