/*
 * Shows one booster as a button, keeps that booster's lock, claim and token state in the player's
 * saved BoostersData dictionary, and runs the on-board targeting session when the booster is used.
 * CustomStart has to run first: it subscribes to the global UI and store events and loads the data
 * that the other handlers read. A click goes through the states in order: a locked booster opens
 * the unlock panel, an unlocked but unclaimed one is claimed, and a usable one starts a session.
 * The session highlights eligible cells, turns clicks on cells or the overlay into a raycast, and
 * the hit cell spends a token and raises the booster action. The clicked and canBeUsedAgain flags,
 * plus the static boosterInSession and the two shared tutorial panels, link these steps across
 * calls and across buttons.
 */
using Prime31.ZestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BoosterButton : BoosterBase, IPointerClickHandler
{
    /// <summary>
    /// The button's own highlight. It is switched on when a session opens and off when
    /// ResetHighlightsAndListeners closes it.
    /// </summary>
    [SerializeField]
    private BoosterHighlighted higlightItem;

    [SerializeField]
    private Text tokenText;

    [SerializeField]
    private Image icon;

    [SerializeField]
    private GameObject locked;

    [SerializeField]
    private GameObject unlockedImage;

    [SerializeField]
    private GameObject plusImage;

    [SerializeField]
    private ParticleSystem particles;

    /// <summary>
    /// Template that UpdateTokens clones once per token for the refill animation. Each clone goes
    /// under the template's parent and is destroyed when its animation ends.
    /// </summary>
    [SerializeField]
    private GameObject tokenSample;

    /// <summary>
    /// True while this button has a session open, so a second click closes it. Set back to false by
    /// OnBoosterDisabled and flipped again after a successful placement.
    /// </summary>
    private bool clicked;

    private bool claimIsInProgress;

    /// <summary>
    /// Shared gate for every way of starting or using the booster. A wind-direction-started event
    /// with false clears it; a placeable spawn or a selected wind direction sets it again.
    /// </summary>
    private bool canBeUsedAgain = true;

    /// <summary>
    /// Holds only the first, upward leg of the idle bounce, so a claim can stop it.
    /// </summary>
    private ITween<Vector3> tween;

    /// <summary>
    /// Set by OnBoosterLocked. While true, clicks are ignored and OnBoosterDisabled leaves an open
    /// session in place.
    /// </summary>
    private bool isLockedToUp;

    /// <summary>
    /// SpriteHighlightItem components added to piece objects during a session.
    /// ResetHighlightsAndListeners destroys each one and empties the list.
    /// </summary>
    private List<IHightlightable> highlightableList = new List<IHightlightable>();

    /// <summary>
    /// ClickListener components added to cell objects during a session. Each one forwards to
    /// OnItemClick until the reset removes it.
    /// </summary>
    private List<ClickListener> clickListeners = new List<ClickListener>();

    /// <summary>
    /// Static, so one info panel is created lazily and then reused by every booster button.
    /// </summary>
    private static TutorialUIElement infoPanel;

    private static TutorialUIElement arrowholder;

    /// <summary>
    /// Static booster of the last session opened by OnPointerDown on any button. OnEndDrag and
    /// OnItemClick use it to decide which session to close.
    /// </summary>
    public static Booster boosterInSession;

    /// <summary>
    /// Resting position recorded in CustomStart. The idle bounce starts from it and returns to it,
    /// so repeated bounces don't drift.
    /// </summary>
    private Vector3 firstPos;

    /// <summary>
    /// While true, UpdateBooster leaves the token label alone. This lets the refill animation count
    /// the label up from 1 instead of jumping straight to the final count.
    /// </summary>
    private bool tokenRefillIsInProgress;

    [SerializeField]
    public HorizontalLayoutGroup layout;

    /// <summary>
    /// Sets the alpha of every active child Graphic to 0 or 1. When unhiding, UpdateBooster runs
    /// afterwards to restore the dimmed alphas (0.25 and 0.5) that the blanket value of 1
    /// overwrote.
    /// </summary>
    public override bool Hide
    {
        set
        {
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                Color color = graphic.color;
                color.a = (value ? 0 : 1);
                graphic.color = color;
            }
            if (!value)
            {
                UpdateBooster();
            }
        }
    }

    /// <summary>
    /// The UIEventController subscriptions made here are removed in OnDestroy, not OnDisable. That
    /// way they keep working while OnBoosterActivated(false) has the button deactivated.
    /// </summary>
    public void CustomStart()
    {
        if (booster == Booster.RainbowBonanza)
        {
            IsPremium = true;
        }
        else
        {
            IsPremium = false;
        }
        UIEventController.OnBoosterRewarded += OnBoostersRewarded;
        UIEventController.OnBoosterRewardedWithRemovedAds += OnBoosterRewardedWithRemovedAds;
        UIEventController.OnBoosterActivated += OnBoosterActivated;
        UIEventController.OnBoosterRestored += OnBoosterRestored;
        GenericSingletonMonoBehaviour<Store>.Instance.OnItemRestored += OnBoosterRestored;
        GenericSingletonMonoBehaviour<Store>.Instance.OnPurchaseCompleted += OnPurchaseCompleted;
        UIEventController.OnScoreUpdated += OnScoreUpdated;
        UIEventController.IsBoosterUnlocked += IsBoosterLocked;
        firstPos = GetComponent<RectTransform>().position;
        // While the tutorial is enabled and its index is 3 or lower, the button stays inactive;
        // otherwise it is shown.
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex <= 3 && GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled)
        {
            OnBoosterActivated(false);
        }
        else
        {
            OnBoosterActivated(true);
        }
        // An event handler that ran earlier may already have loaded the data lazily, so it is
        // loaded only when still missing.
        if (thisBoosterData == null)
        {
            InitializedBoosterData();
        }
    }

    /// <summary>
    /// Waits 60 frames, then turns off the layout group so tweens can move the button without the
    /// layout snapping it back. If the booster is unlocked but not yet claimed, it switches to the
    /// unlocked look and starts the idle bounce. This relies on thisBoosterData being loaded by
    /// then.
    /// </summary>
    private void Start()
    {
        StartCoroutine(DoAfterFrame(60, delegate
        {
            layout.enabled = false;
            if (!thisBoosterData.claimed && thisBoosterData.unlocked)
            {
                locked.SetActive(false);
                unlockedImage.SetActive(true);
                StartUnlockedIdle();
            }
        }));
    }

    /// <summary>
    /// Each yield waits one frame, so a count of 60 runs the action roughly 60 frames later. A
    /// count of 0 runs it as soon as the coroutine starts.
    /// </summary>
    private IEnumerator DoAfterFrame(int frame, Action act)
    {
        for (int i = 0; i < frame; i++)
        {
            yield return null;
        }
        act();
    }

    /// <summary>
    /// Reward for removing ads. Each non-premium booster that is unlocked and not yet purchased
    /// once gains 3 tokens, for example 1 becomes 4. The data is not saved here.
    /// </summary>
    private void OnBoosterRewardedWithRemovedAds()
    {
        if (!IsPremium && thisBoosterData.unlocked && !thisBoosterData.purchasedOnce)
        {
            thisBoosterData.token += 3;
            UpdateBooster();
        }
    }

    /// <summary>
    /// Deactivating the object also fires OnDisable, which drops the session-time subscriptions
    /// made in OnEnable.
    /// </summary>
    private void OnBoosterActivated(bool value)
    {
        base.gameObject.SetActive(value);
    }

    /// <summary>
    /// Restoring this booster's store purchase unlocks and claims it in one step, with no claim
    /// animation. It also ends every tutorial and saves the data.
    /// </summary>
    private void OnBoosterRestored(string storeID)
    {
        if (thisBoosterData == null)
        {
            InitializedBoosterData();
        }
        if (storeID == GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterStoreID(booster) && !thisBoosterData.unlocked)
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled = false;
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 6;
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RainbowTutorialEnabled = false;
            GenericSingletonMonoBehaviour<TutorialManager>.Instance.ClearTutorial();
            if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex <= 3 && GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled)
            {
                UIEventController.TriggerBoosterActivated(value: false);
            }
            else
            {
                UIEventController.TriggerBoosterActivated(value: true);
            }
            // The booster is marked claimed before UpdateBooster so that it renders the full,
            // usable look at once.
            thisBoosterData.unlocked = true;
            thisBoosterData.token = GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(booster);
            thisBoosterData.claimed = true;
            UpdateBooster();
            thisBoosterData.restored = true;
            thisBoosterData.unlockedWithpurchase = true;
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterUnlocked(this);
            Dictionary<Booster, BoosterData> boostersData = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoostersData;
            boostersData[booster] = thisBoosterData;
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();
        }
    }

    /// <summary>
    /// Each booster has two store IDs. The unlock purchase unlocks the booster but leaves it
    /// unclaimed, so the claim visuals start and the player still has to click to claim. The
    /// token-refill purchase runs the same refill as a reward.
    /// </summary>
    private void OnPurchaseCompleted(string storeID)
    {
        if (storeID == GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterStoreID(booster) && !thisBoosterData.unlocked)
        {
            thisBoosterData.unlocked = true;
            thisBoosterData.token = GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(booster);
            UIEventController.TriggerBoosterAvailableToClaim(booster);
            StartClaimingProcess();
            thisBoosterData.restored = false;
            thisBoosterData.unlockedWithpurchase = true;
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterUnlocked(this);
            Dictionary<Booster, BoosterData> boostersData = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoostersData;
            boostersData[booster] = thisBoosterData;
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();
        }
        else if (storeID == GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterTokenRefillStoreID(booster))
        {
            OnBoostersRewarded(booster);
            Dictionary<Booster, BoosterData> boostersData = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoostersData;
            boostersData[booster] = thisBoosterData;
        }
    }

    /// <summary>
    /// Loads this booster's entry from saved data. A missing entry becomes a locked BoosterData
    /// with the default token count from BoosterParameterController and is put into the dictionary
    /// without saving. The label and visuals are then refreshed from it.
    /// </summary>
    private void InitializedBoosterData()
    {
        Dictionary<Booster, BoosterData> boostersData = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoostersData;
        if (!boostersData.ContainsKey(booster))
        {
            if (booster == Booster.CrossWinds)
            {
                thisBoosterData = new BoosterData(unlocked: false, GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(booster));
            }
            else
            {
                thisBoosterData = new BoosterData(unlocked: false, GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(booster));
            }
            boostersData[booster] = thisBoosterData;
        }
        else
        {
            thisBoosterData = boostersData[booster];
        }
        tokenText.text = thisBoosterData.token.ToString();
        UpdateBooster();
    }

    /// <summary>
    /// Applies one of four looks. Locked or unclaimed: lock shown, icon at 0.25 alpha, token
    /// counter hidden. Tokens left: everything at full alpha. No tokens and PurchasedOnce: all
    /// images at half alpha. No tokens otherwise: the plus image shown and the icon dimmed.
    /// </summary>
    private void UpdateBooster()
    {
        if (!thisBoosterData.unlocked || !thisBoosterData.claimed)
        {
            locked.SetActive(true);
            plusImage.SetActive(false);
            Color color = icon.color;
            color.a = 0.25f;
            icon.color = color;
            tokenText.transform.parent.gameObject.SetActive(false);
            unlockedImage.SetActive(false);
            return;
        }
        Color color2 = icon.color;
        color2.a = 1f;
        icon.color = color2;
        unlockedImage.SetActive(false);
        tokenText.transform.parent.gameObject.SetActive(true);
        tokenText.gameObject.SetActive(true);
        if (!tokenRefillIsInProgress)
        {
            tokenText.text = thisBoosterData.token.ToString();
        }
        locked.SetActive(false);
        // Any nonzero count counts as available here; only exactly 0 falls through to the
        // out-of-tokens looks.
        if (thisBoosterData.token != 0)
        {
            plusImage.SetActive(false);
            DisableBooster = false;
        }
        else if (thisBoosterData.PurchasedOnce(this))
        {
            plusImage.SetActive(false);
            locked.SetActive(false);
            DisableBooster = true;
        }
        else
        {
            plusImage.SetActive(true);
            DisableBooster = false;
            // This dimming is applied after DisableBooster, which has just set the active child
            // images back to alpha 1.
            Color color3 = icon.color;
            color3.a = 0.25f;
            icon.color = color3;
        }
    }

    /// <summary>
    /// Write-only. It sets every active child Image to alpha 0.5 when true and 1 when false, which
    /// overwrites alphas set earlier.
    /// </summary>
    private bool DisableBooster
    {
        set
        {
            foreach (Image image in GetComponentsInChildren<Image>())
            {
                Color color = image.color;
                color.a = (value ? 0.5f : 1f);
                image.color = color;
            }
        }
    }

    /// <summary>
    /// Refills to the default token count instead of adding to it, for example 0 with a default of
    /// 3 becomes 3. Refreshing with tokenRefillIsInProgress set keeps the old number on the label;
    /// UpdateTokens then animates it up to the new count.
    /// </summary>
    private void OnBoostersRewarded(Booster booster)
    {
        if (booster == this.booster)
        {
            thisBoosterData.token = GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(booster);
            thisBoosterData.purchasedOnce = true;
            tokenRefillIsInProgress = true;
            UpdateBooster();
            tokenRefillIsInProgress = false;
            UpdateTokens();
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterRefilled(this);
            Dictionary<Booster, BoosterData> boostersData = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoostersData;
            boostersData[booster] = thisBoosterData;
        }
    }

    /// <summary>
    /// Spawns one flying token per token. Tracing 3 tokens for token 0: it pops in by 0.3s, waits
    /// 0.9s, and flies for 0.3s, arriving at 1.5s. The button swells to min(1.5, 1 + (i + 1) *
    /// 0.3), which is 1.3 for i = 0 and capped at 1.5 from i = 1. At 1.6s the label shows 1, and
    /// the button shrinks back before the clone is destroyed.
    /// </summary>
    private void UpdateTokens()
    {
        RectTransform buttonTransform = GetComponent<RectTransform>();
        for (int i = 0; i < thisBoosterData.token; i++)
        {
            GameObject go = UnityEngine.Object.Instantiate(tokenSample, tokenSample.transform.parent);
            Image holderImage = go.GetComponent<Image>();
            holderImage.sprite = GenericSingletonMonoBehaviour<BoosterHandler>.Instance.GetActiveHolderSprite(booster);
            Image iconImage = go.transform.GetChild(0).GetComponent<Image>();
            iconImage.sprite = GenericSingletonMonoBehaviour<BoosterHandler>.Instance.GetActiveSprite(booster);
            go.SetActive(true);
            RectTransform tokenTransform = go.GetComponent<RectTransform>();
            tokenTransform.position = buttonTransform.position;
            // After the clone is moved to the button's world position, its x is zeroed. The clone
            // therefore starts horizontally centered in its parent, then 1600 units up with a
            // random offset of up to 200.
            tokenTransform.anchoredPosition = new Vector2(0f, tokenTransform.anchoredPosition.y);
            tokenTransform.anchoredPosition += Vector2.up * 1600f + UnityEngine.Random.insideUnitCircle * 200f;
            tokenTransform.SetAsFirstSibling();
            tokenTransform.localScale = Vector3.zero;
            // The count is copied per iteration so each completion handler writes its own number
            // (1, 2, 3…) rather than the loop's final value.
            int tokenCount = i + 1;
            ITween<Vector3> moveTween = tokenTransform.ZKpositionTo(buttonTransform.position, 0.3f).setDelay(thisBoosterData.token * 0.3f);
            ITween<Vector3> fillTween2 = buttonTransform.ZKlocalScaleTo(Vector3.one, 0.2f).setEaseType(EaseType.QuadOut).setCompletionHandler(delegate
            {
                UnityEngine.Object.Destroy(go);
            });
            ITween<Vector3> fillTween = buttonTransform.ZKlocalScaleTo(Vector3.one * Mathf.Min(1.5f, 1f + (1 + i) * 0.3f), 0.2f).setEaseType(EaseType.QuadIn).setCompletionHandler(delegate
            {
                tokenText.text = tokenCount.ToString();
                fillTween2.start();
            })
                .setDelay(thisBoosterData.token * 0.3f + 0.2f);
            TimerUtility.Instance.RegisterTimer(i * 0.3f + 1.5f, CountdownScope.Game, delegate
            {
                AudioManager.TriggerSfx("Booster_Token_Flies_And_Joins");
            });
            TimerUtility.Instance.RegisterTimer(i * 0.3f, CountdownScope.Game, delegate
            {
                AudioManager.TriggerSfx("Booster_Token_Appear");
            });
            tokenTransform.ZKlocalScaleTo(Vector3.one, 0.3f).setEaseType(EaseType.BackOut)
                .setDelay(i * 0.3f)
                .setCompletionHandler(param =>
                {
                    moveTween.start();
                    fillTween.start();
                })
                .start();
        }
    }

    /// <summary>
    /// These handlers matter only while the button is active and are removed again in OnDisable.
    /// </summary>
    private void OnEnable()
    {
        UIEventController.OnStartNewGame += OnStartNewGame;
        UIEventController.OnBoosterLocked += OnBoosterLocked;
        UIEventController.OnBoosterDisabled += OnBoosterDisabled;
        UIEventController.OnBoosterHighlighted += OnBoosterHighlighted;
        UIEventController.OnSpecificBoosterHighlighted += OnThisBoosterHighlighted;
        SessionEventController.OnPlaceableSpawn += OnPlaceableSpawn;
        SessionEventController.OnWindDirectionSelected += OnWindDirectionSelected;
        SessionEventController.OnWindDirectionStarted += OnWindDirectionStarted;
    }

    /// <summary>
    /// Registered as the IsBoosterUnlocked handler. It returns true only when the query is for this
    /// button's booster and that booster is unlocked; any other booster gives false.
    /// </summary>
    private bool IsBoosterLocked(Booster booster)
    {
        if (thisBoosterData == null)
        {
            InitializedBoosterData();
        }
        return booster == this.booster && thisBoosterData.unlocked;
    }

    /// <summary>
    /// Unlocks only once, the first time the score reaches this booster's threshold. With a
    /// threshold of 500, a score of 499 does nothing and 500 unlocks it; later scores skip because
    /// the booster is already unlocked. The booster starts unclaimed with the default tokens, and
    /// the data is saved.
    /// </summary>
    private void OnScoreUpdated(int score)
    {
        if (thisBoosterData == null)
        {
            InitializedBoosterData();
        }
        if (score >= GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetUnlockedScore(booster) && !thisBoosterData.unlocked)
        {
            thisBoosterData.unlocked = true;
            thisBoosterData.token = GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(booster);
            UIEventController.TriggerBoosterAvailableToClaim(booster);
            StartClaimingProcess();
            thisBoosterData.restored = false;
            thisBoosterData.unlockedWithpurchase = false;
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterUnlocked(this);
            Dictionary<Booster, BoosterData> boostersData = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoostersData;
            boostersData[booster] = thisBoosterData;
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();
        }
    }

    /// <summary>
    /// Closes this button's session. It is also called with boosterInSession, so it acts only when
    /// the active session belongs to this booster.
    /// </summary>
    private void OnBoosterDisabled(Booster booster)
    {
        if (this.booster == booster && !isLockedToUp)
        {
            clicked = false;
            AudioManager.TriggerSfx("Button_Tap");
            ResetHighlightsAndListeners();
        }
    }

    private void OnBoosterLocked(Booster booster, bool islocked)
    {
        if (this.booster == booster)
        {
            isLockedToUp = islocked;
        }
    }

    private void OnThisBoosterHighlighted(bool value, Booster booster)
    {
        if (this.booster == booster)
        {
            OnBoosterHighlighted(value);
        }
    }

    /// <summary>
    /// Public and subscribed to OnBoosterHighlighted for all buttons. True adds the button to
    /// HighlightManager; false resets its UIHighlightItem.
    /// </summary>
    public void OnBoosterHighlighted(bool value)
    {
        if (value)
        {
            GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(GetComponent<UIHighlightItem>());
        }
        else
        {
            ((IHightlightable)GetComponent<UIHighlightItem>()).Reset();
        }
    }

    private void OnDisable()
    {
        UIEventController.OnBoosterLocked -= OnBoosterLocked;
        UIEventController.OnBoosterDisabled -= OnBoosterDisabled;
        UIEventController.OnBoosterHighlighted -= OnBoosterHighlighted;
        UIEventController.OnStartNewGame -= OnStartNewGame;
        SessionEventController.OnPlaceableSpawn -= OnPlaceableSpawn;
        SessionEventController.OnWindDirectionSelected -= OnWindDirectionSelected;
        SessionEventController.OnWindDirectionStarted -= OnWindDirectionStarted;
        UIEventController.OnSpecificBoosterHighlighted -= OnThisBoosterHighlighted;
    }

    private void OnDestroy()
    {
        UIEventController.OnBoosterRewarded -= OnBoostersRewarded;
        UIEventController.OnBoosterRewardedWithRemovedAds -= OnBoosterRewardedWithRemovedAds;
        UIEventController.OnBoosterActivated -= OnBoosterActivated;
        UIEventController.OnBoosterRestored -= OnBoosterRestored;
        UIEventController.OnScoreUpdated -= OnScoreUpdated;
        UIEventController.IsBoosterUnlocked -= IsBoosterLocked;
    }

    /// <summary>
    /// With no saved board this is a fresh game, so tokens go back to the default and purchasedOnce
    /// is cleared; a resumed board keeps its count. An unlocked but unclaimed booster skips the
    /// refresh, because UpdateBooster would replace its ready-to-claim look with the locked look.
    /// </summary>
    private void OnStartNewGame()
    {
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState == null)
        {
            thisBoosterData.purchasedOnce = false;
            thisBoosterData.token = GenericSingletonMonoBehaviour<BoosterParameterController>.Instance.GetBoosterToken(booster);
        }
        tokenText.text = thisBoosterData.token.ToString();
        if (!thisBoosterData.unlocked || thisBoosterData.claimed)
        {
            UpdateBooster();
        }
    }

    /// <summary>
    /// Non-draggable boosters act on release without a target cell, and CrossWinds then reports
    /// that choosing a wind direction has started. OnEndDrag always runs afterwards to handle a
    /// release over a cell.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        if (!IsBoosterDraggable(booster) && thisBoosterData.IsUsable && canBeUsedAgain)
        {
            DrainSectionsBoosterPoint();
            SessionEventController.TriggerBoosterAction(booster, null);
            if (booster == Booster.CrossWinds)
            {
                SessionEventController.TriggerWindDirectionStarted(value: false);
            }
            else if (booster == Booster.StillWinds)
            {
                canBeUsedAgain = false;
            }
        }
        OnEndDrag(eventData);
    }

    /// <summary>
    /// Collects the cells the booster may target and opens a session for them. CrossWinds matches
    /// none of the cases, so it highlights no cells and relies on the arrow holder added in
    /// HighlightCells.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (thisBoosterData.IsUsable && canBeUsedAgain)
        {
            AudioManager.TriggerSfx("Activate_Booster");
            List<BoardCellController> list = new List<BoardCellController>();
            if (booster == Booster.Lightning)
            {
                list = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetControllers((BoardCell boardcell) => boardcell.GetTopmostPiece() != null);
            }
            else if (booster == Booster.RainbowBonanza || booster == Booster.MulticolorPiece)
            {
                list = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetControllers((BoardCell boardcell) => boardcell.GetTopmostPiece() != null && boardcell.GetTopmostPiece().PieceColor != PieceColor.Multicolor);
            }
            else if (booster == Booster.WhirlWind)
            {
                list = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetControllers((BoardCell boardcell) => boardcell.IsFull);
            }
            else if (booster == Booster.StillWinds)
            {
                list = GenericSingletonMonoBehaviour<BoardManager>.Instance.GetControllers((BoardCell boardcell) => boardcell.IsFull && !boardcell.Locked);
            }
            // Recorded before the session event so that the listeners and later clicks can tell
            // which booster is active.
            boosterInSession = booster;
            UIEventController.TriggerBoosterSessionStarted(booster, value: true);
            HighlightCells(list);
        }
    }

    /// <summary>
    /// Darkens the overlay to 0.85 and adds a SpriteHighlightItem to each lower and upper piece. It
    /// also adds a ClickListener to each eligible cell that routes to OnItemClick. Overlay clicks
    /// go to the same handler, so a tap anywhere ends or resolves the session. Each call adds new
    /// components, so every call must be matched by one ResetHighlightsAndListeners.
    /// </summary>
    private void HighlightCells(List<BoardCellController> list)
    {
        higlightItem.Highlight = true;
        higlightItem.AnimEnabled = true;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.85f;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
        foreach (BoardCellController item in list)
        {
            item.HideShadow();
            if (item.BoardCell.LowerPiece != null)
            {
                PieceController pieceController = SessionEventController.TriggerGetPieceController(item.BoardCell.LowerPiece);
                SpriteHighlightItem spriteHighlightItem = pieceController.gameObject.AddComponent<SpriteHighlightItem>();
                GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(spriteHighlightItem);
                highlightableList.Add(spriteHighlightItem);
            }
            if (item.BoardCell.UpperPiece != null)
            {
                PieceController pieceController = SessionEventController.TriggerGetPieceController(item.BoardCell.UpperPiece);
                SpriteHighlightItem spriteHighlightItem = pieceController.gameObject.AddComponent<SpriteHighlightItem>();
                GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(spriteHighlightItem);
                highlightableList.Add(spriteHighlightItem);
            }
            ClickListener clickListener = item.gameObject.AddComponent<ClickListener>();
            clickListener.OnClick += OnItemClick;
            clickListeners.Add(clickListener);
        }
        if (booster == Booster.CrossWinds)
        {
            if (arrowholder == null)
            {
                arrowholder = new TutorialUIElement(GOItems.ArrowHolder);
            }
            arrowholder.Enabled = true;
            arrowholder.Highlight = true;
            arrowholder.transform.anchoredPosition = Vector2.zero;
        }
        GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(GetComponent<UIHighlightItem>());
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack += OnItemClick;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        // The info panel is created once and positioned 260 units below center. Later sessions
        // only switch it back on.
        if (infoPanel == null)
        {
            infoPanel = new TutorialUIElement(GOItems.BoosterInfoPanel);
            infoPanel.transform.anchoredPosition = new Vector2(0f, -260f);
        }
        infoPanel.Highlight = true;
        infoPanel.Enabled = true;
    }

    /// <summary>
    /// Undoes HighlightCells: it turns off overlay clicks and darkening, and destroys the added
    /// highlight and listener components after restoring each cell's shadow. It also hides the
    /// panels and announces that the session ended. The info panel is used without a null check, so
    /// an earlier HighlightCells must have created it.
    /// </summary>
    private void ResetHighlightsAndListeners()
    {
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickCallBack -= OnItemClick;
        GenericSingletonMonoBehaviour<HighlightManager>.Instance.ClearAllHighlights();
        // The list holds only SpriteHighlightItem instances, so the cast holds for every entry.
        highlightableList.ForEach(item => UnityEngine.Object.Destroy((SpriteHighlightItem)item));
        highlightableList.Clear();
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
        clickListeners.ForEach(delegate (ClickListener item)
        {
            // Each listener sits on a cell object, so its BoardCellController can be fetched from
            // the same GameObject.
            item.gameObject.GetComponent<BoardCellController>().ShowShadow(smooth: false);
        });
        clickListeners.ForEach(delegate (ClickListener item)
        {
            item.OnClick -= OnItemClick;
        });
        clickListeners.ForEach(delegate (ClickListener item)
        {
            UnityEngine.Object.Destroy(item.gameObject.GetComponent<ClickListener>());
        });
        clickListeners.Clear();
        infoPanel.Highlight = false;
        infoPanel.Enabled = false;
        if (arrowholder != null)
        {
            arrowholder.Enabled = false;
        }
        UIEventController.TriggerBoosterSessionStarted(booster, value: false);
        higlightItem.AnimEnabled = false;
        higlightItem.Highlight = false;
    }

    /// <summary>
    /// Raycasts everything under the pointer. Each hit tagged BoardCell and not named Border asks
    /// the session to find the cell by name and call OnBoosterPlaceOnCell, so several hits give
    /// several callbacks. With no cell hit, the session of boosterInSession is closed and logged as
    /// aborted.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        if (thisBoosterData.IsUsable && canBeUsedAgain)
        {
            Camera.main.ScreenToWorldPoint(eventData.position);
            List<RaycastResult> list = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, list);
            bool hitCell = false;
            foreach (RaycastResult item in list)
            {
                if (item.gameObject.tag == "BoardCell" && item.gameObject.name != "Border")
                {
                    SessionEventController.TriggerBoosterRaycastHitCell(item.gameObject.name, OnBoosterPlaceOnCell);
                    hitCell = true;
                }
            }
            if (!hitCell)
            {
                OnBoosterDisabled(boosterInSession);
                GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterAborted(this);
            }
        }
    }

    /// <summary>
    /// Checks the target again with the same rules OnPointerDown used to pick cells; a valid target
    /// closes the session, spends a token and raises the booster action. CrossWinds is always
    /// valid, with cell null when reached from OnWindDirectionSelected, and it closes its session
    /// 0.3s later. An invalid cell plays the forbidden sound and leaves the session open.
    /// </summary>
    private void OnBoosterPlaceOnCell(BoardCell cell)
    {
        bool used = false;
        if (booster == Booster.CrossWinds)
        {
            used = true;
            TimerUtility.Instance.RegisterTimer(0.3f, CountdownScope.Game, delegate
            {
                ResetHighlightsAndListeners();
            });
            DrainSectionsBoosterPoint();
            SessionEventController.TriggerBoosterAction(booster, cell);
            // Per-booster usage counters are kept in saved data but not saved at this point.
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunCrosswindsCount++;
        }
        else if (booster == Booster.WhirlWind && cell.UpperPiece != null)
        {
            ResetHighlightsAndListeners();
            used = true;
            DrainSectionsBoosterPoint();
            SessionEventController.TriggerFlipDragEnd();
            SessionEventController.TriggerBoosterAction(booster, cell);
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunWhirlwindCount++;
        }
        else if (booster == Booster.Lightning && cell.LowerPiece != null)
        {
            ResetHighlightsAndListeners();
            used = true;
            DrainSectionsBoosterPoint();
            SessionEventController.TriggerBoosterAction(booster, cell);
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunLightningCount++;
        }
        else if (booster == Booster.MulticolorPiece && cell.GetTopmostPiece() != null && cell.GetTopmostPiece().PieceColor != PieceColor.Multicolor)
        {
            ResetHighlightsAndListeners();
            used = true;
            DrainSectionsBoosterPoint();
            SessionEventController.TriggerBoosterAction(booster, cell);
        }
        else if (booster == Booster.RainbowBonanza && cell.LowerPiece != null && cell.GetTopmostPiece().PieceColor != PieceColor.Multicolor)
        {
            ResetHighlightsAndListeners();
            used = true;
            DrainSectionsBoosterPoint();
            SessionEventController.TriggerBoosterAction(booster, cell);
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunRainbowCount++;
        }
        else if (booster == Booster.StillWinds && cell.IsFull && !cell.Locked)
        {
            // StillWinds raises both actions before spending its token, unlike the other boosters.
            ResetHighlightsAndListeners();
            used = true;
            SessionEventController.TriggerBoosterAction(booster, cell);
            SessionEventController.TriggerStillWindAction(cell);
            DrainSectionsBoosterPoint();
        }
        else
        {
            AudioManager.TriggerSfx("Booster_Placed_Forbidden_Zone");
        }
        if (used)
        {
            // Resets the click toggle so the next tap on the button opens a new session rather
            // than trying to close this one.
            clicked = !clicked;
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterUsed(this);
        }
    }

    /// <summary>
    /// Spends one token and refreshes. When the count reaches 0, UpdateBooster switches to the plus
    /// or disabled look.
    /// </summary>
    private void DrainSectionsBoosterPoint()
    {
        thisBoosterData.token--;
        tokenText.text = thisBoosterData.token.ToString();
        UpdateBooster();
    }

    /// <summary>
    /// Only CrossWinds is non-draggable; every other booster returns true.
    /// </summary>
    private bool IsBoosterDraggable(Booster booster)
    {
        if (booster == Booster.CrossWinds)
        {
            return false;
        }
        return true;
    }

    private void OnPlaceableSpawn()
    {
        canBeUsedAgain = true;
    }

    /// <summary>
    /// A chosen direction re-enables all buttons. For the CrossWinds button, once its arrow holder
    /// exists, the direction completes the placement with no cell.
    /// </summary>
    private void OnWindDirectionSelected(Direction dir)
    {
        canBeUsedAgain = true;
        if (arrowholder != null && booster == Booster.CrossWinds)
        {
            OnBoosterPlaceOnCell(null);
        }
    }

    /// <summary>
    /// Passed straight through, so a started direction with false blocks use until a direction is
    /// chosen or a placeable spawns.
    /// </summary>
    private void OnWindDirectionStarted(bool value)
    {
        canBeUsedAgain = value;
    }

    /// <summary>
    /// Checks in priority order: locked-to-up does nothing; a usable, claimed booster toggles its
    /// session; an unlocked, unclaimed one is claimed; an out-of-tokens one offers a video, or a
    /// warning if ads aren't removed; a locked one shows the unlock panel.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isLockedToUp)
        {
            return;
        }
        if (thisBoosterData.IsUsable && thisBoosterData.claimed && canBeUsedAgain)
        {
            clicked = !clicked;
            if (!clicked)
            {
                AudioManager.TriggerSfx("Button_Tap");
                ResetHighlightsAndListeners();
            }
            else
            {
                GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.CloseAllPanels();
                OnPointerDown(eventData);
            }
        }
        else if (thisBoosterData.unlocked && !thisBoosterData.claimed)
        {
            thisBoosterData.claimed = true;
            // Claiming stops the idle bounce tween if it is still running. StartUnlockedIdle also
            // checks claimed before looping, so the bounce does not restart.
            if (tween != null && tween.isRunning())
            {
                tween.stop(true);
            }
            GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.CloseAllPanels();
            GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.TriggerClaimAnimation(this);
            UIEventController.TriggerBoosterClaimStarted(booster);
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterClaimed(this);
            Dictionary<Booster, BoosterData> boostersData = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoostersData;
            boostersData[booster] = thisBoosterData;
        }
        else if (thisBoosterData.unlocked && thisBoosterData.claimed && !thisBoosterData.IsUsable)
        {
            // Once purchased, a booster with ads removed matches neither branch, so the click does
            // nothing.
            if (!thisBoosterData.PurchasedOnce(this))
            {
                GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.TriggerWatchVideoPanel(this);
            }
            else if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdsAreRemoved)
            {
                GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.TriggerBoosterWarningPanel(this);
            }
        }
        else if (!thisBoosterData.unlocked)
        {
            GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.TriggerUnlockedBoosterPanel(this);
        }
    }

    /// <summary>
    /// CrossWinds gets its direction through another path, so any cell or overlay click during its
    /// session cancels it. For other boosters a click counts as releasing the pointer over that
    /// point.
    /// </summary>
    public void OnItemClick(PointerEventData eventData)
    {
        if (booster == Booster.CrossWinds && boosterInSession == Booster.CrossWinds)
        {
            OnBoosterDisabled(boosterInSession);
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnBoosterAborted(this);
        }
        else
        {
            OnPointerUp(eventData);
        }
    }

    /// <summary>
    /// Jumps 2 units up in 0.3s and bounces back in 0.5s, then waits 1s and repeats for as long as
    /// the booster is unclaimed. The position is reset to firstPos first, so a loop that was
    /// interrupted starts from rest.
    /// </summary>
    private void StartUnlockedIdle()
    {
        RectTransform tm = GetComponent<RectTransform>();
        Vector3 value = firstPos + Vector3.up * 2f;
        tm.position = firstPos;
        AudioManager.TriggerSfxDelayed("Booster_Jump", 0.05f);
        tween = tm.ZKpositionTo(value, 0.3f).setEaseType(EaseType.QuadOut).setCompletionHandler(delegate
        {
            tm.ZKpositionTo(firstPos, 0.5f).setEaseType(EaseType.BounceOut).setCompletionHandler(delegate
            {
                TimerUtility.Instance.RegisterTimer(1f, CountdownScope.Game, delegate
                {
                    if (!thisBoosterData.claimed)
                    {
                        StartUnlockedIdle();
                    }
                });
            })
                .start();
        });
        tween.start();
    }

    /// <summary>
    /// Plays the unlock particles and sound and swaps the lock for the unlocked image straight
    /// away. The idle bounce starts one second later.
    /// </summary>
    private void StartClaimingProcess()
    {
        particles.Play();
        AudioManager.TriggerSfx("Booster_Unlock_Magic");
        TimerUtility.Instance.RegisterTimer(1f, CountdownScope.Game, delegate
        {
            StartUnlockedIdle();
        });
        locked.SetActive(false);
        unlockedImage.SetActive(true);
    }
}
