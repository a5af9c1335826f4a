/*
 * Drives the score board: it shows the score, counts the displayed number toward a new value and
 * plays a new-high-score celebration. OnScoreChanged is the main entry. After a delay it retargets
 * a SmoothedFloat and starts ScoreRoutine, which shows the truncated value each frame. It also
 * decides at once, against the saved high score, whether AnimationEnabled turns the celebration on
 * or off. Animate slides the icon, runs four chained scale stages on the score panel and lights
 * the fireworks. OnEnable sets the static instance and subscribes to high-score updates, and
 * OnDisable releases that subscription.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class ScoreAnimatorController : MonoBehaviour
{
    [Header("Tween Parameters")]
    [SerializeField] private float iconSlideTime = .3f;
    [SerializeField] private GameObject icon;
    [SerializeField] private Text bestText;
    [SerializeField] private RectTransform scorePanel;
    [SerializeField] private List<GameObject> fireWorksList;
	[SerializeField] Image Holder;

    [SerializeField] private HorizontalLayoutGroup layout;
    [SerializeField] private VerticalLayoutGroup verticalLayout;
    [SerializeField] ContentSizeFitter contentSizeFitter;

    [SerializeField] private EaseType iconSlideEaseType;

    [SerializeField] private float firstPanelScaleTime;
    [SerializeField] private EaseType firstPanelScaleEaseType; 
    [SerializeField] private float firstScale;
    [SerializeField] private float firstScaleOffset;

    [SerializeField] private float secondPanelScaleTime;
    [SerializeField] private EaseType secondPanelScaleEaseType;
    [SerializeField] private float secondScale;
    [SerializeField] private float secondScaleOffset;

    [SerializeField] private float thirdPanelScaleTime;
    [SerializeField] private EaseType thirdPanelScaleEaseType;
    [SerializeField] private float thirdScale;
    [SerializeField] private float thirdScaleOffset;

    [SerializeField] private float fourthPanelScaleTime;
    [SerializeField] private EaseType fourthPanelScaleEaseType;
    [SerializeField] private float fourthScale;

    /// <summary>
    /// Anchored position of the score panel before the celebration moves it. Every stage of Animate
    /// offsets from it, and the last stage returns the panel here.
    /// </summary>
    Vector2 panelFirstPos;

    /// <summary>
    /// Last score shown or targeted; OnScoreChanged counts from it to the new value.
    /// </summary>
    int score = 0;

    [SerializeField] RectTransform scoreBoard;

    [SerializeField] Text scoreText;
    [SerializeField] Text bestScoreText;

    SmoothedFloat smoothFloat;

    /// <summary>
    /// Overwritten by whichever controller was enabled last, so Instance refers to the most
    /// recently enabled one.
    /// </summary>
    static ScoreAnimatorController instance;
    public static ScoreAnimatorController Instance { get { return instance; } }

    void OnEnable()
    {
        bestText.gameObject.SetActive(false);
        instance = this;
        animationEnabled = false;
        panelFirstPos = scorePanel.anchoredPosition;
        // A saved run score above the saved high score marks a new best: the label is hidden and
        // the flag is set without animating. Otherwise the label is shown at full alpha.
        SetInitialState(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore < GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints);
        UIEventController.OnHighscoreUpdated += OnHighscoreUpdated;
    }

    void OnDisable()
    {
        UIEventController.OnHighscoreUpdated -= OnHighscoreUpdated;
    }

    void Start()
    {
        // Created in Start, not OnEnable. The timer callback in OnScoreChanged uses it, so that
        // callback relies on Start having run first.
        smoothFloat = new SmoothedFloat(0, 0.4f);
    }

    void OnHighscoreUpdated(int bestScore)
    {
        bestScoreText.text = bestScore.ToString();
    }

    private bool animationEnabled;

    public bool AnimationEnabled
    {
        get { return animationEnabled; }
        // Only a change of state acts. False to true starts the celebration, and true to false
        // restores the label. Assigning the current value again does nothing, so setting true
        // twice plays the sequence once.
        set
        {
            if (value && !animationEnabled)
            {
                animationEnabled = true;
                Animate(value);
            }
            else if (!value && animationEnabled)
            {
                animationEnabled = false;
                Animate(false);
            }
        }
    }

    /// <summary>
    /// Each frame shows the truncated smoothed value. It stops once that equals score and writes
    /// score itself as the final text. The check is an exact equality, so it keeps running until
    /// the value truncates to exactly score.
    /// </summary>
    IEnumerator ScoreRoutine()
    {
        while (true)
        {
            if ((int)smoothFloat.value == score)
            {
                scoreText.text = score.ToString();
                break;
            }
            else
            {
                scoreText.text = ((int)smoothFloat.value).ToString();
            }
            yield return null;
        }
    }

    public void SetScore(int score)
    {
        // Sets the target and the text directly with no counting, and shows the best label through
        // SetInitialState(false).
        this.score = score;
        scoreText.text = score.ToString();
        SetInitialState(false);
    }

    public void OnScoreChanged(int score, float delay)
    {
        // Only the visible count and the board punch wait for delay. The celebration decision
        // below runs as soon as this method is called.
        TimerUtility.Instance.RegisterTimer(delay, CountdownScope.Game, (val) =>
        {
            // With a stored 40 and a new 65, the smoothed value is reset to run from 40 to 65, and
            // ScoreRoutine samples it.
            smoothFloat.resetFromAndToValues(this.score, score);

            this.score = score;

            StartCoroutine(ScoreRoutine());
            AudioManager.TriggerSfx("Scoreboard_Update");
            // Stretches the board vertically to 1.3 with a punch ease over 0.4 s, then eases it
            // back to unit scale over another 0.4 s.
            scoreBoard.ZKlocalScaleTo(new Vector3(1f, 1.3f, 1), 0.4f).setEaseType(EaseType.Punch).setCompletionHandler((val1) =>
            {
                scoreBoard.ZKlocalScaleTo(Vector3.one, 0.4f).setEaseType(EaseType.ExpoOut).start();
            }).start();

        });
        // A zero score resets everything. A score above the saved high score, such as 150 against
        // 120, turns the celebration on. An equal or lower score turns it off.
        if (score == 0)
        {
            AnimationEnabled = false;
            SetInitialState(false);
            // Called directly as well as through the property, so the label is restored even when
            // the flag was already false.
            Animate(false);
        }
        else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore < score)
        {
            AnimationEnabled = true;

        }
        else
        {
            AnimationEnabled = false;
        }
    }

    void SetInitialState(bool value)
    {
        if (value)
        {
            // When value is true, the best label is made transparent and hidden. The backing field
            // is set directly, so a later AnimationEnabled = true does not call Animate.
            Color col = bestText.color;
            col.a = 0;
            bestText.color = col;

            bestText.gameObject.SetActive(false);
            animationEnabled = true;
        }
        else
        {
            Color col = bestText.color;
            col.a = 1;
            bestText.color = col;
            // The best label appears only once a nonzero high score is saved.
            if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore != 0)
                bestText.gameObject.SetActive(true);
        }
    }

    void Animate(bool value)
    {
        if (value)
        {
            // Nothing plays on the first run reported by analytics, although the caller has
            // already set the flag.
            if (GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetRunCount() == 1) return;
            AudioManager.TriggerSfx("New_Highscore2");

            // Recaptured each time, so the final stage returns the panel to where it was when this
            // celebration began.
            panelFirstPos = scorePanel.anchoredPosition;

            // The layout groups and size fitter are switched off so they don't override the
            // tweened positions and scales. The fourth stage's completion switches them back on.
            layout.enabled = false;
            verticalLayout.enabled = false;
            contentSizeFitter.enabled = false;
            // The icon's x target is half the Holder's width; y is fixed.
            Vector2 targetPosition = new Vector2(Holder.GetComponent<RectTransform>().sizeDelta.x * .5f, -43.46f);
            icon.GetComponent<RectTransform>().ZKanchoredPositionTo(targetPosition, iconSlideTime).setEaseType(iconSlideEaseType).setCompletionHandler((val1) =>
            {
                // Each scale stage starts from the previous stage's completion handler. Alongside
                // each one, a position tween with the same duration and ease moves the panel to
                // panelFirstPos plus that stage's vertical offset. The fourth stage has no offset
                // and returns to panelFirstPos.
                scorePanel.ZKlocalScaleTo(Vector3.one * firstScale, firstPanelScaleTime).setEaseType(firstPanelScaleEaseType).setCompletionHandler((val2)=>
                 {
                     scorePanel.ZKlocalScaleTo(Vector3.one * secondScale, secondPanelScaleTime).setEaseType(secondPanelScaleEaseType).setCompletionHandler((val3)=>
                     {
                         scorePanel.ZKlocalScaleTo(Vector3.one * thirdScale, thirdPanelScaleTime).setEaseType(thirdPanelScaleEaseType).setCompletionHandler((val4)=>
                         {
                             scorePanel.ZKlocalScaleTo(Vector3.one * fourthScale, fourthPanelScaleTime).setEaseType(fourthPanelScaleEaseType).setCompletionHandler((val5)=>
                             {
                                 layout.enabled =true;
                                 verticalLayout.enabled = true;
                                 contentSizeFitter.enabled = true;
                             }).start();

                             scorePanel.ZKanchoredPositionTo(panelFirstPos, fourthPanelScaleTime).setEaseType(fourthPanelScaleEaseType).start();
                             
                         }).start();
                         scorePanel.ZKanchoredPositionTo(panelFirstPos + new Vector2(0, thirdScaleOffset), thirdPanelScaleTime).setEaseType(thirdPanelScaleEaseType).start();

                     }).start();
                     scorePanel.ZKanchoredPositionTo(panelFirstPos + new Vector2(0, secondScaleOffset), secondPanelScaleTime).setEaseType(secondPanelScaleEaseType).start();
                 }).start();
                scorePanel.ZKanchoredPositionTo(panelFirstPos + new Vector2(0, firstScaleOffset), firstPanelScaleTime).setEaseType(firstPanelScaleEaseType).start();
                 // Fireworks start when the icon slide finishes, together with the first scale
                 // stage.
                 StartCoroutine(FireworksRoutine());
            }).start();
            // The best label fades out in a third of the icon slide time, 0.1 s for the default
            // 0.3 s, and is deactivated when the fade completes.
            bestText.ZKalphaTo(0, iconSlideTime / 3).setEaseType(iconSlideEaseType).setCompletionHandler((val)=>
            {
                bestText.gameObject.SetActive(false);
            }).start();
        }
        else
        {
            if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.HighScore != 0)
                bestText.gameObject.SetActive(true);
            layout.enabled = true;
            Color tempCol = bestText.color;
            tempCol.a = 1;
            bestText.color = tempCol;
        }
    }

    IEnumerator FireworksRoutine()
    {
        // Every firework object is shown, then hidden after 10 seconds. Each call waits on its own
        // timer.
        fireWorksList.ForEach(item => item.SetActive(true));
        yield return new WaitForSeconds(10f);
        fireWorksList.ForEach(item => item.SetActive(false));
    }
}
