/*
 * Plays a short squash-and-stretch on the score panel when it is clicked. A new click stops any
 * squash still running and restarts from unit scale.
 */
using Prime31.ZestKit;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScorePanelTapAnimator : MonoBehaviour , IPointerClickHandler
{
    private RectTransform rectTM;

    private TweenChain chain;

    private void Start()
    {
        rectTM = GetComponent<RectTransform>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        AudioManager.TriggerSfx("ScoreBoard_Tap");
        if (chain != null)
        {
            chain.stop(false, false);
        }
        // Three linear stages: 1.05 by 0.9 in 0.08 s, then 0.95 by 1.08 in 0.15 s, then back to 1
        // in 0.13 s, 0.36 s in all.
        chain = new TweenChain();
        rectTM.localScale = Vector3.one;
        chain.appendTween(rectTM.ZKlocalScaleTo(new Vector3(1.05f, 0.9f, 1), .08f).setEaseType(EaseType.Linear));
        chain.appendTween(rectTM.ZKlocalScaleTo(new Vector3(0.95f, 1.08f, 1), .15f).setEaseType(EaseType.Linear));
        chain.appendTween(rectTM.ZKlocalScaleTo(Vector3.one, .13f).setEaseType(EaseType.Linear));
        chain.start();
    }
}
