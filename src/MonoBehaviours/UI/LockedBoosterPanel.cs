/*
 * Shows a popup for a locked booster with its icon, name, unlock score, description and store
 * price, and offers to buy it. PopUpWithBooster toggles the popup open or closed at the tapped
 * booster button, or moves it to another booster. UpdateContent then fills in the content and
 * places the tail for that booster. A purchase locks and darkens the screen until the Store
 * reports an outcome through OnPurchaseProcessEnded. A purchase that cannot start, or fails for
 * any reason other than a user cancel, closes the popup and shows an info panel that is dismissed
 * by tapping.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Prime31.ZestKit;
using TMPro;

public class LockedBoosterPanel : Panel
{
    public override BoosterBase CurrentBooster
    {
        get;
        set;
    }

    [SerializeField]
    private List<Anim> anims = new List<Anim>();

    [SerializeField]
    private TextMeshProUGUI unlockDescription;

    [SerializeField]
    private Text boosterDescription;

    [SerializeField]
    private RectTransform tail;

    [SerializeField]
    private Text purchaseButtonText;

    [SerializeField]
    private TextMeshProUGUI unlockText;

    [SerializeField]
    private GameObject wood;

    [SerializeField]
    private GameObject gold;

    [SerializeField]
    private Text woodName;

    [SerializeField]
    private Text goldName;

    [SerializeField]
    private GameObject spaceGo;

    [SerializeField]
    private List<Image> iconImages = new List<Image>();

    private ScreenLocker screenLocker;

    private DynamicLocalizedText unlocksAtText;

    private DynamicLocalizedText pointsText;

    private DynamicLocalizedText unlockNowText;

    private InfoPanel infoPanel;

    /// <summary>
    /// Kept so every close path can stop a scale-up that is still running.
    /// </summary>
    private ITween<Vector3> openingTween;

    /// <summary>
    /// Must run before any other method, because it sets tm, screenLocker and infoPanel and
    /// subscribes to the Store's purchase-ended event. The panel starts almost zero-scaled and
    /// inactive.
    /// </summary>
    public override void InitializePanel()
    {
        tm = GetComponent<RectTransform>();
        tm.localScale = Vector3.one * .001f;
        gameObject.SetActive(false);
        screenLocker = TutorialHolder.Instance.GetUIItem<ScreenLocker>("ScreenLocker");
        screenLocker.Initialize();
        Store.Instance.OnPurchaseProcessEnded += OnPurchaseProcessEnded;
        this.unlocksAtText = new DynamicLocalizedText("unlocksat");
        this.unlockNowText = new DynamicLocalizedText("unlocknow");
        this.pointsText = new DynamicLocalizedText("points");
        infoPanel = TutorialHolder.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
        infoPanel.Initialize();
        
    }

    /// <summary>
    /// Closes without a sound or animation. It also removes the overlay click hook added on open,
    /// so later clicks do not reopen the panel.
    /// </summary>
    public override void CloseImmediately()
    {
        if (infoPanel.Open)
        {
            infoPanel.SafePopWithParameters(false, string.Empty, string.Empty, Vector2.zero);
        }
        if (openingTween != null && openingTween.isRunning())
        {
            openingTween.stop(true);
        }
        pop = false;
        tm.localScale = Vector3.one * .01f;
        OverlayManager.Instance.ClickCallBack -= OnButtonPressed;
        OverlayManager.Instance.ClickEnabled = false;
        gameObject.SetActive(false);
        UIEventController.TriggerBoosterHighlight(false);
    }

    /// <summary>
    /// Three cases. If the panel is closed, it opens at the button. If it is open for the same
    /// booster, it closes. If it is open for a different booster, it closes and calls itself again
    /// to reopen at the new button. CurrentBooster is set and the content refreshed after every
    /// case.
    /// </summary>
    public override void PopUpWithBooster(BoosterBase boosterButton)
    {
        if (!pop)
        {
            gameObject.SetActive(true);
            OverlayManager.Instance.ClickEnabled = true;
            OverlayManager.Instance.ClickCallBack += OnButtonPressed;
            // Falls back to the plain transform position when the booster has no RectTransform.
            RectTransform comingBackTransform = boosterButton.gameObject.GetComponent<RectTransform>();
            if (comingBackTransform != null)
            {
                tm.position = comingBackTransform.position;
            }
            else
            {
                tm.position = boosterButton.transform.position;
            }
            AudioManager.TriggerSfx("Button_Tap");
            UIEventController.TriggerBoosterHighlight(true);
            // Moving the panel last among its siblings draws it over the other UI.
            tm.SetAsLastSibling();
            tm.localScale = Vector3.zero;
            pop = true;
            // Grows from zero to full size over 0.3 s with a BackOut overshoot.
            openingTween = tm.ZKlocalScaleTo(Vector3.one, .3f).setEaseType(EaseType.BackOut);
            openingTween.start();
            AnalyticsController.Instance.OnLockedBoosterTapped(boosterButton);
        }
        else if (pop && boosterButton == CurrentBooster)
        {
            if (openingTween != null && openingTween.isRunning())
            {
                openingTween.stop(true);
            }
            AudioManager.TriggerSfx("Panel_Closed");
            pop = false;
            OverlayManager.Instance.ClickCallBack -= OnButtonPressed;
            OverlayManager.Instance.ClickEnabled = false;
            gameObject.SetActive(false);
            UIEventController.TriggerBoosterHighlight(false);
            tm.localScale = Vector3.zero;
        }
        else if (pop && boosterButton != CurrentBooster)
        {
            if (openingTween != null && openingTween.isRunning())
            {
                openingTween.stop(true);
            }
            AudioManager.TriggerSfx("Panel_Closed");
            pop = false;
            tm.localScale = Vector3.one * .01f;
            OverlayManager.Instance.ClickCallBack -= OnButtonPressed;
            OverlayManager.Instance.ClickEnabled = false;
            gameObject.SetActive(false);
            UIEventController.TriggerBoosterHighlight(false);
            // CurrentBooster is set first, so the recursive call opens fresh through the closed
            // branch and refreshes the content. The outer call then refreshes it once more.
            CurrentBooster = boosterButton;
            PopUpWithBooster(boosterButton);
        }

        CurrentBooster = boosterButton;
        UpdateContent();
    }

    void UpdateContent()
    {
        // Every icon slot gets the same large active sprite for the booster.
        iconImages.ForEach(delegate (Image item)
        {
            item.sprite = BoosterHandler.Instance.GetBigActiveSprite(CurrentBooster.booster);
        });
        gold.SetActive(CurrentBooster.IsPremium);
        wood.SetActive(!CurrentBooster.IsPremium);
        goldName.gameObject.SetActive(CurrentBooster.IsPremium);
        woodName.gameObject.SetActive(!CurrentBooster.IsPremium);
        goldName.text = BoosterNameParameters.GetBoosterName(CurrentBooster.booster);
        woodName.text = BoosterNameParameters.GetBoosterName(CurrentBooster.booster);
        // For a 500-point unlock, Arabic puts the points word, then 500, then the unlocks-at
        // phrase. Every other language uses the unlocks-at phrase, then 500, then the points word.
        unlockDescription.text = (LocalizationManager.Instance.CurrentLanguage == SystemLanguage.Arabic) ? pointsText.Text + " " + BoosterParameterController.Instance.GetUnlockedScore(CurrentBooster.booster) + " " + unlocksAtText.Text : unlocksAtText.Text + " " + BoosterParameterController.Instance.GetUnlockedScore(CurrentBooster.booster) + " " + pointsText.Text;
        boosterDescription.text = BoosterNameParameters.GetBoosterText(CurrentBooster.booster);
        anims.ForEach(delegate (Anim item)
        {
            item.go.SetActive(item.booster == CurrentBooster.booster);
        });
        // Repositions on every refresh. This reads the booster's RectTransform directly.
        tm.position = CurrentBooster.gameObject.GetComponent<RectTransform>().position;
        // CrossWinds uses a left-edge pivot so the panel extends right of its button.
        // RainbowBonanza stays centred but shifts 0.5 world units left. Each case moves the tail
        // to match.
        if (CurrentBooster.booster == Booster.CrossWinds)
        {
            tm.pivot = new Vector2(0, .5f);
            tail.anchoredPosition = new Vector2(-250.5f, 29.6f);
            spaceGo.SetActive(true);
        }
        else if (CurrentBooster.booster == Booster.RainbowBonanza)
        {
            tm.pivot = new Vector2(.5f, .5f);
            tm.position -= Vector3.right * .5f;
            tail.anchoredPosition = new Vector2(92.1f, 29.6f);
            spaceGo.SetActive(false);
        }
        else
        {
            tm.pivot = new Vector2(.5f, .5f);
            tail.anchoredPosition = new Vector2(40.2f, 29.6f);
            spaceGo.SetActive(true);
        }
        ProductMetadata productMetaData = Store.Instance.GetMetaData(BoosterParameterController.Instance.GetBoosterStoreID(CurrentBooster.booster));
        if(productMetaData != null)
        {
            // Shows the ISO currency code and the localized price, for example "USD 0.99". It
            // shows "-" when the store has no metadata.
            purchaseButtonText.text = productMetaData.isoCurrencyCode + " " + productMetaData.localizedPrice.ToString();
        }
        else
        {
            purchaseButtonText.text = "-";
        }
        unlockText.text = this.unlockNowText.Text;
    }

    public void OnUnlockNowButtonPressed()
    {
        AudioManager.TriggerSfx("Call_To_Action_Button_Tap");
        AnalyticsController.Instance.OnUnLockNowBoosterTapped(CurrentBooster);
        bool purchased = false;
        // A started purchase locks and darkens the screen until OnPurchaseProcessEnded releases
        // it.
        if (Store.Instance.PurchaseItem(BoosterParameterController.Instance.GetBoosterStoreID(CurrentBooster.booster)))
        {
            purchased = true;
            screenLocker.Lock = true;
            screenLocker.Darken = true;
        }
        if (!purchased)
        {
            // While the panel is open this takes the same-booster branch and closes it. The error
            // panel follows 0.35 s later.
            PopUpWithBooster(CurrentBooster);
            TimerUtility.Instance.RegisterTimer(.35f, CountdownScope.Game, delegate(string param)
            {
                infoPanel.SafePopWithParameters(true, "cannotserveadsheader", "cannotserveadstext", Vector2.zero);
                OverlayManager.Instance.TapCallback += OnInfoPanelTap;
                OverlayManager.Instance.ClickEnabled = true;
                OverlayManager.Instance.DarkeningEnabled = true;
            });
        }
    }

    void OnInfoPanelTap()
    {
        // The handler unhooks itself so one tap dismisses the info panel once.
        OverlayManager.Instance.TapCallback -= OnInfoPanelTap;
        OverlayManager.Instance.DarkeningEnabled = false;
        OverlayManager.Instance.ClickEnabled = false;
        infoPanel.SafePopWithParameters(false, string.Empty, string.Empty, Vector2.zero);
    }

    void OnPurchaseProcessEnded(bool success, PurchaseFailureReason reason)
    {
        // Outcomes arriving while the panel is closed are ignored, which leaves any lock
        // untouched.
        if (!pop)
            return;

        screenLocker.Lock = false;
        screenLocker.Darken = false;
        // Closes the panel for any outcome. Only failures other than a user cancel show the error
        // info panel.
        PopUpWithBooster(CurrentBooster);
        if (!success && reason != PurchaseFailureReason.UserCancelled)
        {
            infoPanel.SafePopWithParameters(true, "cannotserveadsheader", "cannotserveadstext", Vector2.zero);
            OverlayManager.Instance.TapCallback += OnInfoPanelTap;
            OverlayManager.Instance.ClickEnabled = true;
            OverlayManager.Instance.DarkeningEnabled = true;
        }
    }
}
