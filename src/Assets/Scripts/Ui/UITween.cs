/*
 * On each enable, plays the intro for a results panel pair. The down panel is pushed 1002 units
 * down and the up panel 2100 units up, then both slide back to the positions read at enable time.
 * Once the up panel lands, it plays a squash bounce through two parallel chains, one for scale and
 * one for a vertical offset. When the offset chain ends, it starts the XP bar score animation. The
 * panels must be at rest when enabled, since their current positions become the slide targets.
 */
using UnityEngine;
using Prime31.ZestKit;

public class UITween : MonoBehaviour
{
	[SerializeField]
	private GameObject panel;

	[SerializeField]
	private GameObject downPanel;

	[SerializeField]
	private GameObject upPanel;

    [SerializeField]
    private float slidingTime;

    [SerializeField]
    private float firstScalingTime;

    [SerializeField]
    private float secondScalingTime;

    [SerializeField]
    private float thirdScalingTime;

    [SerializeField]
    private EaseType sliderEaseType;

	[SerializeField]
	private EaseType downSliderEaseType;

    [SerializeField]
    private EaseType firstScaleEaseType;

    [SerializeField]
    private EaseType secondScaleEaseType;

    [SerializeField]
    private EaseType thirdScaleEaseType;

    [SerializeField]
    private float firstPanelXScale;

    [SerializeField]
    private float secondPanelXScale;

    [SerializeField]
    private float fistPanelYScale;

    [SerializeField]
    private float secondPanelYScale;

    [SerializeField]
    private float firstScaleOffset;

    [SerializeField]
    private float secondScaleOffset;

    [SerializeField]
    private XPBarAnimator xPBarAnimator;

    /// <summary>
    /// Stored as Vector2, so tweens back to these positions set z to 0.
    /// </summary>
    private Vector2 panelFirstPos;
    private Vector2 downPanelFirstPos;
    private Vector2 upPanelFirstPos;

	private void OnEnable()
	{
        panelFirstPos = panel.transform.localPosition;
        downPanelFirstPos = downPanel.transform.localPosition;
        upPanelFirstPos = upPanel.transform.localPosition;

        downPanel.transform.localPosition -= Vector3.up * 1002f;

        upPanel.transform.localPosition += Vector3.up * 2100f;

        // The bounce chains are built only after the slide-in completes, so the squash starts from
        // the resting position.
        upPanel.transform.ZKlocalPositionTo(upPanelFirstPos, slidingTime).setEaseType(sliderEaseType).setCompletionHandler(val =>
        {
            TweenChain tweenChain = new TweenChain();

            // Each step runs for half its serialized time; for example, a firstScalingTime of 0.4
            // gives a 0.2 s step.
            tweenChain.appendTween(upPanel.transform.ZKlocalScaleTo(new Vector3(firstPanelXScale, fistPanelYScale, 1), firstScalingTime * 0.5f).setEaseType(firstScaleEaseType))
                .appendTween(upPanel.transform.ZKlocalScaleTo(new Vector3(secondPanelXScale, secondPanelYScale, 1), secondScalingTime * 0.5f).setEaseType(secondScaleEaseType))
                .appendTween(upPanel.transform.ZKlocalScaleTo(Vector3.one, thirdScalingTime * 0.5f).setEaseType(thirdScaleEaseType));

            tweenChain.start();


            TweenChain tweenChain1 = new TweenChain();

            // Uses the same durations and ease types as the scale chain, so the vertical offset
            // stays in step with the squash; the last step returns to rest.
            tweenChain1.appendTween(upPanel.transform.ZKlocalPositionTo(upPanelFirstPos + new Vector2(0f, firstScaleOffset), firstScalingTime * 0.5f).setEaseType(firstScaleEaseType))
                .appendTween(upPanel.transform.ZKlocalPositionTo(upPanelFirstPos + new Vector2(0f, secondScaleOffset), secondScalingTime * 0.5f).setEaseType(secondScaleEaseType))
                .appendTween(upPanel.transform.ZKlocalPositionTo(upPanelFirstPos, thirdScalingTime * 0.5f).setEaseType(thirdScaleEaseType))
                .setCompletionHandler(param =>
                {
                    // The score count-up is optional and only runs when an animator is assigned.
                    if(xPBarAnimator != null)
                    {
                        xPBarAnimator.StartAnimation();
                    }
                });

            tweenChain1.start();
        }).start();


        // The down panel slides back at the same time as the up panel but uses its own ease type.
        downPanel.transform.ZKlocalPositionTo(downPanelFirstPos, slidingTime).setEaseType(downSliderEaseType).start();
    }

}
