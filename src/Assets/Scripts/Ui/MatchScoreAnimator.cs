/*
 * Pops a score number into view. It scales up from zero over 0.2 s with BackOut, waits 0.2 s,
 * rises 100 units over 0.2 s and then hides. A coroutine started when the scale-up ends fades the
 * alpha out alongside the rise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31.ZestKit;
using TMPro;

public class MatchScoreAnimator : MonoBehaviour
{
    private TextMeshProUGUI scoreText;

    private RectTransform rectTM;

    private TweenChain chain;

    private IEnumerator routine;

    void Awake()
    {
        rectTM = GetComponent<RectTransform>();
        scoreText = GetComponent<TextMeshProUGUI>();
        // The text stays hidden until the first TriggerAnimation.
        scoreText.enabled = false;
    }

    public void TriggerAnimation(int score, Color color)
    {
        // A new trigger cuts off any running chain and fade, then resets position, alpha and
        // scale, so overlapping scores restart cleanly.
        if (chain != null && chain.isRunning())
        {
            chain.stop(true);
        }
        if (routine != null)
        {
            StopCoroutine(routine);
        }
        scoreText.text = score.ToString();
        scoreText.outlineColor = color;
        rectTM.anchoredPosition = Vector2.zero;
        scoreText.alpha = 1;
        rectTM.localScale = Vector3.zero;
        scoreText.enabled = true;
        chain = new TweenChain();
        chain.appendTween(rectTM.ZKlocalScaleTo(Vector3.one, .2f).setEaseType(EaseType.BackOut).setCompletionHandler(delegate(ITween<Vector3> val)
        {
            {
                // The fade begins when the scale-up finishes (0.2 s). It then waits 0.2 s to line
                // up with the delayed rise.
                routine = FadeRoutine();
                StartCoroutine(routine);
            }
        })).appendTween(rectTM.ZKanchoredPositionTo((Vector2.up * 100), .2f).setEaseType(EaseType.Linear).setDelay(.2f).setCompletionHandler(delegate(ITween<Vector2> value)
        {
            scoreText.enabled = false;
        }));
        chain.start();
    }

    private IEnumerator FadeRoutine()
    {
        yield return new WaitForSeconds(.2f);
        while(true)
        {
            // Alpha drops by 5 per second, so it goes from 1 to 0 in about 0.2 s. That ends near
            // 0.6 s, when the rise also ends and disables the text.
            scoreText.alpha -= (Time.deltaTime * 10f) / 2f;
            if (scoreText.alpha <= 0)
            {
                break;
            }
            yield return null;
        }
    }
}
