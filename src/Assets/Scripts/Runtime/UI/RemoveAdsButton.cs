/*
 * Offers, buys and restores the remove-ads product. A press shows a yes/no info panel with the
 * store price. Yes starts the purchase and locks the screen until the store reports the outcome,
 * which then stays on the info panel until tapped. A completed or restored purchase of this
 * product sets AdsAreRemoved, saves, hides the button's parent and logs analytics. OnPanelClosed
 * fires whenever the flow ends with no panel left open, and each temporary handler unsubscribes
 * itself on its first call.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class RemoveAdsButton : MonoBehaviour
{
	#region INSPECTOR

	[SerializeField]
	private CONVERSION_LOCATION conversionLocation;
	/// <summary>
	/// When true and ads are already removed, Start hides the parent and skips all setup.
	/// </summary>
	[SerializeField]
	private bool onButton = true;

	#endregion

	#region PRIVATE_FIELDS

	private InfoPanel infoPanel;
	private ScreenLocker screenLocker;
	private DynamicLocalizedText offerBodyText;
	private readonly string removeAdsProductId = "removeAdsStoreID";
	/// <summary>
	/// Analytics parameters sent with both the tap event and the purchase events.
	/// </summary>
	private readonly System.Collections.Generic.List<EventParameter> removeAdsParams = new System.Collections.Generic.List<EventParameter> { EventParameter.LIFETIME_GAMEOVER_COUNT, EventParameter.LIFETIME_PLAY_DURATION, EventParameter.HIGH_SCORE };

	#endregion

	public event Action OnPanelClosed;

	#region PUBLIC_METHODS

	#region MonoBehaviour METHODS

	private void Start()
	{
		if (onButton && GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved)
		{
			gameObject.transform.parent.gameObject.SetActive(false);
		}
		else
		{
			// Setup runs only on this branch: the info panel, the screen locker and the store
			// event handlers used below are all set here.
			offerBodyText = new DynamicLocalizedText("removeadsofferbody");
			infoPanel = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
			infoPanel.Initialize();
			screenLocker = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<ScreenLocker>("ScreenLocker");
			screenLocker.Initialize();
			GenericSingletonMonoBehaviour<Store>.Instance.OnPurchaseCompleted += OnPurchaseCompleted;
			GenericSingletonMonoBehaviour<Store>.Instance.OnItemRestored += OnPurchaseRestored;
		}
	}

	#endregion

	public void OnButtonPressed()
	{
		ProductMetadata metadata = GenericSingletonMonoBehaviour<Store>.Instance.GetMetaData(removeAdsProductId);
		string adsOfferText = string.Empty;
		if (metadata != null)
		{
			// The offer reads as body text, then " - ", then currency code and price, for example
			// "text - EUR 1.99".
			adsOfferText = offerBodyText.Text + " - " + metadata.isoCurrencyCode + " " + metadata.localizedPrice.ToString();
		}
		else
		{
			// Without store metadata the same layout is kept, with the price part left empty.
			adsOfferText = offerBodyText.Text + " -  - ";
		}
		infoPanel.SafePopWithParameters(true, "removeadsofferheader", adsOfferText, Vector2.zero, new System.Collections.Generic.List<InfoPanelType>
		{
			InfoPanelType.Buttons
		}, true);
		// Subscribed on each press; OnYesNoButtonPressed removes it on its first call, so one
		// answer is handled per panel.
		infoPanel.OnButtonPressed += OnYesNoButtonPressed;

		// The overlay's click and darkening stay on while the panel is up.
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;

		GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_REMOVEADS_TAPPED, GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetParameters(removeAdsParams));
	}

	#endregion

	#region PRIVATE_METHODS

	private void OnPurchaseAccepted()
	{
		bool closeDarkPanelAndTryAgain = false;
		// Subscribed before PurchaseItem so the outcome of this purchase reaches
		// OnPurchaseProcessEnded.
		GenericSingletonMonoBehaviour<Store>.Instance.OnPurchaseProcessEnded += OnPurchaseProcessEnded;
		// A true return means the purchase has started: the screen stays locked and darkened until
		// OnPurchaseProcessEnded undoes it.
		if (GenericSingletonMonoBehaviour<Store>.Instance.PurchaseItem(removeAdsProductId))
		{
			closeDarkPanelAndTryAgain = true;
			screenLocker.Lock = true;
			screenLocker.Darken = true;
		}
		// If the purchase did not start, the handler is removed again and, after a 0.35s timer, an
		// info panel with the cannot-serve texts is shown with the overlay enabled.
		if (!closeDarkPanelAndTryAgain)
		{
			GenericSingletonMonoBehaviour<Store>.Instance.OnPurchaseProcessEnded -= OnPurchaseProcessEnded;
			TimerUtility.Instance.RegisterTimer(.35f, CountdownScope.Game, (param) =>
			{
				infoPanel.SafePopWithParameters(true, "cannotserveadsheader", "cannotserveadstext", Vector2.zero);
				GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
				GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
			});
		}
	}

	private void OnYesNoButtonPressed(bool yes)
	{
		infoPanel.OnButtonPressed -= OnYesNoButtonPressed;
		// The yes/no panel closes before either branch runs.
		infoPanel.SafePopWithParameters(false, string.Empty, string.Empty, default(Vector2));
		if (yes)
		{
			OnPurchaseAccepted();
		}
		else
		{
			// No: the overlay is turned off and listeners are told the flow is over.
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
			if (OnPanelClosed != null)
			{
				OnPanelClosed();
			}
		}

		GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(yes ? EventName.YES_TAP : EventName.NO_TAP);
	}

	private void OnPurchaseCompleted(string id)
	{
		// Guards on both the product id and the saved flag, so a repeated completion for an
		// already-owned product changes nothing and logs nothing.
		if (id == removeAdsProductId && !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved)
		{
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved = true;
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();

			gameObject.transform.parent.gameObject.SetActive(false);

			UIEventController.TriggerBoosterRewardedWithRemovedAds();

			var parmList = GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetParameters(removeAdsParams);
			parmList.Add(EventParameter.UNLOCK_TYPE.ToString(), "1st time ever");
			parmList.Add(EventParameter.CONVERSION_LOCATION.ToString(), conversionLocation.ToString());
			GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_REMOVEADS_PURCHASED, parmList);
		}
	}

	private void OnPurchaseRestored(string id)
	{
		if (id == removeAdsProductId && !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved)
		{
			// A restore also switches off the tutorials, sets TutorialIndex to 6, clears any
			// running tutorial and activates the booster before marking ads removed; a fresh
			// purchase does none of this.
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled = false;
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 6;
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RainbowTutorialEnabled = false;
			GenericSingletonMonoBehaviour<TutorialManager>.Instance.ClearTutorial();
			UIEventController.TriggerBoosterActivated(true);
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved = true;
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();

			gameObject.transform.parent.gameObject.SetActive(false);

			UIEventController.TriggerBoosterRewardedWithRemovedAds();

			var parmList = GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetParameters(removeAdsParams);
			// Logged as the same event as a purchase, told apart by the unlock type value.
			parmList.Add(EventParameter.UNLOCK_TYPE.ToString(), "Restore purchases");
			parmList.Add(EventParameter.CONVERSION_LOCATION.ToString(), conversionLocation.ToString());
			GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_REMOVEADS_PURCHASED, parmList);
		}
	}

	private void OnPurchaseProcessEnded(bool success, PurchaseFailureReason reason)
	{
		// One-shot: removed on its first call, matching the subscription made in
		// OnPurchaseAccepted.
		GenericSingletonMonoBehaviour<Store>.Instance.OnPurchaseProcessEnded -= OnPurchaseProcessEnded;
		screenLocker.Lock = false;
		screenLocker.Darken = false;
		bool popInfoPanel = false;
		// There are three outcomes: a failure other than a user cancel shows the fail panel,
		// success shows the success panel, and a user cancel ends the flow at once with no panel.
		if (!success && reason != PurchaseFailureReason.UserCancelled)
		{
			infoPanel.SafePopWithParameters(true, "removeadsfailheader", "removeadsfailbody", Vector2.zero, null, true);
			popInfoPanel = true;
		}
		else if (success)
		{
			infoPanel.SafePopWithParameters(true, "removeadssuccessheader", "removeadssuccesstext", Vector2.zero, null, true);
			popInfoPanel = true;
		}
		if (popInfoPanel)
		{
			// A panel is open, so closing waits for the overlay tap handled in OnInfoPanelTap.
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback += OnInfoPanelTap;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
		}
		else
		{
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
			if (OnPanelClosed != null)
			{
				OnPanelClosed();
			}
		}
	}

	/// <summary>
	/// Closes a result panel: removes its own tap handler, turns the overlay off, raises
	/// OnPanelClosed, then hides the panel.
	/// </summary>
	private void OnInfoPanelTap()
	{
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback -= OnInfoPanelTap;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
		if (OnPanelClosed != null)
		{
			OnPanelClosed();
		}
		infoPanel.SafePopWithParameters(false, string.Empty, string.Empty, default(Vector2));
	}

	#endregion

}
