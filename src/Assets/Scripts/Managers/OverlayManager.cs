/*
 * A full-screen image dims the scene and, when allowed, catches taps and passes them to
 * subscribers. Setting DarkeningEnabled or GradDarkeningEnabled runs Darken, which picks the
 * sprite and tweens the image alpha to DarkAmount, or to 0 when both are off, over 0.2.
 * ClickEnabled switches the image's raycast target, so OnPointerClick only reaches it while that
 * is on. OnBackPressed replays a click through the same path. A next button is hidden at Awake,
 * shows localized text and reports presses through its own event.
 */
using System;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public enum DarkTextureType
{
    Default,
    Gradient
}

/// <summary>
/// The full-screen layer put between the board and the highlighted items: it darkens the screen and, while ClickEnabled, takes the taps.
/// </summary>
public class OverlayManager : GenericSingletonMonoBehaviour<OverlayManager>, IPointerClickHandler
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Sprite defaultSprite;
    [SerializeField]
    private GameObject nextButton;
    [SerializeField]
    private Text nextButtonText;

    private bool clickEnabled;
    private bool darkeningEnabled;
    private bool gradDarkeningEnabled;
    private DarkTextureType textureType;
    private DynamicLocalizedText nextText;

    public event Action TapCallback;
    public event Action<PointerEventData> ClickCallBack;
    public event Action OnNextButtonPressedListeners;

    /// <summary>
    /// This is the alpha the darkening tweens to. Awake sets it to 0.7.
    /// </summary>
    public float DarkAmount { get; set; }

    private void Awake()
    {
        base.Awake();
        DarkAmount = 0.7f;
        // The callback copies nextText.Text into the button label and skips the copy when no label
        // is assigned.
        nextText = new DynamicLocalizedText("next", () =>
        {
            if (nextButtonText != null)
            {
                nextButtonText.text = nextText.Text;
            }
        });
        // Taps pass through to what lies below until ClickEnabled is set, in line with
        // clickEnabled starting false.
        image.raycastTarget = false;
        nextButton.SetActive(false);
    }

    public bool ClickEnabled
    {
        get { return clickEnabled; }
        set
        {
            clickEnabled = value;
            image.raycastTarget = value;
        }
    }

    public bool DarkeningEnabled
    {
        get { return darkeningEnabled; }
        set
        {
            darkeningEnabled = value;
            Darken();
        }
    }

    public bool GradDarkeningEnabled
    {
        get { return gradDarkeningEnabled; }
        set
        {
            gradDarkeningEnabled = value;
            Darken();
        }
    }

    public DarkTextureType TextureType
    {
        get { return textureType; }
        set
        {
            textureType = value;
            // Gradient takes its sprite from TutorialHolder, and every other value falls back to
            // the serialized default sprite.
            image.sprite = value == DarkTextureType.Gradient ? GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetGradientSprite() : defaultSprite;
        }
    }

    public string NextButtonText
    {
        set
        {
            nextText.Phrase = value;
            // The label is written at once here, without relying only on the callback given in
            // Awake.
            nextButtonText.text = nextText.Text;
        }
    }

    public bool EnableNextButton
    {
        set { nextButton.SetActive(value); }
    }

    private void Darken()
    {
        if (gradDarkeningEnabled)
        {
            image.sprite = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetGradientSprite();
        }
        else
        {
            // Assigning the property to itself re-runs its setter, so switching gradient darkening
            // off restores the sprite that TextureType chose.
            TextureType = textureType;
        }
        // For example, DarkeningEnabled true fades the image to 0.7, and with both flags false it
        // fades back to 0.
        image.ZKalphaTo(darkeningEnabled || gradDarkeningEnabled ? DarkAmount : 0f, 0.2f).start();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (TapCallback != null)
        {
            // TapCallback runs first, then ClickCallBack gets the raw event data.
            TapCallback();
        }
        if (ClickCallBack != null)
        {
            ClickCallBack(eventData);
        }
    }

    /// <summary>
    /// The back key answers what the overlay waits for, as a tap on it does.
    /// </summary>
    public void OnBackPressed()
    {
        // The event data is new for the current EventSystem, so it carries no position from a real
        // press.
        OnPointerClick(new PointerEventData(EventSystem.current));
    }

    /// <summary>
    /// The next button's click.
    /// </summary>
    public void OnNextButtonPressed()
    {
        if (OnNextButtonPressedListeners != null)
        {
            OnNextButtonPressedListeners();
        }
    }
}
