/*
 * Opens a warning panel at a booster button's position, turns on the booster highlight and routes
 * overlay clicks to OnButtonPressed until it closes. Opening again for the same booster toggles
 * the panel shut with a close sound. For a different booster, it closes and reopens there.
 * CloseImmediately undoes each opening step, and does nothing when the panel is already closed.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player a booster's tokens were already refilled once in this game.
/// </summary>
public class BoosterWarningPanel : Panel
{
    public override BoosterBase CurrentBooster { get; set; }

    [SerializeField]
    private Text bodyText;

    private DynamicLocalizedText warningText;

    public override void InitializePanel()
    {
        // The localized text object is created once; its Text is read again each time the panel
        // opens.
        warningText = new DynamicLocalizedText("boosterwarningtext");
        tm = GetComponent<RectTransform>();
        tm.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    public override void PopUpWithBooster(BoosterBase boosterButton)
    {
        if (pop)
        {
            // Compared before CurrentBooster is replaced below.
            bool sameBooster = boosterButton == CurrentBooster;
            CloseImmediately();
            if (sameBooster)
            {
                AudioManager.TriggerSfx("Panel_Closed");
                return;
            }
        }
        CurrentBooster = boosterButton;
        pop = true;
        gameObject.SetActive(true);
        bodyText.text = warningText.Text;
        tm.position = boosterButton.transform.position;
        tm.SetAsLastSibling();
        tm.localScale = Vector3.zero;
        tm.ZKlocalScaleTo(Vector3.one, .3f).setEaseType(EaseType.BackOut).start();
        AudioManager.TriggerSfx("Button_Tap");
        UIEventController.TriggerBoosterHighlight(true);
        OverlayManager.Instance.ClickEnabled = true;
        // Removed again in CloseImmediately, so closing before each reopen keeps a single
        // subscription.
        OverlayManager.Instance.ClickCallBack += OnButtonPressed;
    }

    public override void CloseImmediately()
    {
        if (!pop)
        {
            return;
        }
        pop = false;
        OverlayManager.Instance.ClickCallBack -= OnButtonPressed;
        OverlayManager.Instance.ClickEnabled = false;
        tm.localScale = Vector3.zero;
        gameObject.SetActive(false);
        UIEventController.TriggerBoosterHighlight(false);
    }
}
