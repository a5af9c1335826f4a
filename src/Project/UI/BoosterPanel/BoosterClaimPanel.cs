/*
 * Pops up a claimed booster's big icon, localized name and text, and hides the booster's button
 * meanwhile. After showTime it closes and raises the booster-unlocked event. Claimed is reached
 * from the timer or from CloseImmediately. It ignores calls once the panel is closed, or for a
 * booster other than the current one.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a booster the player just claimed; when it closes, the booster is ready to use.
/// </summary>
public class BoosterClaimPanel : Panel
{
    public override BoosterBase CurrentBooster { get; set; }

    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private Text descriptionText;

    [SerializeField]
    private float showTime = 1.5f;

    public override void InitializePanel()
    {
        tm = GetComponent<RectTransform>();
        tm.localScale = Vector3.zero;
        gameObject.SetActive(false);
    }

    public override void PopUpWithBooster(BoosterBase boosterButton)
    {
        CurrentBooster = boosterButton;
        pop = true;
        gameObject.SetActive(true);
        icon.sprite = GenericSingletonMonoBehaviour<BoosterHandler>.Instance.GetBigActiveSprite(boosterButton.booster);
        nameText.text = BoosterNameParameters.GetBoosterName(boosterButton.booster);
        descriptionText.text = BoosterNameParameters.GetBoosterText(boosterButton.booster);
        boosterButton.Hide = true;
        AudioManager.TriggerSfx("Booster_Unlock_Magic");
        tm.SetAsLastSibling();
        tm.localScale = Vector3.zero;
        tm.ZKlocalScaleTo(Vector3.one, .3f).setEaseType(EaseType.BackOut).setCompletionHandler(tween =>
        {
            // The timer starts only after the 0.3 s scale-up, so by default the panel stays about
            // 1.8 s.
            TimerUtility.Instance.RegisterTimer(showTime, CountdownScope.Game, param => Claimed(boosterButton));
        }).start();
    }

    public override void CloseImmediately()
    {
        if (pop)
        {
            Claimed(CurrentBooster);
        }
    }

    private void Claimed(BoosterBase boosterButton)
    {
        // Stops a stale timer, or one firing after CloseImmediately already claimed, from
        // unlocking twice.
        if (!pop || boosterButton != CurrentBooster)
        {
            return;
        }
        pop = false;
        tm.localScale = Vector3.zero;
        gameObject.SetActive(false);
        // The button shows again just as the unlock is raised.
        boosterButton.Hide = false;
        UIEventController.TriggerBoosterUnlocked(boosterButton.booster);
    }
}
