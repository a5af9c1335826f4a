/*
 * Decides at startup and after each game over whether to show a rate prompt or an FB login prompt,
 * using counters kept in PlayerData's saved data. Start increases the session counter, creates
 * both panels under the canvas, wires their events, then applies the snooze and interval rules. It
 * subscribes to OnGameOver last, so high-score checks run only once the panels exist. Closing the
 * rate panel opens a yes/no confirmation whose answer either snoozes or declines the prompt.
 * Prompts appear after a two-second game-scoped timer and share the OverlayManager darkening and
 * click state, which the closing handlers reset.
 */
using Prime31.ZestKit;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RateController : GenericSingletonMonoBehaviour<RateController>
{
    [SerializeField]
    Canvas canvas;
    [SerializeField]
    GameObject ratePanelGo;
    [SerializeField]
    GameObject fbPanel;
    /// <summary>
    /// Created in Start only when the early return is not taken, so these stay null for a player
    /// who has both declined rating and logged in.
    /// </summary>
    RatePanel ratePanel;
    FBRemindPanel fbRemindPanel;
    /// <summary>
    /// Fetched the first time the rate panel is closed and reused afterwards; null until then.
    /// </summary>
    InfoPanel confirmationPanel;
    /// <summary>
    /// Assigned in the same delayed callback that subscribes OnDarkPanelClicked, which is the only
    /// other code that reads it.
    /// </summary>
    InfoPanel textboard;
    /// <summary>
    /// Thresholds: a snoozed rate prompt returns when its session count reaches 3, a high score
    /// triggers it after 1 new-high-score game, and the FB prompt needs more than 4 sessions since
    /// it last showed.
    /// </summary>
    readonly int RateSessionCount = 3;
    readonly int RateHighScoreCount = 1;
    readonly int FBLoginPromptCount = 4;

    private void Awake()
    {
        base.Awake();
    }

    protected void Start()
    {
        // Incremented before anything else so the very first launch reads 1, which the check below
        // uses to tell new saves from existing ones.
        PlayerData<PlayerSavedData>.Instance.SavedData.SessionCounter++;

        // A player who has both declined rating and logged in can never be prompted, so no panels
        // are created and OnGameOver is never subscribed.
        if (PlayerData<PlayerSavedData>.Instance.SavedData.RateDeclined && PlayerData<PlayerSavedData>.Instance.SavedData.FBLoggedIn)
            return;

        GameObject ratePanelInstance = Instantiate(ratePanelGo, canvas.transform);
        // InitializePanel parks the rate panel off to the right and deactivates it until Pop is
        // set.
        ratePanel = ratePanelInstance.GetComponent<RatePanel>();
        ratePanel.InitializePanel();
        ratePanel.OnRated += OnRated;
        ratePanel.OnRatePanelClosed += OnRatePanelClosed;

        GameObject fbPanelInstance = Instantiate(fbPanel, canvas.transform);
        fbRemindPanel = fbPanelInstance.GetComponent<FBRemindPanel>();
        fbRemindPanel.InitializePanel();
        fbRemindPanel.OnLogin += OnFbLoginButton;
        fbRemindPanel.OnPanelClosed += OnFBPanelClosed;

        // rateSnoozing becomes true when the rate prompt is due this session, and that suppresses
        // the FB prompt so only one of the two appears; newUserTutorial is cleared when the info
        // board is scheduled instead.
        bool rateSnoozing = false;
        bool newUserTutorial = true;

        // Runs once per save, because the flag is set straight away and later sessions skip this
        // block.
        if (!PlayerData<PlayerSavedData>.Instance.SavedData.Version104Introduced)
        {
            PlayerData<PlayerSavedData>.Instance.SavedData.Version104Introduced = true;

            // A counter other than 1 means the save existed before this flag, so that player gets
            // the info board and no rating or FB prompt this session.
            if (PlayerData<PlayerSavedData>.Instance.SavedData.SessionCounter != 1)
            {
                newUserTutorial = false;
                //Open up modal screen
                //Instance board
                OverlayManager.Instance.ClickEnabled = true;
                // The board is fetched and shown two seconds later; a tap on the darkened overlay
                // dismisses it through OnDarkPanelClicked.
                TimerUtility.Instance.RegisterTimer(2f, CountdownScope.Game, (value) =>
                {
                    textboard = TutorialHolder.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
                    textboard.Initialize();
                    textboard.SafePopWithParameters(true, "boosterscoreloweredheader", "boosterscorelowered", new Vector2(0, 0), null, false);
                    textboard.RaccoonSprite = SpriteHandler.Instance.characterWithHappiness;
                    OverlayManager.Instance.DarkAmount = 0.85f;
                    OverlayManager.Instance.DarkeningEnabled = true;
                    OverlayManager.Instance.ClickCallBack += OnDarkPanelClicked;
                });
            }

            if (PlayerData<PlayerSavedData>.Instance.SavedData.BoardState == null && PlayerData<PlayerSavedData>.Instance.SavedData.HighScore == 0)
            {
                PlayerData<PlayerSavedData>.Instance.SavedData.Version103RunCompleted = true;
            }
        }

        // While snoozing, each session outside the info-board session advances RateSessionCount.
        // For example, after a snooze is accepted, sessions count 1, 2, 3, and CheckSnoozing shows
        // the prompt on the third and resets the count to 0.
        if (PlayerData<PlayerSavedData>.Instance.SavedData.RateSnoozing)
        {
            if (newUserTutorial)
            {
                PlayerData<PlayerSavedData>.Instance.SavedData.RateSessionCount++;
                rateSnoozing = CheckSnoozing();
            }
        }

        // The FB prompt also needs FBSnoozing. With the last prompt at session 10, it next shows
        // at session 15 because 15 - 10 = 5 > 4, and the stored value then moves to 15.
        if (!rateSnoozing && newUserTutorial && !PlayerData<PlayerSavedData>.Instance.SavedData.FBLoggedIn)
        {
            if (PlayerData<PlayerSavedData>.Instance.SavedData.FBSnoozing)
            {
                if (PlayerData<PlayerSavedData>.Instance.SavedData.SessionCounter - PlayerData<PlayerSavedData>.Instance.SavedData.FBPanelLastPromptedCount > FBLoginPromptCount)
                {
                    PlayerData<PlayerSavedData>.Instance.SavedData.FBPanelLastPromptedCount = PlayerData<PlayerSavedData>.Instance.SavedData.SessionCounter;
                    PopFBPanel();
                }
            }
        }

        UIEventController.OnGameOver += OnNewHighscore;
    }

    /// <summary>
    /// Unsubscribes first so one tap dismisses the board only once, then slides the board out and
    /// clears the overlay state.
    /// </summary>
    void OnDarkPanelClicked(UnityEngine.EventSystems.PointerEventData eventdata)
    {
        AudioManager.TriggerSfx("Button_Tap");
        OverlayManager.Instance.ClickCallBack -= OnDarkPanelClicked;
        textboard.SafePopWithParameters(false, string.Empty, string.Empty, new Vector2(0, -250), null, false);
        OverlayManager.Instance.DarkAmount = 0.85f;
        OverlayManager.Instance.DarkeningEnabled = false;
        OverlayManager.Instance.ClickEnabled = false;
    }

    /// <summary>
    /// Treats a current score equal to the stored high score as a new high score. With
    /// RateHighScoreCount at 1, the first such game shows the rate prompt unless RunCount is
    /// exactly 1; while snoozed or declined, nothing is counted.
    /// </summary>
    void OnNewHighscore()
    {
        if (TurnManager.Instance.CurrentScore == PlayerData<PlayerSavedData>.Instance.SavedData.HighScore)
        {
            if (!PlayerData<PlayerSavedData>.Instance.SavedData.RateSnoozing && !PlayerData<PlayerSavedData>.Instance.SavedData.RateDeclined)
            {
                PlayerData<PlayerSavedData>.Instance.SavedData.NewHighScoreScoreCount++;

                if (PlayerData<PlayerSavedData>.Instance.SavedData.NewHighScoreScoreCount >= RateHighScoreCount && PlayerData<PlayerSavedData>.Instance.SavedData.RunCount != 1)
                {
                    PopRatePanel();
                }
            }
        }
    }

    /// <summary>
    /// Returns true only in the session the snoozed prompt is due, resetting the count to 0 so the
    /// next reminder comes three sessions later.
    /// </summary>
    bool CheckSnoozing()
    {
        if (PlayerData<PlayerSavedData>.Instance.SavedData.RateSessionCount == RateSessionCount)
        {
            PlayerData<PlayerSavedData>.Instance.SavedData.RateSessionCount = 0;
            PopRatePanel();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Overlay clicks are enabled at once, but the panel and the darkening appear only when the
    /// two-second game-scoped timer fires.
    /// </summary>
    void PopRatePanel()
    {
        OverlayManager.Instance.ClickEnabled = true;

        TimerUtility.Instance.RegisterTimer(2f, CountdownScope.Game, (value) =>
        {
            ratePanel.Pop = true;
            OverlayManager.Instance.DarkAmount = 0.85f;
            OverlayManager.Instance.DarkeningEnabled = true;
        });
    }

    /// <summary>
    /// Rating sets RateDeclined, the same flag that refusing sets, so after either choice neither
    /// Start nor OnNewHighscore offers the prompt again.
    /// </summary>
    void OnRated()
    {
        ratePanel.Pop = false;
        OverlayManager.Instance.DarkeningEnabled = false;
        OverlayManager.Instance.ClickEnabled = false;
        PlayerData<PlayerSavedData>.Instance.SavedData.RateDeclined = true;
        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRateTapCount++;
        AnalyticsController.Instance.TriggerEvent(EventName.UI_RATEPROMPT_RATE_PRESSED,
            new Dictionary<string, object> { { EventParameter.LIFETIME_RATEPROMPT_RATE_TAP_COUNT.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRateTapCount } });
    }

    /// <summary>
    /// The overlay is left as it is here, because the confirmation board takes the rate panel's
    /// place under the same darkening.
    /// </summary>
    void OnRatePanelClosed()
    {
        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRateCloseTapCount++;
        AnalyticsController.Instance.TriggerEvent(EventName.UI_RATEPROMPT_CLOSED_PRESSED,
            new Dictionary<string, object> { { EventParameter.LIFETIME_RATEPROMPT_CLOSE_TAP_COUNT.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRateCloseTapCount } });

        ratePanel.Pop = false;

        if (confirmationPanel == null)
        {
            confirmationPanel = TutorialHolder.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
            confirmationPanel.Initialize();
        }

        confirmationPanel.SafePopWithParameters(true, "rateremindmeheader", "rateremindmetext", Vector2.zero, new List<InfoPanelType>() { InfoPanelType.Buttons }, false);
        confirmationPanel.OnButtonPressed += ConfirmationResult;
    }

    /// <summary>
    /// Routes the back button to whichever panel is up, checked in the order rate panel,
    /// confirmation, FB panel; on the confirmation it counts as choosing to snooze.
    /// </summary>
    public void OnBackButtonPressed()
    {
        if (ratePanel.Pop)
            OnRatePanelClosed();
        else if (confirmationPanel != null && confirmationPanel.Open)
        {
            ConfirmationResult(true);
        }
        else if (fbRemindPanel.Pop)
        {
            OnFBPanelClosed();
        }
    }

    /// <summary>
    /// The null checks let this be queried even when Start returned early and no panels were
    /// created.
    /// </summary>
    public bool HasOpenPanel => (ratePanel != null && ratePanel.Pop) || (fbRemindPanel != null && fbRemindPanel.Pop) || (confirmationPanel != null && confirmationPanel.Open);

    /// <summary>
    /// true means the player accepted a reminder later and false declines for good; each branch
    /// closes the board, clears the overlay and logs its own lifetime tap count.
    /// </summary>
    void ConfirmationResult(bool value)
    {
        if (value)
        {
            AudioManager.TriggerSfx("Button_Tap");
            OnSnoozeAccepted();
            PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRateSnoozeYesTapCount++;
            AnalyticsController.Instance.TriggerEvent(EventName.UI_RATEPROMPT_SNZYES_PRESSED,
                new Dictionary<string, object> { { EventParameter.LIFETIME_RATEPROMPT_SNOOZE_YES_TAP_COUNT.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRateSnoozeYesTapCount } });
        }
        else
        {
            AudioManager.TriggerSfx("Panel_Closed");
            OnRateDeclined();
            PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRateSnoozeNoTapCount++;
            AnalyticsController.Instance.TriggerEvent(EventName.UI_RATEPROMPT_SNZNO_PRESSED,
                new Dictionary<string, object> { { EventParameter.LIFETIME_RATEPROMPT_SNOOZE_NO_TAP_COUNT.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeRateSnoozeNoTapCount } });
        }
    }

    void OnSnoozeAccepted()
    {
        confirmationPanel.SafePopWithParameters(false, string.Empty, string.Empty, default(Vector2), null, false);
        OverlayManager.Instance.DarkeningEnabled = false;
        OverlayManager.Instance.ClickEnabled = false;
        // Setting RateSnoozing stops OnNewHighscore from counting high scores and lets Start count
        // sessions toward the next reminder.
        PlayerData<PlayerSavedData>.Instance.SavedData.RateSnoozing = true;
    }

    void OnRateDeclined()
    {
        confirmationPanel.SafePopWithParameters(false, string.Empty, string.Empty, default(Vector2), null, false);
        OverlayManager.Instance.DarkeningEnabled = false;
        OverlayManager.Instance.ClickEnabled = false;

        // Clearing RateSnoozing and setting RateDeclined stops both the session-based and the
        // high-score-based rate prompt.
        PlayerData<PlayerSavedData>.Instance.SavedData.RateSnoozing = false;
        PlayerData<PlayerSavedData>.Instance.SavedData.RateDeclined = true;
    }

    /// <summary>
    /// Uses the same two-second delayed pop as PopRatePanel, for the FB panel.
    /// </summary>
    void PopFBPanel()
    {
        OverlayManager.Instance.ClickEnabled = true;

        TimerUtility.Instance.RegisterTimer(2f, CountdownScope.Game, (value) =>
        {
            fbRemindPanel.Pop = true;
            OverlayManager.Instance.DarkAmount = 0.85f;
            OverlayManager.Instance.DarkeningEnabled = true;
        });
    }

    /// <summary>
    /// The panel stays up after the connect call; OnListUpdated closes it once FacebookHandler
    /// reports its list, or the player closes it through OnFBPanelClosed.
    /// </summary>
    void OnFbLoginButton()
    {
        AudioManager.TriggerSfx("Call_To_Action_Button_Tap");
        FacebookHandler.Instance.Connect(true);
        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeFBPromptConnectTapCount++;
        AnalyticsController.Instance.TriggerEvent(EventName.UI_FBPROMPT_CONNECT_PRESSED,
            new Dictionary<string, object> { { EventParameter.LIFETIME_FBPROMPT_CONNECT_TAP_COUNT.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeFBPromptConnectTapCount } });
        FacebookHandler.Instance.OnListUpdated += OnListUpdated;
    }

    void OnFBPanelClosed()
    {
        AudioManager.TriggerSfx("Panel_Closed");
        fbRemindPanel.Pop = false;
        OverlayManager.Instance.ClickEnabled = false;
        OverlayManager.Instance.DarkeningEnabled = false;

        PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeFBPromptCloseTapCount++;
        AnalyticsController.Instance.TriggerEvent(EventName.UI_FBPROMPT_CLOSED_PRESSED,
            new Dictionary<string, object> { { EventParameter.LIFETIME_FBPROMPT_CLOSED_TAP_COUNT.ToString(), PlayerData<PlayerSavedData>.Instance.SavedData.LifetimeFBPromptCloseTapCount } });
        // Unsubscribing here means a later list update cannot hide the panel again or replay the
        // sound.
        FacebookHandler.Instance.OnListUpdated -= OnListUpdated;
    }

    /// <summary>
    /// Closes the FB panel once FacebookHandler delivers the user list, and unsubscribes itself so
    /// it runs once per connect tap.
    /// </summary>
    void OnListUpdated(List<User> users)
    {
        AudioManager.TriggerSfx("Panel_Closed");
        fbRemindPanel.Pop = false;
        OverlayManager.Instance.ClickEnabled = false;
        OverlayManager.Instance.DarkeningEnabled = false;
        FacebookHandler.Instance.OnListUpdated -= OnListUpdated;
    }
}
