/*
 * Shows per-move score feedback: a multiplier badge and a cascade or multi-match label pop in,
 * drift up and fade while the move's points are collected. Initialize must run first, since it
 * caches the label text components, the badge transform and the rest positions the tweens start
 * from. TriggerCascade and TriggerMultiMatch add points through TriggerScore, then schedule the
 * badge at 0.75 s and their label at 0.95 s. FinishAnimations closes the panel: once both labels
 * have popped in, it hands the total to TurnManager after a delay, pops the RacoonDialogController
 * and clears AnimationIsInProgress. With AnimationsDisabled, points still accumulate, no tweens
 * run, and closing reports immediately.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Prime31.ZestKit;
using System;

public class ScoreFeedbackPanel : MonoBehaviour
{
    [SerializeField] private RectTransform multimatchPanelTm;
    [SerializeField] private RectTransform cascadePanelTm;

    private TextMeshProUGUI multimatchText;
    private TextMeshProUGUI cascadeText;

    [SerializeField] private TextMeshProUGUI badge;
    private RectTransform badgeTm;
    private Vector2 badgeInitialPos;
    private Vector2 cascadeInitialPos;
    private Vector2 multimatchInitialPos;
    [SerializeField] private EaseType multimatchFadeInEaseType;
    [SerializeField] private EaseType multimatchFadeOutEaseType;
    [SerializeField] private EaseType badgeFadeInEaseType;
    [SerializeField] private EaseType badgeFadeOutEaseType;

    public bool AnimationIsInProgress { get; private set; }

    /// <summary>
    /// True from a move's first TriggerScore until the close. While true, further scores add to the
    /// total instead of replacing it.
    /// </summary>
    private bool scoreIsOpen;

    /// <summary>
    /// Both flags start true, so a close with no label in flight proceeds at once. Each trigger
    /// clears its flag, and the label's scale-in completion sets it again.
    /// </summary>
    private bool multiMatchEnded = true;

    private bool cascadeEnded = true;

    private RectTransform thisRectTM;

    private int score;

    /// <summary>
    /// Kept so a new badge can stop the previous badge's scale/move and fade chains before
    /// restarting them.
    /// </summary>
    TweenChain tmChain;
    TweenChain fadeChain;

    public void Initialize()
    {
        multimatchPanelTm.gameObject.SetActive(false);
        cascadePanelTm.gameObject.SetActive(false);

        thisRectTM = GetComponent<RectTransform>();
        thisRectTM.anchoredPosition = Vector2.zero;

        badgeTm = badge.gameObject.GetComponent<RectTransform>();
        badgeInitialPos = badgeTm.anchoredPosition;
        // The badge starts fully transparent; TriggerBadge fades it in.
        Color tempCol = badge.color;
        tempCol.a = 0;
        badge.color = tempCol;

        cascadeInitialPos = cascadePanelTm.anchoredPosition;
        multimatchInitialPos = multimatchPanelTm.anchoredPosition;

        this.cascadeText = cascadePanelTm.gameObject.GetComponent<TextMeshProUGUI>();
        this.multimatchText = multimatchPanelTm.gameObject.GetComponent<TextMeshProUGUI>();
    }

    /// <summary>
    /// The badge shows 2 * badgeIndex - 1, so the default 2 displays x3 and 3 displays x5.
    /// TriggerMultiMatch shows badgeIndex itself.
    /// </summary>
    public void TriggerCascade(int score, int badgeIndex = 2)
    {
        if (AnimationsDisabled)
        {
            TriggerScore(score);
            return;
        }
        AnimationIsInProgress = true;
        // After the call, the sound plays at 0.4 s, the badge at 0.75 s and the label at 0.95 s.
        AudioManager.TriggerSfxDelayed("Multi_Match", .4f);
        cascadeEnded = false;

        TriggerScore(score);
        TriggerBadge(2 * badgeIndex - 1);
        TimerUtility.Instance.RegisterTimer(.95f, CountdownScope.Game, (param) =>
        {
            // Reset to the rest position, zero scale and full alpha on every trigger, so a label
            // still drifting from an earlier trigger starts over.
            cascadePanelTm.anchoredPosition = cascadeInitialPos;
            cascadePanelTm.localScale = Vector3.zero;

            cascadePanelTm.gameObject.SetActive(true);

            Color tempCol = cascadeText.color;
            tempCol.a = 1;
            cascadeText.color = tempCol;

            TweenChain moveChain = new TweenChain();
            
            // The chain scales the label in over 0.2 s. Its completion marks the cascade ended and
            // starts a 100-unit upward drift. That drift runs alongside the chain's second tween,
            // a 0.44 s fade after a 0.26 s delay.
            moveChain.appendTween(cascadePanelTm.ZKlocalScaleTo(Vector3.one, .2f).setEaseType(multimatchFadeInEaseType).setCompletionHandler((val) =>
              {
                  // Set as soon as the pop-in completes, so closing can proceed while the label is
                  // still drifting and fading.
                  cascadeEnded = true;

                  cascadePanelTm.ZKanchoredPositionTo(cascadeInitialPos + Vector2.up * 100, .44f).setEaseType(multimatchFadeOutEaseType).setDelay(.26f).start();
              }));

            moveChain.appendTween(cascadeText.ZKAlphaTo(0, .44f).setEaseType(multimatchFadeOutEaseType).setDelay(.26f));

            moveChain.start();
        });
    }

    public bool AnimationsDisabled { get; set; }

    public void TriggerMultiMatch(int score, int badgeIndex = 2)
    {
        if (AnimationsDisabled)
        {
            TriggerScore(score);
            return;
        }
        AnimationIsInProgress = true;
        // Same timing as TriggerCascade. The differences are the badge value and that this drives
        // the multi-match flag and label.
        multiMatchEnded = false;
        TriggerScore(score);
        TriggerBadge(badgeIndex);
        AudioManager.TriggerSfxDelayed("Multi_Match", .4f);
        TimerUtility.Instance.RegisterTimer(.95f, CountdownScope.Game, (param) =>
        {
            multimatchPanelTm.anchoredPosition = multimatchInitialPos;

            multimatchPanelTm.gameObject.SetActive(true);
            
            Color tempCol = multimatchText.color;
            tempCol.a = 1;
            multimatchText.color = tempCol;

            multimatchPanelTm.anchoredPosition = multimatchInitialPos;
            multimatchPanelTm.localScale = Vector3.zero;

            TweenChain moveChain = new TweenChain();
            moveChain.appendTween(multimatchPanelTm.ZKlocalScaleTo(Vector3.one, .2f).setEaseType(multimatchFadeInEaseType).setCompletionHandler((val) =>
              {
                  multiMatchEnded = true;

                  multimatchPanelTm.ZKanchoredPositionTo(multimatchInitialPos + Vector2.up * 100, .44f).setEaseType(multimatchFadeOutEaseType).setDelay(.26f).start();
              }));

            moveChain.appendTween(multimatchText.ZKAlphaTo(0, .44f).setEaseType(multimatchFadeOutEaseType).setDelay(.26f));

            moveChain.start();
        });
    }

    /// <summary>
    /// The first call of a move replaces the stored total, and later calls before the close add to
    /// it: 30, then 20, then 50 gives 100. With AnimationsDisabled every call adds, and only the
    /// close resets the total to zero.
    /// </summary>
    public void TriggerScore(int score)
    {
        if (AnimationsDisabled)
        {
            this.score += score;
            return;
        }
        if (scoreIsOpen)
        {

            this.score += score;

            return;
        }
        AnimationIsInProgress = true;
        this.score = score;
        scoreIsOpen = true;
    }

    void TriggerBadge(int badgeIndex)
    {
        // Runs 0.75 s after the trigger. Stopping both earlier chains first means repeated
        // triggers restart the badge instead of overlapping it.
        TimerUtility.Instance.RegisterTimer(.75f, CountdownScope.Game, (para)=>
        {
            if(tmChain!=null)
                tmChain.stop(true, false);
            if (fadeChain != null)
                fadeChain.stop(true, false);

            Color tempColor = badge.color;
            tempColor.a = 0;
            badge.color = tempColor;

            badgeTm.localScale = Vector3.zero;
            badgeTm.anchoredPosition = badgeInitialPos;
            // The text is "x" followed by the number, as in "x3".
            badge.text = "x" + badgeIndex.ToString();
            
            tmChain = new TweenChain();

            // Two chains run in parallel. One scales to 0.9 over 0.2 s, then moves up 100 units
            // over 0.44 s after a 0.46 s delay. The other fades alpha to 1 over 0.2 s, then back
            // to 0 with the same delay and duration.
            tmChain.appendTween(badgeTm.ZKlocalScaleTo(Vector3.one * .9f, .2f).setEaseType(badgeFadeInEaseType));
            tmChain.appendTween(badgeTm.ZKanchoredPositionTo(badgeInitialPos + Vector2.up * 100, .44f).setEaseType(badgeFadeOutEaseType).setDelay(.46f));

            fadeChain = new TweenChain();

            fadeChain.appendTween(badge.ZKAlphaTo(1, .2f).setEaseType(badgeFadeInEaseType));
            fadeChain.appendTween(badge.ZKAlphaTo(0, .44f).setEaseType(badgeFadeOutEaseType).setDelay(.46f).setCompletionHandler(param => { }));
            
            tmChain.start();
            fadeChain.start();
        });
    }

    private void CloseScorePanel()
    {
        if (AnimationsDisabled)
        {
            // Without animations, the total goes straight to TurnManager and the dialog pops
            // immediately.
            GenericSingletonMonoBehaviour<TurnManager>.Instance.OnScoreAdded(score);
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Pop();
            score = 0;
            return;
        }
        if (scoreIsOpen)
        {
            // If both labels have popped in, the total is reported after 0.76 s and the dialog
            // pops after 0.6 s. Otherwise WaitRoutine polls each frame until they have, then
            // reports after 0.2 s.
            if (cascadeEnded && multiMatchEnded)
            {
                if (score != 0)
                {
                    // The total is copied because score is reset to zero right after the timer is
                    // registered, before the callback runs.
                    int addedScore = score;
                    TimerUtility.Instance.RegisterTimer(.76f, CountdownScope.Game, (val) =>
                    {
                        GenericSingletonMonoBehaviour<TurnManager>.Instance.OnScoreAdded(addedScore);
                    });
                }
                TimerUtility.Instance.RegisterTimer(.6f, CountdownScope.Game, (val) =>
                {
                    GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Pop();
                    // AnimationIsInProgress clears only when the dialog pops, so anything waiting
                    // on it also waits these 0.6 s.
                    AnimationIsInProgress = false;
                });
                // Resetting here lets the next move's first TriggerScore start a new total.
                score = 0;
                scoreIsOpen = false;
            }
            else
            {
                StartCoroutine(WaitRoutine(() =>
                {
                    if (score != 0)
                    {
                        int addedScore = score;
                        TimerUtility.Instance.RegisterTimer(.2f, CountdownScope.Game, (val) =>
                        {
                            GenericSingletonMonoBehaviour<TurnManager>.Instance.OnScoreAdded(addedScore);
                        });
                    }
                    TimerUtility.Instance.RegisterTimer(.6f, CountdownScope.Game, (val) =>
                    {
                        GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Pop();
                        AnimationIsInProgress = false;
                    });
                    score = 0;
                    scoreIsOpen = false;
                }));
            }
        }
        else if (GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.WillPop)
        {
            AnimationIsInProgress = true;
            TimerUtility.Instance.RegisterTimer(.2f, CountdownScope.Game, (val) =>
            {
                GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Pop();
                AnimationIsInProgress = false;
                GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Clear();
            });
        }
        else
        {
            GenericSingletonMonoBehaviour<RacoonDialogController>.Instance.Clear();
        }
    }

    /// <summary>
    /// Checks the condition once per frame and runs the action on the first frame it holds, then
    /// ends. If it never holds, it keeps polling until the GameObject is deactivated or destroyed.
    /// </summary>
    IEnumerator DoWhen(Func<bool> func, Action act)
    {
        while (true)
        {
            if (func())
            {
                act();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Same polling as DoWhen, with the condition fixed to both label flags being set.
    /// </summary>
    IEnumerator WaitRoutine(Action act)
    {
        while (true)
        {
            if (cascadeEnded && multiMatchEnded)
            {
                act();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Public entry for closing; the close logic lives in CloseScorePanel.
    /// </summary>
    public void FinishAnimations()
    {
        CloseScorePanel();
    }
}
