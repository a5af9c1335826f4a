/*
 * Animates the end-of-run score screen. About 0.3 s after the object is enabled, it counts the
 * score text up from 0 to targetScore. If the run is a high score and not the first run, it then
 * plays a white flash, fireworks, a sun graphic and a shrinking best-score badge. Static fields
 * (highScore, targetScore, oldBestScore) carry the run's result in, and OnEnable reads them.
 * UITween may also call StartAnimation directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class XPBarAnimator : MonoBehaviour
{
    public static bool highScore = true;

    [SerializeField]
    private Image screenshotImage;

    [SerializeField]
    private GameObject japaneseSun;

    [SerializeField]
    private float glowFadeTime = 1f;

    private float threshold = 0.9f;

    [SerializeField]
    private Text scoreText;

    [SerializeField]
    private Text titleText;

    [SerializeField]
    private Text bestScoreText;

    [SerializeField]
    private Image character;

    [SerializeField]
    private Image whiteImage;

    [SerializeField]
    private float animationTime;

    [SerializeField]
    private EaseType glowFadeEaseType;

    [SerializeField]
    private int currentScore;

    [SerializeField]
    private EaseType giftFadeType;

    [SerializeField]
    private float whiteImageAnimationTime;
    [SerializeField]
    private EaseType whiteImageEaseType;

    [SerializeField]
    private float bestScoreAnimationTime;
    [SerializeField]
    private float scoreIncreaseAnimationTime;

    [SerializeField]
    private EaseType bestScoreEaseType;

    [SerializeField]
    private GameObject fireWorks1;

    private Dictionary<Transform, bool> childrens = new Dictionary<Transform, bool>();
    private bool hasReward;
    public static int targetScore;
    public static int oldBestScore;
    private SmoothedFloat stripDistance;
    private SmoothedFloat smoothScore;
    private DynamicLocalizedText yourScoreTrText;
    private DynamicLocalizedText highScoreTrText;

    public static bool incremental;

    private int managedNewLevel;
    /// <summary>
    /// Chooses the character sprite and title from highScore and the run count. On the first run,
    /// the best-score label shows this run's score, because no earlier best exists.
    /// </summary>
    private void OnEnable()
    {
        incremental = false;
        yourScoreTrText = new DynamicLocalizedText("yourscoretitle");
        highScoreTrText = new DynamicLocalizedText("newhighscorebig");
        if (highScore && GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetRunCount() > 1)
        {
            character.sprite = GenericSingletonMonoBehaviour<SpriteHandler>.Instance.characterWithReward;
            titleText.text = highScoreTrText.Text;
        }
        else
        {
            character.sprite = GenericSingletonMonoBehaviour<SpriteHandler>.Instance.characterWithHeart;
            titleText.text = yourScoreTrText.Text;
        }
        if (GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetRunCount() == 1)
        {
            bestScoreText.text = targetScore.ToString();
        }
        else
        {
            bestScoreText.text = oldBestScore.ToString();
        }
        scoreText.text = "0";

        // The count-up is delayed by 0.3 s on the Game countdown scope rather than started
        // immediately.
        TimerUtility.Instance.RegisterTimer(0.3f, CountdownScope.Game, (p) =>
        {
            StartAnimation();
        });
    }

    private IEnumerator ScreenshotRoutine()
    {
        string ScreenshotName = "screenshot.png";
        string screenShotPath = "file:///" + Application.persistentDataPath + "/" + ScreenshotName;
        WWW www = new WWW(screenShotPath);
        yield return www;
    }

    /// <summary>
    /// Turns the effects off so a later enable starts without fireworks or the sun showing.
    /// </summary>
    private void OnDisable()
    {
        fireWorks1.SetActive(false);
        japaneseSun.SetActive(false);
    }

    /// <summary>
    /// Sets up a linear SmoothedFloat from 0 to targetScore over scoreIncreaseAnimationTime. Each
    /// call replaces smoothScore and starts a fresh count-up coroutine.
    /// </summary>
    public void StartAnimation()
    {
        smoothScore = new SmoothedFloat(0, scoreIncreaseAnimationTime);
        smoothScore.easeType = EaseType.Linear;
        smoothScore.resetFromAndToValues(0, targetScore);
        StartCoroutine(ScoreIncreaseRoutine());
    }

    /// <summary>
    /// Shows the truncated smoothed value each frame. It stops when that value equals targetScore,
    /// so a target of 0 ends on the first frame, and it runs the high-score sequence first when the
    /// high-score conditions hold.
    /// </summary>
    private IEnumerator ScoreIncreaseRoutine()
    {
        AudioManager.TriggerSfx("Scoreboard_Update");
        while (true)
        {
            scoreText.text = ((int)smoothScore.value).ToString();
            if ((int)smoothScore.value == targetScore)
            {
                if (highScore && GenericSingletonMonoBehaviour<AnalyticsController>.Instance.GetRunCount() > 1)
                {
                    yield return StartCoroutine(HighScoreRoutine());
                }
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The white overlay starts fully opaque and fades to 0, then disables itself. The best-score
    /// parent jumps to 3x scale and eases back toward 1.
    /// </summary>
    private IEnumerator HighScoreRoutine()
    {
        whiteImage.enabled = true;
        Color color = whiteImage.color;
        color.a = 1;
        whiteImage.color = color;
        whiteImage.ZKalphaTo(0, whiteImageAnimationTime).setEaseType(whiteImageEaseType).setCompletionHandler(value =>
        {
            whiteImage.enabled = false;
        }).start();

        AudioManager.TriggerSfx("New_Highscore");
        character.sprite = GenericSingletonMonoBehaviour<SpriteHandler>.Instance.characterWithReward;

        StartCoroutine(FireWorksRoutine());

        bestScoreText.text = targetScore.ToString();

        RectTransform tm = bestScoreText.transform.parent.gameObject.GetComponent<RectTransform>();

        tm.localScale = 3 * Vector2.one;
        japaneseSun.SetActive(true);
        titleText.text = highScoreTrText.Text;

        // Each frame moves the scale a Time.deltaTime * bestScoreAnimationTime fraction of the
        // remaining gap. With a value of 6 at 60 fps, that is about 10% per frame, so a larger
        // value shrinks faster. The loop stops within 0.01 of unit scale.
        while (true)
        {
            if (((Vector2)tm.localScale - Vector2.one).magnitude < 0.01)
            {
                break;
            }
            tm.localScale = Vector3.Lerp(tm.localScale, Vector3.one, Time.deltaTime * bestScoreAnimationTime);
            yield return null;
        }
    }

    /// <summary>
    /// Fireworks stay on for 10 seconds, unless OnDisable turns them off first.
    /// </summary>
    private IEnumerator FireWorksRoutine()
    {
        fireWorks1.SetActive(true);
        yield return new WaitForSeconds(10);
        fireWorks1.SetActive(false);
    }
}
