/*
 * Controls the top experience bar. On enable it shows the gift panel when a booster unlocks at the
 * next level. On a slider change it slides the strip from x = -800 to 0. OnSliderChanged starts
 * the fill coroutine only while the object is active, because coroutines can't run on an inactive
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class XPBarTopController : MonoBehaviour
{
    [SerializeField]
    private Slider slider;

    [SerializeField]
    private Image glow;

    [SerializeField]
    private float glowFadeTime = 1f;
    private float threshold = 0.9f;

    [SerializeField]
    private Image strip;

    [SerializeField]
    private GameObject virtualSlider;

    [SerializeField]
    private float animationTime;

    [SerializeField]
    private EaseType sliderEaseType;

    [SerializeField]
    private float sliderMinPosition;

    [SerializeField]
    private float sliderMaxPosition;

    [SerializeField]
    private EaseType glowFadeEaseType;

    [SerializeField]
    private EaseType stripEaseType;

    [SerializeField]
    private float stripAnimationTime;

    [SerializeField]
    private float stripAnimationVelocity;

    private bool hasReward;

    [SerializeField]
    private GameObject giftPanel;

    private SmoothedFloat stripDistance;

    private bool needUpdate;

    public void OnSliderChanged()
    {
        needUpdate = true;
        if (gameObject.activeSelf)
            StartCoroutine(XPBarFillRoutine());
    }

    public void OnEnable()
    {
        // Checks the level after the saved one, clamped to at least 1. For example, a saved level
        // of 0 checks level 1, and so does -3.
        hasReward = BoosterUnlockParameters.GetBoosterOnLevel(Mathf.Max(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.Level + 1,1)) != Booster.None;
        giftPanel.SetActive(hasReward);
        if (needUpdate)
        {
        }
    }

    /// <summary>
    /// Re-checks the gift state, then eases stripDistance from 1 to 0 over stripAnimationTime with
    /// stripEaseType.
    /// </summary>
    private IEnumerator XPBarFillRoutine()
    {
        hasReward = BoosterUnlockParameters.GetBoosterOnLevel(Mathf.Max(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.Level + 1,1)) != Booster.None;
        giftPanel.SetActive(hasReward);
        stripDistance = new SmoothedFloat(1f, stripAnimationTime);
        stripDistance.easeType = stripEaseType;
        stripDistance.setToValue(0f);
        while (true)
        {
            Vector2 rect = strip.rectTransform.anchoredPosition;
            // The strip's x position is distance times -800, so it travels from -800 to 0. The
            // loop ends once the distance is below 0.001.
            rect.x = stripDistance.value * -800;
            strip.rectTransform.anchoredPosition = rect;

            if (Mathf.Abs(stripDistance.value) < 0.001f)
            {
                break;
            }

            yield return null;
        }
    }
}
