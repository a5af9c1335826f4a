/*
 * Slides a panel in from the right to the centre and out to the left with ZestKit tweens. Its
 * buttons raise OnLogin or OnPanelClosed. InitializePanel must run before Pop, because it caches
 * the RectTransform that the tweens move.
 */
using System;
using UnityEngine;
using Prime31.ZestKit;

/// <summary>
/// Reminds the player to log in with Facebook; built like RatePanel.
/// </summary>
public class FBRemindPanel : MonoBehaviour
{
    RectTransform tm;

    private bool pop;

    public event Action OnLogin;

    public event Action OnPanelClosed;

    public void InitializePanel()
    {
        tm = GetComponent<RectTransform>();
        // The panel is parked 2200 units to the right, so the first slide-in starts off screen.
        tm.anchoredPosition = Vector2.right * 2200f;
        tm.localScale = Vector3.one;
        gameObject.SetActive(false);
    }

    public bool Pop
    {
        set
        {
            if (value)
            {
                gameObject.SetActive(true);
                tm.anchoredPosition = Vector2.right * 2200f;
                tm.ZKanchoredPositionTo(Vector2.zero, 0.3f).setEaseType(EaseType.QuadIn).start();
            }
            else
            {
                // The object is deactivated only when the slide-out tween completes, but pop turns
                // false at once.
                tm.ZKanchoredPositionTo(-Vector2.right * 2200, 0.3f).setEaseType(EaseType.QuadOut).setCompletionHandler(val =>
                {
                    gameObject.SetActive(false);
                }).start();
            }
            pop = value;
        }
        get { return pop; }
    }

    public void OnLoginButtonPressed()
    {
        OnLogin();
    }

    public void OnCloseButtonPressed()
    {
        OnPanelClosed();
    }
}
