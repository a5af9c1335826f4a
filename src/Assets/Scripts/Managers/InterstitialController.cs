/*
 * Keeps interstitial settings current by fetching a JSON document in an endless coroutine. An
 * interstitial is allowed only when the cooldown since the last show, read from saved player data,
 * has passed and an ad is available. Showing one locks and darkens the screen and stores one
 * caller callback. When the ad closes, the screen is released and either a remove-ads panel opens
 * first or the callback runs at once. Start must run before any show call, since it fetches the
 * screen locker those calls use.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings parsed from the fetched JSON by public field name. The constructor values (180 seconds
/// between interstitials, 360 minutes between remove-ads panels, both flags off) hold until a fetch
/// succeeds.
/// </summary>
public class InterstitialData
{
    public InterstitialData()
    {
        InterstitialCoolDownTimeInSeconds = 180;
        PanelCoolDownTimeInMinutes = 360;
        NewVersionEnabled = false;
        ShowAdInRunEnabled = false;
    }
    public int InterstitialCoolDownTimeInSeconds;
    public int PanelCoolDownTimeInMinutes;
    public bool NewVersionEnabled;
    public bool ShowAdInRunEnabled;
}

public class InterstitialController : GenericSingletonMonoBehaviour<InterstitialController>
{
    public readonly string fileLocation = "https://config.example/readonly/InterstitialParameters.txt";

    private InterstitialData interstitialData = new InterstitialData();

    [SerializeField] RemoveAdsButton removeAdsButton;

    ScreenLocker screenLocker;

    protected void Awake()
    {
        base.Awake();
    }

    public bool InterstitialAllowed
    {
        get
        {
            DateTime time = DateTime.Now;
            // With the 180 second default, an ad last shown 200 seconds ago allows another,
            // provided the ad controller reports one available.
            double elapsedTime = (time - GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastInterstitialShowTime).TotalSeconds;
            return elapsedTime >= interstitialData.InterstitialCoolDownTimeInSeconds && AdController.Instance.IsInterstitialAvailable;
        }
    }

    public bool RunInterstitialAllowed
    {
        get
        {
            DateTime time = DateTime.Now;
            double elapsedTime = (time - GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastInterstitialShowTime).TotalSeconds;
            return elapsedTime >= interstitialData.InterstitialCoolDownTimeInSeconds && AdController.Instance.IsRunInterstitialAvailable;
        }
    }

    public bool ShowAdInRunEnabled
    {
        get { return interstitialData.ShowAdInRunEnabled; }
    }

    public bool IsNewVersionEnabled
    { get { return interstitialData.NewVersionEnabled; } }

    private System.Collections.IEnumerator Start()
    {
        screenLocker = TutorialHolder.Instance.GetUIItem<ScreenLocker>("ScreenLocker");
        screenLocker.Initialize();
        while (true)
        {
            WWW www = new WWW(fileLocation);
            yield return www;
            bool success = false;

            // Settings change only on an error-free request; otherwise the previous ones stay.
            if(string.IsNullOrEmpty(www.error))
            {
                interstitialData = JsonUtility.FromJson<InterstitialData>(www.text);
                success = true;
            } 

            www.Dispose();
            www = null;

            // Refetch after 300 seconds on success, or retry after 10 seconds on failure.
            if(success)
            {
                yield return new WaitForSeconds(300);
            }
            else
            {
                yield return new WaitForSeconds(10);
            }
        }
    }

    System.Action adClosedCb;

    public void ShowInterstitial(string adLocation, System.Action act = null)
    {
        // Only one callback is held; a second show call before the first ad closes replaces it.
        adClosedCb = act;
        // Stamped before the ad starts, so both Allowed properties turn false for the full
        // cooldown right away.
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastInterstitialShowTime = DateTime.Now;
        screenLocker.Lock = true;
        screenLocker.Darken = true;
        AdController.Instance.ShowInterstitial(adLocation, OnAdClosed);
    }

    public void ShowRunInterstitial(string adLocation, System.Action act = null)
    {
        adClosedCb = act;
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastInterstitialShowTime = DateTime.Now;
        screenLocker.Lock = true;
        screenLocker.Darken = true;
        // Run interstitials close through OnAdClosedInRun, which never offers the remove-ads
        // panel.
        AdController.Instance.ShowRunInterstitial(adLocation, OnAdClosedInRun);
    }

    private void OnAdClosedInRun()
    {
        screenLocker.Lock = false;
        screenLocker.Darken = false;

        if (adClosedCb != null)
            adClosedCb.Invoke();
        adClosedCb = null;
    }

    private void OnAdClosed()
    {
        screenLocker.Lock = false;
        screenLocker.Darken = false;

        DateTime time = DateTime.Now;
        double elapsedTime = (time - GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRemoveAdsPoppedTime).TotalMinutes;

        // With the 360 minute default the panel opens at most once every six hours, and never once
        // ads are removed.
        if(!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved && elapsedTime >= interstitialData.PanelCoolDownTimeInMinutes)
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRemoveAdsPoppedTime = time;

            // The callback waits until the panel closes; the handler removes itself, so each
            // opening adds one subscription.
            removeAdsButton.OnPanelClosed += OnRemoveAdsPanelClosed;
            removeAdsButton.OnButtonPressed();
        }
        else
        {
            if (adClosedCb != null)
                adClosedCb.Invoke();
            adClosedCb = null;
        }
    }

    private void OnApplicationPause(bool pause)
    {
        // Only on resume, and only when the fetched settings enable it and the cooldown has
        // passed, is a "Game Relaunch" interstitial shown, with no callback.
        if(!pause)
        {
            if(IsNewVersionEnabled)
            {
                if(InterstitialAllowed)
                {
                    ShowInterstitial("Game Relaunch");
                }
            }
        }
    }

    private void OnRemoveAdsPanelClosed()
    {
        removeAdsButton.OnPanelClosed -= OnRemoveAdsPanelClosed;

        if (adClosedCb != null)
            adClosedCb.Invoke();
        adClosedCb = null;
    }
}
