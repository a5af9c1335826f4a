/*
 * Drives the game's menu, pause, settings and game-over screens by switching panel GameObjects on
 * and off, and reacts to static UIEventController events that are subscribed in OnEnable and
 * removed in OnDisable. Scene buttons call the public click handlers. Many of them first pass
 * through an interstitial when InterstitialController allows one, then run a private action that
 * changes panels, the menu music flag, analytics, leaf particles and the ad banner. Shared flags
 * such as isCleanStart, isGameOver, canRestart and isLevelUp decide which actions a button may
 * start, and both the button actions and events like OnGameOver, OnXPAdd and OnLevelUp set them.
 * The Escape key is routed through OnBackButtonPressed, which chooses an action from whichever
 * panel is active. Score and highscore values from events are written to every assigned Text in
 * the score arrays.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
// ReSharper disable ExplicitCallerInfoArgument
#pragma warning disable 649

public class UIController : MonoBehaviour
{

    #region Inspector
    [Header("Panels")]
    [SerializeField]
    private GameObject backgroundGame;
    [SerializeField]
    private GameObject backgroundMenu;
    [SerializeField]
    private GameObject mainMenuPanel;
    [SerializeField]
    private GameObject gameMenuPanel;
    [SerializeField]
    private GameObject menuPanel;
    [SerializeField]
    private GameObject gamePanel;
    [SerializeField]
    private GameObject pausePanel;
    [SerializeField]
    private GameObject settingsPanel;
    [SerializeField]
    private GameObject gameOverPanel;
    [SerializeField]
    private GameObject mainQuad;
    [SerializeField]
    private Transform mainCamera;
    [SerializeField]
    private GameObject pauseButton;
    /// <summary>
    /// Horizontal offset in local units for the slides: gameMenuPanel is parked at -screenWidth
    /// while playing, and mainMenuPanel slides to +screenWidth when settings open.
    /// </summary>
    [SerializeField]
    private int screenWidth;
    [SerializeField]
    private int screenHeight;
    [Header("Score Texts")]
    [SerializeField]
    private Text[] scoreTexts;
    [SerializeField]
    private Text[] highscoreTexts;
    [SerializeField]
    private Text newLevelTextReward;
    [Header("Ease Types")]
    [SerializeField]
    private EaseType buttonEaseType;
    [SerializeField]
    private EaseType menuSlideEaseType;
    [SerializeField]
    private EaseType settingsSlideEaseType;
    [SerializeField]
    private EaseType boosterPanelEaseType;
    [SerializeField]
    private EaseType xpPointEaseType;
    [SerializeField]
    private EaseType boosterPointEaseType;
    /// <summary>
    /// Duration in seconds of the ZestKit slides used by restart and by opening and closing
    /// settings.
    /// </summary>
    [SerializeField]
    private float menuSlideAnimTime = 0.2f;
    [SerializeField]
    private float buttonDownAnimTime = 0.06f;
    [SerializeField]
    private float buttonUpAnimTime = 0.04f;
    [SerializeField]
    private float buttonAnimSize = 0.6f;
    [Header("Booster Menu")]
    [SerializeField]
    private float boosterMenuSlideAnimTime = 0.6f;

    #endregion

    #region Private Fields

    private string levelTextString = "level";
    private string newLevelTextString = "levelbig";
    /// <summary>
    /// Key for the localized text built in OnEnable, which OnNewHighscore writes into the highscore
    /// fields.
    /// </summary>
    private string newHighscoreTextString = "newhighscorebig";
    private float tempBoosterPoints;
    /// <summary>
    /// True when the next Play should begin a new run rather than resume a saved board. Start,
    /// OnGameRefreshed, restart and the game-over home action set it, and StartButtonAction clears
    /// it.
    /// </summary>
    private bool isCleanStart;
    private bool isLevelUp;
    /// <summary>
    /// Required by the restart and game-over home buttons. OnGameOver, OnXPAdd and the first
    /// OnLevelUp set it to true.
    /// </summary>
    private bool canRestart;
    /// <summary>
    /// Starts true, so before the first Play the restart check rests on canRestart and isLevelUp
    /// alone.
    /// </summary>
    private bool isGameOver = true;
    private bool isNewGame = true;
    private bool isGameStart = true;
    private bool canPause = true;
    /// <summary>
    /// Blocks repeated Start taps until BoosterSlideAnimEnd clears it again.
    /// </summary>
    private bool isStartButtonLocked = false;
    private int extraXPs = 0;
    private int newLevel = 1;
    private int maxBoosterPoint = 0;
    private DynamicLocalizedText newHighScoreTrText;
    private int score;
    private int highScore;
    private Booster boosterInSession = Booster.None;
    private bool boosterIsInSession;
    private InfoPanel textboard;
    /// <summary>
    /// Holds the pending delayed-banner coroutine so that pause and game over can stop it before it
    /// shows the banner over their panels.
    /// </summary>
    private IEnumerator bannerRoutine;

    #endregion

    #region private fields for screen lock of restart

    private ScreenLocker screenLocker;

    #endregion
    private void Awake()
    {
        isGameStart = true;
        isNewGame = true;
        // Unity reads this value as seconds of inactivity before the screen may sleep.
        Screen.sleepTimeout = 300;
    }

    private void Start()
    {
        // A clean start happens when there is no saved board or the saved board has no empty cell.
        // Only a saved board whose HasEmpty is true is resumed.
        isCleanStart = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState == null || !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BoardState.HasEmpty;
        // RestartResult and RestartAcceptAction toggle Lock and Darken on this locker, so it has
        // to be fetched and initialized before any restart prompt is answered.
        screenLocker = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<ScreenLocker>("ScreenLocker");
        screenLocker.Initialize();
        settingsPanel.SetActive(false);
    }

    private void OnEnable()
    {
        // Built again on every enable, with UpdateHighscoreTexts passed as its callback.
        newHighScoreTrText = new DynamicLocalizedText(newHighscoreTextString, UpdateHighscoreTexts);

        // Each subscription here has a matching removal in OnDisable. A handler added in one place
        // without the other would stay attached, or be attached twice, after the component is
        // disabled and re-enabled.
        UIEventController.OnGameOver += OnGameOver;
        UIEventController.OnCameraMenuOutEnded += OnCameraMenuOutEnded;
        UIEventController.OnCameraMenuInEnded += OnCameraMenuInEnded;

        UIEventController.OnScoreUpdated += OnScoreUpdated;
        UIEventController.OnHighscoreUpdated += OnHighscoreUpdated;
        UIEventController.OnNewHighscore += OnNewHighscore;

        UIEventController.OnXPAdd += OnXPAdd;
        UIEventController.OnLevelUp += OnLevelUp;
        UIEventController.OnLevelUpStateExit += OnLevelUpStateExit;

        UIEventController.OnCanPauseGame += OnCanPauseGame;

        UIEventController.OnPauseButtonLocked += OnPauseButtonLocked;

        UIEventController.OnBoosterSessionStarted += OnBoosterSessionStarted;
        UIEventController.OnGameRefreshed += OnGameRefreshed;
    }

    private void OnPauseButtonLocked(bool value)
    {
        // Hiding the pause button also turns off the gameplay branch of OnBackButtonPressed, which
        // checks pauseButton.activeInHierarchy.
        pauseButton.SetActive(!value);
    }

    /// <summary>
    /// Starts QuitAfter only for exception log entries. Every other log type is ignored.
    /// </summary>
    private void HandleLog(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            StartCoroutine(QuitAfter());
        }
    }

    private void OnDisable()
    {
        UIEventController.OnGameOver -= OnGameOver;
        UIEventController.OnCameraMenuOutEnded -= OnCameraMenuOutEnded;
        UIEventController.OnCameraMenuInEnded -= OnCameraMenuInEnded;

        UIEventController.OnScoreUpdated -= OnScoreUpdated;
        UIEventController.OnHighscoreUpdated -= OnHighscoreUpdated;
        UIEventController.OnNewHighscore -= OnNewHighscore;

        UIEventController.OnXPAdd -= OnXPAdd;
        UIEventController.OnLevelUp -= OnLevelUp;
        UIEventController.OnLevelUpStateExit -= OnLevelUpStateExit;

        UIEventController.OnCanPauseGame -= OnCanPauseGame;

        UIEventController.OnPauseButtonLocked -= OnPauseButtonLocked;

        UIEventController.OnBoosterSessionStarted -= OnBoosterSessionStarted;
        UIEventController.OnGameRefreshed -= OnGameRefreshed;

    }

    private void Update()
    {
        // Unity also reports the Android back button as Escape, so both keys go through the same
        // routing.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            OnBackButtonPressed();
        }
    }

    private void OnGameRefreshed()
    {
        // Makes the next Play begin a new run instead of resuming.
        isCleanStart = true;
    }


    #region main menu

    public void PlayButtonClick(GameObject go)
    {
        AudioManager.TriggerSfx("Transition_To_Board");
        // Plays straight away when this is a clean start and the tutorial is either disabled or
        // past index 0. For example, a clean start with TutorialEnabled true and TutorialIndex 0
        // takes the else branch, where an interstitial may be shown first.
        if (isCleanStart && (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled || GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex != 0))
        {
            PlayButtonAction();
        }
        else
        {
            if (GenericSingletonMonoBehaviour<InterstitialController>.Instance.IsNewVersionEnabled &&
                GenericSingletonMonoBehaviour<InterstitialController>.Instance.InterstitialAllowed)
            {
                GenericSingletonMonoBehaviour<InterstitialController>.Instance.ShowInterstitial("Play Button", PlayButtonAction);
            }
            else
            {
                PlayButtonAction();
            }
        }
    }
    private void PlayButtonAction()
    {
        SessionEventController.TriggerGameIdle(true);
        // The camera transition is fired three frames later, and its end is handled by
        // OnCameraMenuOutEnded.
        StartCoroutine(DoAfterFrame(3, () => { UIEventController.TriggerCameraMenuOutPlay(); }));
        isGameOver = false;
        // The same test as in PlayButtonClick, repeated here. It must read isCleanStart before
        // StartButtonAction clears it on the call below. A new run puts gameMenuPanel at the
        // origin and reports a run start, while a resumed run parks the panel off screen.
        if (isCleanStart && (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled || GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex != 0))
        {
            gameMenuPanel.transform.localPosition = Vector3.zero;
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnRunStarted(RunStartPoint.MainMenu);
            UIEventController.TriggerNewRunStarted();
        }
        else
        {
            gameMenuPanel.transform.localPosition = new Vector3(-screenWidth, 0, 0);
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.ResumeRun();
        }
        // Clears isCleanStart, so the later OnCameraMenuOutEnded sees false and shows the game
        // panel.
        StartButtonAction();
        GenericSingletonMonoBehaviour<LeafController>.Instance.PauseParticles(false);
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_HOME_PLAY_TAPPED);
        PlaySFXLoops();
    }

    public void OnCameraMenuOutEnded()
    {
        backgroundMenu.SetActive(false);
        menuPanel.SetActive(false);
        // After PlayButtonAction, isCleanStart is already false by the time the camera finishes,
        // so this branch runs.
        if (!isCleanStart)
        {
            gamePanel.SetActive(true);

            GenericSingletonMonoBehaviour<TurnManager>.Instance.LockBoosters(false);

            if (isNewGame)
            {
                isNewGame = false;
            }

        }
    }

    public void StartButtonClick(GameObject go)
    {
        // The lock is taken before the sound and the action, so a second tap in the meantime is
        // ignored.
        if (!isStartButtonLocked)
        {
            isStartButtonLocked = true;
            AudioManager.TriggerSfx("Play_Top");
            ButtonPressedAnim(go, StartButtonAction);
        }
    }

    private void StartButtonAction()
    {
        isNewGame = false;
        isCleanStart = false;
        BoosterSlideAnimEnd();
        UIEventController.TriggerStartNewGame();

        // Shows the banner five seconds after play starts. The routine is stored so that pause or
        // game over can cancel it.
        bannerRoutine = DoAfterSeconds(5f, () => GenericSingletonMonoBehaviour<AdController>.Instance.ShowBanner(true));
        StartCoroutine(bannerRoutine);
    }

    public void OnLeaderBoardPressed(GameObject go)
    {
        AudioManager.TriggerSfx("Button_Tap");
        GenericSingletonMonoBehaviour<PlayServicesManager>.Instance.ShowLeaderBoard();
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_HOME_LEADERBOARD_TAPPED);
    }

    private void BoosterSlideAnimEnd()
    {
        gamePanel.SetActive(true);

        GenericSingletonMonoBehaviour<TurnManager>.Instance.LockBoosters(false);
        // Writes the current score to the texts again without changing it.
        OnScoreUpdated(score);
        mainQuad.SetActive(false);
        gameMenuPanel.transform.localPosition = new Vector3(-screenWidth, 0, 0);
        isStartButtonLocked = false;
        PlaySFXLoops();
        // Moves the hidden quad to this position, where pause and game over later show it.
        mainQuad.transform.position = new Vector3(0f, -0.65f, -5f);
    }

    #endregion

    #region game menu

    public void PauseButtonClick(GameObject go)
    {
        // canPause only changes through the OnCanPauseGame event.
        if (canPause)
        {
            AudioManager.TriggerSfx("Button_Tap");
            if (GenericSingletonMonoBehaviour<InterstitialController>.Instance.IsNewVersionEnabled &&
                GenericSingletonMonoBehaviour<InterstitialController>.Instance.InterstitialAllowed)
            {
                GenericSingletonMonoBehaviour<InterstitialController>.Instance.ShowInterstitial("Pause Button", PauseButtonAction);
            }
            else
            {
                ButtonPressedAnim(go, PauseButtonAction);
            }

        }
    }
    private void PauseButtonAction()
    {
        // Stops the pending banner first, so a delayed ShowBanner(true) cannot come after the hide
        // below.
        if (bannerRoutine != null)
        {
            StopCoroutine(bannerRoutine);
        }
        GenericSingletonMonoBehaviour<AdController>.Instance.ShowBanner(false);
        SessionEventController.TriggerGameIdle(false);
        mainQuad.SetActive(true);
        pausePanel.SetActive(true);
        gamePanel.SetActive(false);

        StopSFXLoops();

        GenericSingletonMonoBehaviour<LeafController>.Instance.PauseParticles(true);

        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.PauseRun();
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_PAUSE_TAPPED);
    }

    public void ContinueButtonClick(GameObject go)
    {
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_PAUSE_PLAY_TAPPED);
        AudioManager.TriggerSfx("Button_Tap");
        // Overlay clicks are turned on here, and ContinueButtonAction turns them off again.
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        ButtonPressedAnim(go, ContinueButtonAction);
    }

    private void ContinueButtonAction()
    {
        SessionEventController.TriggerGameIdle(true);
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
        mainQuad.SetActive(false);
        pausePanel.SetActive(false);
        gamePanel.SetActive(true);
        PlaySFXLoops();
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.ResumeRun();

        GenericSingletonMonoBehaviour<LeafController>.Instance.PauseParticles(false);
        // Restarts the five-second banner delay, the same as StartButtonAction does.
        bannerRoutine = DoAfterSeconds(5f, () => GenericSingletonMonoBehaviour<AdController>.Instance.ShowBanner(true));
        StartCoroutine(bannerRoutine);
    }

    public void RestartButtonClickGameOver(GameObject go)
    {
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_GAMEOVER_REPLAY_TAPPED);
        // && binds tighter than ||, so restart is allowed either while the game is not over, or
        // after game over when canRestart is true and no level-up is in progress.
        if (!isLevelUp && canRestart || !isGameOver)
        {
            // Set before the action runs, so the run that follows counts as a clean start.
            isCleanStart = true;

            ButtonPressedAnim(go, () =>
            {
                GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnRunStarted(RunStartPoint.Replay);
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
                SessionEventController.TriggerGameIdle(true);
                RestartButtonAction();

                GenericSingletonMonoBehaviour<LeafController>.Instance.PauseParticles(false);
            });
        }
    }

    public void RestartButtonClick(GameObject go)
    {
        if (!isLevelUp && canRestart || !isGameOver)
        {
            ButtonPressedAnim(go, () =>
            {
            });
            // Fetched and initialized only once, then reused for each prompt.
            if (textboard == null)
            {
                textboard = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
                textboard.Initialize();
            }
            textboard.SafePopWithParameters(true, "restartpopupheader", "restartpopuptext", new Vector2(0, -250), new List<InfoPanelType> { InfoPanelType.Buttons });
            AudioManager.TriggerSfx("Button_Tap");
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkAmount = 0.85f;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
            GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
            // RestartResult removes itself before doing anything else, so each prompt handles
            // exactly one answer.
            textboard.OnButtonPressed += RestartResult;
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_PAUSE_RESTART_TAPPED);
        }

    }

    private void RestartResult(bool value)
    {
        textboard.OnButtonPressed -= RestartResult;
        if (value)
        {
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_RESTARTPROMPT_YES);
            // There are three paths. With the new interstitial version and an interstitial
            // allowed, it shows the interstitial. With the new version and no interstitial
            // allowed, it accepts at once. With the other version, it locks and darkens the screen
            // and then shows the AdController interstitial, and RestartAcceptAction unlocks the
            // screen afterwards.
            if (GenericSingletonMonoBehaviour<InterstitialController>.Instance.IsNewVersionEnabled)
            {
                if (GenericSingletonMonoBehaviour<InterstitialController>.Instance.InterstitialAllowed)
                {
                    GenericSingletonMonoBehaviour<InterstitialController>.Instance.ShowInterstitial("Restart Button", RestartAcceptAction);
                }
                else
                {
                    RestartAcceptAction();
                }
            }
            else
            {
                screenLocker.Lock = true;
                screenLocker.Darken = true;
                GenericSingletonMonoBehaviour<AdController>.Instance.ShowInterstitial("Restart Button", RestartAcceptAction);
            }

        }
        else
        {
            AudioManager.TriggerSfx("Panel_Closed");
            RestartCancelAction();
            GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_RESTARTPROMPT_NO);
        }
    }

    private void RestartCancelAction()
    {
        textboard.SafePopWithParameters(false);
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
    }

    private void RestartAcceptAction()
    {
        GenericSingletonMonoBehaviour<LeafController>.Instance.PauseParticles(false);
        SessionEventController.TriggerGameIdle(true);

        // The current run is reported as abandoned before the new one is reported as started from
        // Restart.
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnRunAbandoned();
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.OnRunStarted(RunStartPoint.Restart);

        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
        textboard.SafePopWithParameters(false);
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
        screenLocker.Lock = false;
        screenLocker.Darken = false;
        RestartButtonAction();

    }


    private void RestartButtonAction()
    {
        // A one-way flag that is set the first time any restart runs.
        if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.Version103RunCompleted)
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.Version103RunCompleted = true;
        }

        AudioManager.TriggerSfx("Transition_To_Board");


        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;

        // Saves the score when it beats the stored highscore. For example, a score of 1200 against
        // 1000 stores 1200 and reports it. Facebook is always sent the stored highscore, whether
        // or not it changed.
        if (score > GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore)
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore = score;
            GenericSingletonMonoBehaviour<PlayServicesManager>.Instance.OnScoreChanged(score);
        }
        GenericSingletonMonoBehaviour<FacebookHandler>.Instance.LogScore(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore);
        isCleanStart = true;
        isGameOver = false;
        // Resets both the score field and the displayed texts to 0 before the board is cleared.
        OnScoreUpdated(0);
        tempBoosterPoints = 0;
        UIEventController.TriggerClearGame();

        // Slides the game menu to the origin. Once the slide ends, it hides pause and game over,
        // parks the menu back at -screenWidth, and only then starts the new run through
        // StartButtonAction.
        gameMenuPanel.transform.ZKlocalPositionTo(new Vector3(0f, 0f, 0f), menuSlideAnimTime).setEaseType(settingsSlideEaseType).setCompletionHandler(
                value =>
                {
                    pausePanel.SetActive(false);
                    gameOverPanel.SetActive(false);
                    gameMenuPanel.transform.localPosition = new Vector3(-screenWidth, 0, 0);

                    UIEventController.TriggerNewRunStarted();
                    StartButtonAction();

                }).start();

        GenericSingletonMonoBehaviour<SoundManager>.Instance.RefreshGameMusic();
    }

    #endregion
    /// <summary>
    /// Entering gameplay turns the menu music flag off, and StopSFXLoops turns it back on.
    /// </summary>
    private void PlaySFXLoops()
    {
        GenericSingletonMonoBehaviour<SoundManager>.Instance.IsMenuMusicOn = false;
    }

    private void StopSFXLoops()
    {
        GenericSingletonMonoBehaviour<SoundManager>.Instance.IsMenuMusicOn = true;
    }

    #region main menu panel
    public void SettingsButtonClick(GameObject go)
    {
        AudioManager.TriggerSfx("Button_Tap");
        if (GenericSingletonMonoBehaviour<InterstitialController>.Instance.IsNewVersionEnabled &&
            GenericSingletonMonoBehaviour<InterstitialController>.Instance.InterstitialAllowed)
        {
            GenericSingletonMonoBehaviour<InterstitialController>.Instance.ShowInterstitial("Settings Button", SettingsButtonAction);
        }
        else
        {
            ButtonPressedAnim(go, SettingsButtonAction);
        }
    }
    private void SettingsButtonAction()
    {
        settingsPanel.SetActive(true);
        // The settings panel is switched on before mainMenuPanel slides right by screenWidth, so
        // it is visible during the slide. menuPanel is hidden only once the slide ends.
        mainMenuPanel.transform.ZKlocalPositionTo(new Vector3(screenWidth, 0f, 0f), menuSlideAnimTime).setEaseType(settingsSlideEaseType).setCompletionHandler(
                value =>
                {
                    menuPanel.SetActive(false);
                }).start();
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_HOME_OPTIONS_TAPPED);
    }
    #endregion
    #region tutorial

    /// <summary>
    /// Both tutorial handlers do nothing when called.
    /// </summary>
    public void TutorialButtonClick(GameObject go)
    {
    }

    public void TutorialSettingsButtonClick(GameObject go)
    {
    }

    #endregion
    #region settings
    public void HomeButtonPauseClick(GameObject go)
    {
        AudioManager.TriggerSfx("Back_To_Main_Menu");
        if (GenericSingletonMonoBehaviour<InterstitialController>.Instance.IsNewVersionEnabled &&
            GenericSingletonMonoBehaviour<InterstitialController>.Instance.InterstitialAllowed)
        {
            GenericSingletonMonoBehaviour<InterstitialController>.Instance.ShowInterstitial("Home Button", HomeButtonPauseAction);
        }
        else
        {
            ButtonPressedAnim(go, HomeButtonPauseAction);
        }
    }
    private void HomeButtonPauseAction()
    {
        backgroundMenu.SetActive(true);
        pausePanel.SetActive(false);
        // Clearing isGameOver lets the restart check pass through its !isGameOver side.
        isGameOver = false;
        menuPanel.SetActive(true);
        UIEventController.TriggerCameraMenuInPlay();
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_PAUSE_HOME_TAPPED);
    }

    public void HomeButtonBoosterClick(GameObject go)
    {
        AudioManager.TriggerSfx("Back_To_Main_Menu");
        ButtonPressedAnim(go, HomeButtonBoosterAction);
    }
    private void HomeButtonBoosterAction()
    {
        backgroundMenu.SetActive(true);
        menuPanel.SetActive(true);
        isGameOver = false;
        StopSFXLoops();
        UIEventController.TriggerCameraMenuInPlay();
    }

    public void HomeButtonSettingsClick(GameObject go)
    {
        AudioManager.TriggerSfx("Button_Tap");
        ButtonPressedAnim(go, HomeButtonSettingsAction);
    }
    private void HomeButtonSettingsAction()
    {
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_OPTIONS_CLOSED);
        menuPanel.SetActive(true);
        // The reverse of SettingsButtonAction: the menu slides back to the origin, and settings
        // are hidden once the slide ends.
        mainMenuPanel.transform.ZKlocalPositionTo(new Vector3(0f, 0f, 0f), menuSlideAnimTime).setEaseType(menuSlideEaseType).setCompletionHandler(
           value =>
           {
               settingsPanel.SetActive(false);
           }).start();
    }

    #endregion

    #region game over
    public void HomeButtonOverClick(GameObject go)
    {
        GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_GAMEOVER_HOME_TAPPED);
        AudioManager.TriggerSfx("Back_To_Main_Menu");

        // Acts only after game over, when restart is allowed and no level-up is in progress. The
        // analytics event and the sound still fire when it does not act.
        if (!isLevelUp && isGameOver && canRestart)
        {
            ButtonPressedAnim(go, HomeButtonOverAction);
        }
    }
    private void HomeButtonOverAction()
    {
        backgroundMenu.SetActive(true);
        isGameOver = false;
        // A clean start with the score at 0, so the next Play begins a new run.
        isCleanStart = true;
        OnScoreUpdated(0);

        gameOverPanel.SetActive(false);
        gamePanel.SetActive(false);
        UIEventController.TriggerClearGame();
        UIEventController.TriggerCameraMenuInPlay();
    }
    #endregion



    #region Camera Events

    public void OnCameraMenuInEnded()
    {
        menuPanel.SetActive(true);

        mainQuad.SetActive(false);
    }

    #endregion

    private void OnGameOver()
    {
        if (bannerRoutine != null)
        {
            StopCoroutine(bannerRoutine);
        }
        GenericSingletonMonoBehaviour<AdController>.Instance.ShowBanner(false);


        // The game-over event is raised before the panels switch and before isGameOver and
        // canRestart are set.
        UIEventController.TriggerGameOverAppeared();
        gamePanel.SetActive(false);
        gameOverPanel.SetActive(true);
        mainQuad.SetActive(true);
        isGameOver = true;
        // Restart and the game-over home button become usable after any game over.
        canRestart = true;
        StopSFXLoops();

        GenericSingletonMonoBehaviour<LeafController>.Instance.PauseParticles(true);
    }

    private void OnCanPauseGame(bool isTrue)
    {
        canPause = isTrue;
    }

    private void OnScoreUpdated(int score)
    {
        this.score = score;
        UpdateScoreTexts();
    }

    private void OnHighscoreUpdated(int highscore)
    {
        highScore = highscore;
        UpdateHighscoreTexts();
    }

    private void UpdateScoreTexts()
    {
        // Unassigned entries in the array are skipped.
        foreach (var t in scoreTexts)
        {
            if (t != null)
            {
                t.text = score.ToString();
            }
        }

    }

    private void UpdateHighscoreTexts()
    {
        foreach (var t in highscoreTexts)
        {
            if (t != null)
            {
                t.text = highScore.ToString();
            }
        }
    }

    private void OnNewHighscore()
    {
        foreach (var t in highscoreTexts)
        {
            // Each highscore text shows the localized new-highscore string instead of a number,
            // until UpdateHighscoreTexts writes the number again.
            t.text = newHighScoreTrText.Text;
        }
        UpdateScoreTexts();
    }

    #region booster

    public void OnBoosterPointSet(int boosterPoint)
    {
        // Stores the booster points given by the caller.
        tempBoosterPoints = boosterPoint;
    }


    #endregion



    #region xp

    public void OnXPAdd(int xp)
    {
        // Any XP gain lets the player restart.
        canRestart = true;
    }

    public void OnLevelUp(int newLevel, int extraXPs)
    {
        // Only the first level-up after Awake clears isGameStart and allows restart. Every later
        // one sets isLevelUp, which blocks restart and game-over home until OnLevelUpStateExit.
        if (isGameStart)
        {
            this.newLevel = newLevel;
            this.extraXPs = extraXPs;

            isGameStart = false;
            canRestart = true;
        }
        else
        {
            this.newLevel = newLevel;
            this.extraXPs = extraXPs;

            isLevelUp = true;
        }

        // The first two unlock levels match only by exact equality, while the third matches any
        // higher level. A level between the thresholds leaves maxBoosterPoint unchanged.
        if (newLevel == BoosterParameters.firstboosterSectionUnlockLevel)
        {
            maxBoosterPoint = BoosterParameters.firstSectionPoint;
        }
        else if (newLevel == BoosterParameters.secondboosterSectionUnlockLevel)
        {
            maxBoosterPoint = BoosterParameters.secondSectionPoint;
        }
        else if (newLevel >= BoosterParameters.thirdboosterSectionUnlockLevel)
        {
            maxBoosterPoint = BoosterParameters.thirdSectionPoint;
        }

        newLevelTextReward.text = this.newLevel.ToString();
    }

    private void OnLevelUpStateExit()
    {
        isLevelUp = false;
    }

    #endregion
    #region utility
    public void ButtonPressedAnim(GameObject go, System.Action act)
    {
        // Calls act at once and on the same call. go is not used, which is why the back-button
        // paths can pass null.
        act();
    }
    #endregion

    #region OnESCButtonPress

    private void OnBackButtonPressed()
    {
        // Checks the panels in a fixed order: pause, game over, settings, gameplay, main menu.
        // Only the first active one handles the key.
        if (pausePanel.activeSelf)
        {
            ContinueButtonAction();
        }
        else if (gameOverPanel.activeSelf)
        {

            if (GenericSingletonMonoBehaviour<RateController>.Instance.HasOpenPanel)
            {
                GenericSingletonMonoBehaviour<RateController>.Instance.OnBackButtonPressed();


            }
            else
            { HomeButtonOverClick(null); }

        }
        else if (settingsPanel.activeSelf)
        {
            if (GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled)
            {

                GenericSingletonMonoBehaviour<OverlayManager>.Instance.OnBackPressed();
            }
            else
            {
                HomeButtonSettingsClick(null);
            }
        }
        else if (pauseButton.activeInHierarchy)
        {
            // Cancelling an active booster session comes first, then closing booster panels, then
            // the overlay. Pausing happens only when none of these apply and no undo panel is
            // open.
            if (boosterIsInSession && !GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.HasOpenPanel)
            {
                UIEventController.TriggerBoosterDisabled(boosterInSession);


            }
            else if (GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.HasOpenPanel)
            {

                GenericSingletonMonoBehaviour<BoosterPanelManager>.Instance.CloseAllPanels();
            }
            else if (GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled)
            {
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.OnBackPressed();


            }
            else if (!GenericSingletonMonoBehaviour<UnDoController>.Instance.IsPanelOpen)
            {
                PauseButtonClick(null);


            }


        }
        else if (menuPanel.activeSelf)
        {
            if (GenericSingletonMonoBehaviour<RateController>.Instance.HasOpenPanel)
            {
                GenericSingletonMonoBehaviour<RateController>.Instance.OnBackButtonPressed();


            }
            else
            {
                // Saves the player data before quitting, so the quit does not lose progress.
                GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();
                Application.Quit();


            }
        }
    }

    private IEnumerator QuitAfter()
    {
        // Saves first, then waits one second of scaled time before quitting.
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();

        yield return new WaitForSeconds(1f);
        Application.Quit();
    }
    #endregion
    #region Utility

    /// <summary>
    /// act runs once counter reaches frameCount. For example, a count of 3 yields three times and
    /// runs act on the fourth resume, while a count of 0 runs act inside the StartCoroutine call
    /// itself.
    /// </summary>
    private IEnumerator DoAfterFrame(int frameCount, System.Action act)
    {
        var counter = 0;
        while (true)
        {
            if (counter == frameCount)
            {
                act();
                break;
            }
            counter++;
            yield return null;
        }
    }

    private IEnumerator DoAfterSeconds(float seconds, System.Action act)
    {
        // WaitForSeconds uses scaled time, so a time scale of 0 holds the action back.
        yield return new WaitForSeconds(seconds);
        act();
    }

    #endregion

    #region Booster Check

    private void OnBoosterSessionStarted(Booster booster, bool value)
    {
        // Stored only for OnBackButtonPressed, which sends the back press to this booster when no
        // booster panel is open.
        boosterIsInSession = value;
        boosterInSession = booster;
    }
    #endregion
}
