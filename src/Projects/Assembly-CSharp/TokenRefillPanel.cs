/*
 * A popup offering a token refill for a booster. Premium boosters are refilled by a store purchase
 * priced from store metadata, and others by a rewarded video. PopUpWithBooster works as a toggle:
 * it opens the panel scaled up at the booster button, closes it when called again for the same
 * booster, and for a different booster closes and then reopens itself. The shared pop flag tracks
 * whether the panel is open. While a purchase or video runs, the screen locker blocks input until
 * the store or ad callbacks release it. InitializePanel must run first, since it caches the
 * transform and helpers and subscribes to those callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class TokenRefillPanel : Panel
{
	public override BoosterBase CurrentBooster { get; set; }

	/// <summary>
	/// Leaves the panel hidden at zero scale and inactive. It fetches the info panel and screen
	/// locker from TutorialHolder, initializes both, and hooks the store and ad callbacks.
	/// </summary>
	public override void InitializePanel()
	{
		this.refillText = new DynamicLocalizedText("refill", null);
		this.watchVideoText = new DynamicLocalizedText("watchvideo", null);
		this.tm = base.GetComponent<RectTransform>();
		this.tm.localScale = Vector2.zero;
		base.gameObject.SetActive(false);
		this.infoPanel = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
		this.infoPanel.Initialize();
		this.screenLocker = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<ScreenLocker>("ScreenLocker");
		this.screenLocker.Initialize();
		GenericSingletonMonoBehaviour<Store>.Instance.OnPurchaseProcessEnded += this.OnPurchaseProcessEnded;
		GenericSingletonMonoBehaviour<AdController>.Instance.OnRewardedVideoClosed += this.OnRewardVideoClosed;
	}

	/// <summary>
	/// Returns at once while the screen locker is locked, leaving the panel open during a purchase
	/// or video. Otherwise it hides any info message, stops a running open tween, unhooks overlay
	/// clicks and turns off overlay darkening.
	/// </summary>
	public override void CloseImmediately()
	{
		if (this.screenLocker.Lock)
		{
			return;
		}
		if (this.infoPanel.Open)
		{
			this.infoPanel.SafePopWithParameters(false, string.Empty, string.Empty, default(Vector2), null, false);
		}
		if (this.openingTween != null && this.openingTween.isRunning())
		{
			this.openingTween.stop(true, false);
		}
		this.pop = false;
		this.tm.localScale = Vector2.zero;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack -= this.OnButtonPressed;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
		base.gameObject.SetActive(false);
		UIEventController.TriggerBoosterHighlight(false);
	}

	public override void PopUpWithBooster(BoosterBase boosterButton)
	{
		if (!this.pop)
		{
			AudioManager.TriggerSfx("Button_Tap");
			base.gameObject.SetActive(true);
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
			// Overlay clicks go to OnButtonPressed while the panel is open; each close path
			// removes this handler again.
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack += this.OnButtonPressed;
			RectTransform boosterTransform = boosterButton.gameObject.GetComponent<RectTransform>();
			if (boosterTransform != null)
			{
				this.tm.position = boosterTransform.position;
			}
			else
			{
				this.tm.position = boosterButton.transform.position;
			}
			UIEventController.TriggerBoosterHighlight(true);
			this.tm.SetAsLastSibling();
			this.tm.localScale = Vector3.zero;
			this.openingTween = this.tm.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut);
			this.openingTween.start();
			this.pop = true;
			// CrossWinds puts the pivot on the left edge so the panel extends rightward from the
			// button. RainbowBonanza shifts the panel half a unit left. Each case also moves the
			// tail to match.
			if (boosterButton.booster == Booster.CrossWinds)
			{
				this.tm.pivot = new Vector2(0f, 0.5f);
				this.tail.anchoredPosition = new Vector2(-250.5f, 28.3f);
			}
			else if (boosterButton.booster == Booster.RainbowBonanza)
			{
				this.tm.position -= Vector3.right * 0.5f;
				this.tail.anchoredPosition = new Vector2(92.1f, 28.3f);
				this.tm.pivot = new Vector2(0.5f, 0.5f);
			}
			else
			{
				this.tail.anchoredPosition = new Vector2(40.2f, 28.3f);
				this.tm.pivot = new Vector2(0.5f, 0.5f);
			}
		}
		else if (this.pop && boosterButton == this.CurrentBooster)
		{
			if (this.openingTween != null && this.openingTween.isRunning())
			{
				this.openingTween.stop(true, false);
			}
			AudioManager.TriggerSfx("Panel_Closed");
			this.pop = false;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack -= this.OnButtonPressed;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
			base.gameObject.SetActive(false);
			UIEventController.TriggerBoosterHighlight(false);
			this.tm.localScale = Vector2.zero;
		}
		else if (this.pop && boosterButton != this.CurrentBooster)
		{
			if (this.openingTween != null && this.openingTween.isRunning())
			{
				this.openingTween.stop(true, false);
			}
			AudioManager.TriggerSfx("Panel_Closed");
			this.pop = false;
			this.tm.localScale = Vector3.one * 0.01f;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack -= this.OnButtonPressed;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
			base.gameObject.SetActive(false);
			UIEventController.TriggerBoosterHighlight(false);
			this.CurrentBooster = boosterButton;
			this.PopUpWithBooster(boosterButton);
		}
		// Runs on every path, so the content always matches the booster last passed in, even when
		// the panel has just closed.
		this.CurrentBooster = boosterButton;
		this.UpdateContent();
	}

	/// <summary>
	/// Write-only slide animation. True starts at x 2200 and slides to 0 over 0.3 s, hooking
	/// overlay clicks only when the slide completes. False unhooks at once and slides out to x
	/// -2200.
	/// </summary>
	private bool InternalPop
	{
		set
		{
			if (value)
			{
				this.tm.anchoredPosition = Vector2.right * 2200f;
				this.tm.ZKanchoredPositionTo(Vector2.zero, 0.3f).setEaseType(EaseType.QuadIn).setCompletionHandler(delegate(ITween<Vector2> val)
				{
					GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack += this.OnButtonPressed;
				}).start();
			}
			else
			{
				GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack -= this.OnButtonPressed;
				this.tm.ZKanchoredPositionTo(-Vector2.right * 2200f, 0.3f).setEaseType(EaseType.QuadOut).setCompletionHandler(delegate(ITween<Vector2> val)
				{
				}).start();
			}
		}
	}

	/// <summary>
	/// Swaps the visuals for CurrentBooster: gold objects for premium boosters and wood objects
	/// otherwise, the big booster sprite on every icon, and only the matching animation active.
	/// Both name texts are set to the booster name.
	/// </summary>
	private void UpdateContent()
	{
		this.goldList.ForEach(delegate(GameObject item)
		{
			item.SetActive(this.CurrentBooster.IsPremium);
		});
		this.woodList.ForEach(delegate(GameObject item)
		{
			item.SetActive(!this.CurrentBooster.IsPremium);
		});
		this.iconImages.ForEach(delegate(Image item)
		{
			item.sprite = GenericSingletonMonoBehaviour<BoosterHandler>.Instance.GetBigActiveSprite(this.CurrentBooster.booster);
		});
		if (this.CurrentBooster.IsPremium)
		{
			// The price text joins the ISO currency code and the localized price, for example
			// "USD" and 0.99 give "USD 0.99". Without metadata it shows "-".
			ProductMetadata metaData = GenericSingletonMonoBehaviour<Store>.Instance.GetMetaData(GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterTokenRefillStoreID(this.CurrentBooster.booster));
			if (metaData != null)
			{
				this.actionText.ForEach(delegate(Text item)
				{
					item.text = metaData.isoCurrencyCode + " " + metaData.localizedPrice.ToString();
				});
			}
			else
			{
				this.actionText.ForEach(delegate(Text item)
				{
					item.text = "-";
				});
			}
			this.spaceGo.SetActive(false);
		}
		else
		{
			this.actionText.ForEach(delegate(Text item)
			{
				item.text = this.watchVideoText.Text;
			});
			// spaceGo is shown only in the video variant.
			this.spaceGo.SetActive(true);
		}
		this.refillButtonText.ForEach(delegate(TextMeshProUGUI item)
		{
			item.text = this.refillText.Text;
		});
		this.anims.ForEach(delegate(Anim item)
		{
			item.go.SetActive(item.booster == this.CurrentBooster.booster);
		});
		this.goldName.text = BoosterNameParameters.GetBoosterName(this.CurrentBooster.booster);
		this.woodName.text = BoosterNameParameters.GetBoosterName(this.CurrentBooster.booster);
	}

	/// <summary>
	/// Premium boosters start a store purchase and others a rewarded video. Whichever starts locks
	/// and darkens the screen until its callback arrives.
	/// </summary>
	public void OnVideoRequested()
	{
		AudioManager.TriggerSfx("Call_To_Action_Button_Tap");
		bool started = false;
		if (this.CurrentBooster.IsPremium)
		{
			if (GenericSingletonMonoBehaviour<Store>.Instance.PurchaseItem(GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterTokenRefillStoreID(this.CurrentBooster.booster)))
			{
				started = true;
				this.screenLocker.Lock = true;
				this.screenLocker.Darken = true;
			}
		}
		else if (GenericSingletonMonoBehaviour<AdController>.Instance.ShowRewardedVideo())
		{
			SessionEventController.TriggerGameIdle(false);
			started = true;
			this.screenLocker.Lock = true;
			this.screenLocker.Darken = true;
		}
		// If neither started, the same-booster call closes an open panel. After 0.35 s an error
		// message is shown with overlay tap and darkening enabled, to be dismissed by
		// OnInfoPanelTap.
		if (!started)
		{
			this.PopUpWithBooster(this.CurrentBooster);
			TimerUtility.Instance.RegisterTimer(0.35f, CountdownScope.Game, delegate(string param)
			{
				this.infoPanel.SafePopWithParameters(true, "cannotserveadsheader", "cannotserveadstext", Vector2.zero, null, false);
				GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback += this.OnInfoPanelTap;
				GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
				GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
			}, null);
		}
	}

	/// <summary>
	/// Unlocks on every close of a rewarded video, whatever its outcome.
	/// </summary>
	private void OnRewardVideoClosed()
	{
		this.screenLocker.Lock = false;
		this.screenLocker.Darken = false;
	}

	/// <summary>
	/// Waits frame by frame until the panel is no longer popped, then runs act once.
	/// </summary>
	private IEnumerator ClosingRoutine(Action act)
	{
		while (this.pop)
		{
			yield return null;
		}
		act();
		yield break;
	}

	/// <summary>
	/// Unsubscribes itself first, so one tap dismisses one message and later taps do nothing here.
	/// </summary>
	private void OnInfoPanelTap()
	{
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback -= this.OnInfoPanelTap;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
		this.infoPanel.SafePopWithParameters(false, string.Empty, string.Empty, default(Vector2), null, false);
	}

	public void OnCloseButtonPressed()
	{
		this.PopUpWithBooster(this.CurrentBooster);
	}

	/// <summary>
	/// Ignored when the panel is not open. Otherwise it unlocks the screen and closes the panel
	/// through the same-booster toggle. Any failure except a user cancel also shows the error
	/// message.
	/// </summary>
	private void OnPurchaseProcessEnded(bool success, PurchaseFailureReason reason)
	{
		if (!this.pop)
		{
			return;
		}
		this.screenLocker.Lock = false;
		this.screenLocker.Darken = false;
		this.PopUpWithBooster(this.CurrentBooster);
		if (!success && reason != PurchaseFailureReason.UserCancelled)
		{
			this.infoPanel.SafePopWithParameters(true, "cannotserveadsheader", "cannotserveadstext", Vector2.zero, null, false);
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback += this.OnInfoPanelTap;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
			GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
		}
	}

	/// <summary>
	/// Taken from TutorialHolder in InitializePanel rather than set in the inspector; the same
	/// applies to screenLocker.
	/// </summary>
	private InfoPanel infoPanel;

	[SerializeField]
	private List<GameObject> woodList;

	[SerializeField]
	private List<GameObject> goldList;

	[SerializeField]
	private List<TextMeshProUGUI> refillButtonText = new List<TextMeshProUGUI>();

	[SerializeField]
	private List<Text> actionText = new List<Text>();

	[SerializeField]
	private List<Image> iconImages = new List<Image>();

	[SerializeField]
	private List<Anim> anims = new List<Anim>();

	[SerializeField]
	private Text woodName;

	[SerializeField]
	private Text goldName;

	[SerializeField]
	private GameObject spaceGo;

	[SerializeField]
	private RectTransform tail;

	private ScreenLocker screenLocker;

	private DynamicLocalizedText refillText;

	private DynamicLocalizedText watchVideoText;

	/// <summary>
	/// Kept so every close path can stop a still-running open scale tween before hiding the panel.
	/// </summary>
	private ITween<Vector3> openingTween;
}
