/*
 * Shows a how-to-play panel when this button is clicked, and flashes a timed reminder highlight on
 * the button at chosen points in play. Start fetches the panel and bubble UI from the tutorial
 * holder and subscribes to session and UI events. Those events decide when
 * TriggerReminderHighlight runs: it shows a bubble, highlights the button and starts a 4-second
 * coroutine that undoes it all. A click stops that coroutine and clears the highlight itself,
 * routes overlay taps to OnTapped, and opens the panel. OnTapped closes the panel and is reached
 * either by an overlay tap or by the panel's close button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class HowToButton : MonoBehaviour, IPointerClickHandler
{
    #region Fields
    /// <summary>
    /// Fetched and initialised in Start, so every handler below needs Start to have run first.
    /// </summary>
    private HowToPanel howToPanel;

    private GenericBubblePanel bubblePanel;

    /// <summary>
    /// Analytics parameters attached to the tapped event; the player-data flag for highlight state
    /// is added on top of them at click time.
    /// </summary>
    private readonly List<EventParameter> howToParams = new List<EventParameter>(2)
    {
        EventParameter.LIFETIME_GAMEOVER_COUNT,
        EventParameter.HIGH_SCORE
    };

    /// <summary>
    /// The pending 4-second reset coroutine from the last reminder, or null if no reminder has been
    /// shown.
    /// </summary>
    private IEnumerator highlightRoutine;

    private IHightlightable highlightable;

    /// <summary>
    /// Set only by an advanced-tips reminder; if the button is clicked before the reset runs, the
    /// panel opens at page 3 instead of page 0.
    /// </summary>
    private bool advanced;

    [SerializeField]
    private GameObject highlightObject;
    #endregion

    #region Monobehaviour
    private void Start()
    {
        //tutorial panel ui items
        howToPanel = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<HowToPanel>("HowToPanel");
        howToPanel.Initialize();
        // The close button shares OnTapped with the overlay tap, so either one can close the
        // panel.
        howToPanel.OnCloseButtonPressed += OnTapped;

        //trigger register
        UIEventController.OnPauseButtonLocked += OnPauseButtonLocked;
        SessionEventController.OnHandSpawned += OnHandSpawned;
        UIEventController.OnNewRunStarted += OnStartNewGame;
        // Game-idle changes go to the pause handler; only a false value has any effect there.
        SessionEventController.OnGameIdle += OnPauseButtonPressed;

        bubblePanel = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<GenericBubblePanel>("GenericBubblePanel");
        bubblePanel.Initialize();
        highlightable = GetComponent<SpriteHighlightItem>();
        // The reminder highlight object starts hidden and is shown only while a reminder is
        // running.
        highlightObject.SetActive(false);
    }

    private void OnDestroy()
    {
        UIEventController.OnPauseButtonLocked -= OnPauseButtonLocked;
        SessionEventController.OnHandSpawned -= OnHandSpawned;
        UIEventController.OnNewRunStarted -= OnStartNewGame;
        SessionEventController.OnGameIdle -= OnPauseButtonPressed;
    }

    /// <summary>
    /// On a false value this cancels any running reminder. Stopping the coroutine skips its reset
    /// delegate, so the highlight and highlight object are cleared here by hand.
    /// </summary>
    private void OnPauseButtonPressed(bool value)
    {
        if (!value)
        {
            //if reminder is continue
            if (highlightRoutine != null)
            {
                StopCoroutine(highlightRoutine);
            }
            
            if (GenericSingletonMonoBehaviour<TutorialManager>.Instance.IsBasicTutorialEnded)
            {
                //remove reminder hightlight
                highlightable.Reset();
            }
            if (highlightObject.activeSelf)
                highlightObject.SetActive(false);
        }
    }

    private void OnPauseButtonLocked(bool value)
    {
        // Locking the pause button hides this button, and unlocking shows it again.
        gameObject.SetActive(!value); // inverted value
    }
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // When interstitials are on and allowed, the panel opens only from the interstitial's
        // completion callback, not right away.
        if (GenericSingletonMonoBehaviour<InterstitialController>.Instance.IsNewVersionEnabled && GenericSingletonMonoBehaviour<InterstitialController>.Instance.InterstitialAllowed)
        {
            GenericSingletonMonoBehaviour<InterstitialController>.Instance.ShowInterstitial("How To Button", OnClicked);
            return;
        }
        OnClicked();
    }

    private void OnClicked()
    {
        // Records whether a reminder was on screen at the moment of the click, for the analytics
        // event below.
        bool whileHighlighted = false;
        if (highlightRoutine != null)
        {
            // Cancels the pending reset, so the undo steps it would have run are done here
            // instead.
            StopCoroutine(highlightRoutine);
        }
        //remove reminder hightlight
        highlightable.Reset();
        bubblePanel.Pop(false, Vector2.zero, string.Empty);

        if (highlightObject.activeSelf)
            whileHighlighted = true;
        highlightObject.SetActive(false);

        // The overlay darkens the screen and sends the next tap to OnTapped, which closes the
        // panel.
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback += OnTapped;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;

        // Children 3 and 4 of the panel content are shown only after the advanced-tips reminder
        // has been flagged once.
        if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdvanceTipsReminderHighlighted)
        {
            howToPanel.EnableChildIndex(3, false);
            howToPanel.EnableChildIndex(4, false);
        }

        else
        {
            howToPanel.EnableChildIndex(3, true);
            howToPanel.EnableChildIndex(4, true);
        }

        // A click during an advanced reminder opens the panel at page 3 and consumes the flag.
        if (advanced)
        {
            advanced = false;
            howToPanel.Pop(true, 3);
        }

        else
            howToPanel.Pop(true);

        var paramsMap = GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetParameters(howToParams);
        paramsMap.Add(EventParameter.WHILE_HIGHLIGHTED.ToString(), whileHighlighted ? 1 : 0);
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_HOWTOPLAY_TAPPED, paramsMap);
    }

    /// <summary>
    /// hide how to panel
    /// </summary>
    public void OnTapped()
    {
        // Guards against a second close and against taps that arrive during the opening slide,
        // since Popped turns true only when that slide finishes.
        if (!howToPanel.Popped)
            return;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback -= OnTapped;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
        howToPanel.Pop(false);
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_HOWTOPLAY_CLOSED);
    }

    /// <summary>
    /// After the basic tutorial, each spawned hand adds one to a saved counter. The basic reminder
    /// fires once, on the first hand where the counter exceeds 3 (the 4th hand), unless a booster
    /// tutorial is running. The saved flag keeps it from firing again.
    /// </summary>
    private void OnHandSpawned(Hand hand)
    {
        if (GenericSingletonMonoBehaviour<TutorialManager>.Instance.IsBasicTutorialEnded)
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BasicReminderCounter++;
            if (!GenericSingletonMonoBehaviour<TutorialManager>.Instance.IsBoosterTutorialIsInProgress &&
                !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BasicReminderHighlighted && GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BasicReminderCounter > 3)
            {
                TriggerReminderHighlight();
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BasicReminderHighlighted = true;
            }
        }
    }

    private void TriggerReminderHighlight(bool advanced = false)
    {
        // The bubble text key depends on whether this is the advanced-tips reminder or the basic
        // rules reminder.
        bubblePanel.Pop(true, new Vector2(-508f,520f), advanced ? "advancedtipsbody" : "gamerulesbody");
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback += OnTappedForBubble;
        GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(highlightable);
        this.advanced = advanced;
        highlightObject.SetActive(true);
        //reset
        highlightRoutine = DoAfter(delegate {
            highlightObject.SetActive(false);
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback -= OnTappedForBubble;
            bubblePanel.Pop(false);
            highlightable.Reset();
            this.advanced = false;
        }, 4f);
        StartCoroutine(highlightRoutine);
    }

    //showing reminders
    private void OnStartNewGame()
    {
        // With a high score under 1000, the basic reminder is repeated on odd run counts from 3
        // onward (3, 5, 7...), but only once it has already fired from hand spawning. At 1000 or
        // more, the advanced reminder is shown once. Both wait 1.5 s on a game-scope timer.
        if (GenericSingletonMonoBehaviour<TutorialManager>.Instance.IsBasicTutorialEnded)
        {
            if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore < 1000)
            {
                if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BasicReminderHighlighted && !GenericSingletonMonoBehaviour<TutorialManager>.Instance.IsBoosterTutorialIsInProgress && GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunCount % 2 == 1 && GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.RunCount >= 3)
                {
                    TimerUtility.Instance.RegisterTimer(1.5f, CountdownScope.Game, val => {
                        TriggerReminderHighlight();
                    });
                }
            }
            else if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdvanceTipsReminderHighlighted && !GenericSingletonMonoBehaviour<TutorialManager>.Instance.IsBoosterTutorialIsInProgress)
            {
                TimerUtility.Instance.RegisterTimer(1.5f, CountdownScope.Game, val => {
                        TriggerReminderHighlight(true);
                });
                // The flag is saved right away, before the timer fires, so the advanced reminder
                // is scheduled at most once.
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.AdvanceTipsReminderHighlighted = true;
            }
        }  
    }

    /// <summary>
    /// An overlay tap during a reminder closes only the bubble. The highlight stays until the
    /// coroutine's reset runs.
    /// </summary>
    private void OnTappedForBubble()
    {
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback -= OnTappedForBubble;
        bubblePanel.Pop(false);
    }
    /// <summary>
    /// Runs the action after the given delay in scaled time. Stopping the coroutine first means the
    /// action never runs.
    /// </summary>
    private IEnumerator DoAfter(Action act, float time)
    {
        yield return new WaitForSeconds(time);
        act();
    }
    #endregion
}
