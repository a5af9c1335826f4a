/*
 * Slides a panel offering an undo by watching a video in from x = -2002 to the anchor origin over
 * 0.3 s, and back out again. Pop also turns on the overlay's clicks and gradient darkening and
 * highlights the panel; closing reverses these only after the slide-out ends. PopWithoutDarkening
 * does the same slide but leaves the overlay and highlight untouched. Awake must run first,
 * because it caches the RectTransform and highlight component that the slides use.
 */
using UnityEngine;
using Prime31.ZestKit;
using System;

public class UnDoPanelController : MonoBehaviour,IListener<int>
{
    public event Action OnWatchVideoPressed;

    private DynamicLocalizedText localizedText;

    private RectTransform tm;

    private IHightlightable highlightable;
    private void Awake()
    {
        localizedText = new DynamicLocalizedText("undopaneltext");
        tm = GetComponent<RectTransform>();
        highlightable = GetComponent<UIHighlightItem>();
    }
    /// <summary>
    /// Backing field for Pop. It takes the new value at once, before any slide-out has finished.
    /// </summary>
    private bool pop;
    public bool Pop
    {
        get
        {
            return pop;
        }
        set
        {
            // The panel is placed off-screen before activation work finishes, so the slide always
            // starts from the same spot.
            if (value)
            {
                gameObject.SetActive(value);
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
                tm.anchoredPosition = new Vector2(-2002, 0);
                GenericSingletonMonoBehaviour<OverlayManager>.Instance.GradDarkeningEnabled = true;
                Highlight = true;
                tm.ZKanchoredPositionTo(Vector2.zero, 0.3f)
                    .setCompletionHandler(param =>
                    {

                    })
                    .start();
            }

            else
            {
                tm.ZKanchoredPositionTo(new Vector2(-2002, 0), 0.3f)
                    .setCompletionHandler(param =>
                    {
                        // The captured value is false here, so this deactivates the panel after it
                        // has slid off.
                        this.gameObject.SetActive(value);
                        highlightable.Reset();
                        GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
                        GenericSingletonMonoBehaviour<OverlayManager>.Instance.GradDarkeningEnabled = false;
                        Highlight = false;
                    })
                    .start();
            }
            pop = value;
        }
    }

    /// <summary>
    /// No getter, and pop is not updated, so Pop does not reflect panels shown this way.
    /// </summary>
    public bool PopWithoutDarkening
    {
        set
        {
            if(value)
            {
                gameObject.SetActive(value);
                tm.anchoredPosition = new Vector2(-2002, 0);
                tm.ZKanchoredPositionTo(Vector2.zero, 0.3f)
                    .setCompletionHandler(param =>
                    {

                    })
                    .start();

            }
            else
            {
                tm.ZKanchoredPositionTo(new Vector2(-2002, 0), 0.3f)
                   .setCompletionHandler(param =>
                   {
                       this.gameObject.SetActive(value);
                   })
                   .start();
            }
        }
    }
    public void OnValueChanged(int value)
    {
        
    }

    public bool Highlight
    {
        set
        {
            if(value)
            {
                GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(highlightable);
            }
            else
            {
                highlightable.Reset();
            }
        }
    }

    /// <summary>
    /// Only false has an effect, hiding the panel at once with no slide; true is ignored.
    /// </summary>
    public bool EnablePanel
    {
        set
        {
            if (!value)
                gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Plays the tap sound, then raises OnWatchVideoPressed only when something is subscribed.
    /// </summary>
    public void OnWatchVideoButtonPressed()
    {
        AudioManager.TriggerSfx("Button_Tap");
        if (OnWatchVideoPressed != null)
        {
            OnWatchVideoPressed();
        }
    }

    /// <summary>
    /// Slides the panel out through Pop, which also clears the overlay state once the slide ends.
    /// </summary>
    public void OnCloseButtonPressed()
    {
        AudioManager.TriggerSfx("Button_Tap");
        Pop = false;
    }
}
