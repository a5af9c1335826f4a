/*
 * Slides a rate prompt in from the right and out to the left with ZestKit tweens on its
 * RectTransform, and raises its two button taps as events. InitializePanel must run before Pop is
 * set, because it caches the RectTransform the tweens move.
 */
using System;
using UnityEngine;

using Prime31.ZestKit;

public class RatePanel : MonoBehaviour
{
    RectTransform tm;
    private bool pop;
    public event Action OnRated;
    public event Action OnRatePanelClosed;

    public void InitializePanel()
    {
        tm = GetComponent<RectTransform>();
        tm.anchoredPosition = Vector2.right * 2200f;
        tm.localScale = Vector3.one;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Setting true activates the object and tweens it from x = 2200 to 0 in 0.3 s. Setting false
    /// tweens it to x = -2200 and deactivates it only when that tween completes. The flag changes
    /// immediately, so Pop reads false while the panel is still sliding out.
    /// </summary>
    public bool Pop
    {
        set
        {
            if (value)
            {
                gameObject.SetActive(true);
                tm.anchoredPosition = Vector2.right * 2200f;
                tm.ZKanchoredPositionTo(Vector2.zero, 0.3f).setEaseType(EaseType.QuadIn).setCompletionHandler(val =>
                {
                }).start();
            }
            else
            {
                tm.ZKanchoredPositionTo(-Vector2.right * 2200, 0.3f).setEaseType(EaseType.QuadOut).setCompletionHandler(val =>
                {
                    gameObject.SetActive(false);
                }).start();
            }

            pop = value;
        }
        get { return pop; }
    }

    public void OnRateButtonPressed()
    {
        AudioManager.TriggerSfx("Call_To_Action_Button_Tap");
        OnRated();
    }

    public void OnCloseButtonPressed()
    {
        AudioManager.TriggerSfx("Panel_Closed");
        OnRatePanelClosed();
    }
}
