/*
 * Drives an undo booster button that shows how many undos are left. It raises
 * OnRequestButtonAction when tapped and spins the button while an undo is used. OnValueChanged is
 * the listener callback that keeps the count badge and plus sign in step with the count.
 * AnimateTo, ShowButton and HideButtonImmediately fade or pulse the button, turning the collider
 * off while they run. Init must run before any other member, since it fetches the transform,
 * collider and highlight component they all use. The showAnimInProgress flag keeps the count badge
 * visible while a fade-out is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using Prime31.ZestKit;
using System;

public class UnDoButtonController : BoosterBase,IListener<int>, IPointerClickHandler
{
    /// <summary>
    /// Target scale per pulse step in AnimateTo; it is paired by index with scaleTimes, so both
    /// arrays need the same length.
    /// </summary>
    [SerializeField]
    private float[] scaleAmount = new float[8];

    [SerializeField]
    private float[] scaleTimes = new float[8];

    public event Action OnRequestButtonAction;

    [SerializeField]
    private SpriteRenderer plusImage;

    [SerializeField]
    private SpriteRenderer countHolderImage;

    [SerializeField]
    private TextMesh text;

    [SerializeField]
    private Transform buttonHolder;

    private SpriteRenderer buttonSprite;

    private Transform tm;

    private int value;

    private bool showAnimInProgress;

    private CircleCollider2D button;

    private IHightlightable highlightableItem;

    /// <summary>
    /// Must be called before the button is used; every setter and animation below dereferences the
    /// components cached here.
    /// </summary>
    public void Init()
    {
        tm = GetComponent<Transform>();
        button = GetComponent<CircleCollider2D>();
        highlightableItem = GetComponent<SpriteHighlightItem>();
        buttonSprite = buttonHolder.gameObject.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Inside this setter value is the assigned bool, not the count field; true hands the item to
    /// the highlight manager, false resets it.
    /// </summary>
    public bool HighlightButton
    {
        set
        {
            if (value)
            {
                GenericSingletonMonoBehaviour<HighlightManager>.Instance.HighlightItem(highlightableItem);
            }
            else
            {
                highlightableItem.Reset();
            }

        }
    }
        
    /// <summary>
    /// Nothing happens, not even the spin, when the event has no subscribers. With a positive count
    /// the collider is off until the spin ends, so a second tap can't land mid-spin. The event is
    /// raised in both branches.
    /// </summary>
    private void OnRequestButtonPressed()
    {
        AudioManager.TriggerSfx("Button_Tap");
        if (OnRequestButtonAction != null)
        {
            if (value > 0)
            {
				button.enabled = false;
				StartCoroutine(RotationRoutine(() => 
				{
					button.enabled = true;
				}));
				OnRequestButtonAction();
			}
			else
			{
				OnRequestButtonAction();
			}
        }
    }

	/// <summary>
	/// Eases a value from 0 to 360 degrees over 0.3 s (QuadOut) and applies it as a Z rotation each
	/// frame. It snaps to exactly 360 and runs the callback once the value is within 0.2 degrees.
	/// </summary>
	private IEnumerator RotationRoutine(Action act)
	{
        SmoothedFloat val = new SmoothedFloat(0f, 0.3f);
        val.easeType = EaseType.QuadOut;
        val.setToValue(360);
        float angle = 0;
        Vector3 axis = Vector3.forward;
        AudioManager.TriggerSfx("Undo");
        while (true)
        {
			angle = val.value;
            buttonHolder.localRotation = Quaternion.AngleAxis(angle, axis);
            if (Mathf.Abs(angle - 360) < 0.2f)
            {
                buttonHolder.localRotation = Quaternion.AngleAxis(360, axis);
                act();
                break;
            }
            yield return null;
        }
	}

    /// <summary>
    /// A count above zero, or a fade-out still in progress, shows the badge with the number.
    /// Otherwise the badge is hidden, and the plus sign appears only when
    /// thisBoosterData.PurchasedOnce(this) is false.
    /// </summary>
    public void OnValueChanged( int value)
    {
        this.value = value;

        if (value > 0 || showAnimInProgress)
        {
            countHolderImage.gameObject.SetActive(true);
            plusImage.enabled = false;
            text.text = value.ToString();
        }
        else
        {
			countHolderImage.gameObject.SetActive(false);
			if (thisBoosterData.PurchasedOnce(this))
			{
				plusImage.enabled = false;
			}
			else
			{
				plusImage.enabled = true;
			}
        }
    }
    public Vector2 position
    {
        set
        {
            tm.position = value;
        }
    }

    /// <summary>
    /// Plays scaleAmount.Length scale steps in a chain, alternating QuadOut on even indices and
    /// QuadIn on odd ones. Steps 0, 3 and 5, where present, each bump the count field by one and
    /// play the jump sound. For example, a count of 0 shows 1, 2, 3. When the chain ends the real
    /// count is applied and the collider comes back.
    /// </summary>
    public void AnimateTo(int count)
    {
		button.enabled = false;
        // Forces the badge visible and reads "0" before the pulses start counting up; the count
        // field itself is left unchanged.
        UpdateHolder();
        TweenChain tween = new TweenChain();
        for (int i = 0; i < scaleAmount.Length; i++)
        {
            EaseType easeType = i % 2 == 0 ? EaseType.QuadOut : EaseType.QuadIn;
            ITween<Vector3> val = tm.ZKlocalScaleTo(scaleAmount[i] * Vector3.one, scaleTimes[i]).setEaseType(easeType);
            if(i == 0 || i == 3 || i == 5)
			{
				Action ac = () =>
				{
					OnValueChanged(++value);
					AudioManager.TriggerSfx("Undo_Jump");
				};
				val.setCompletionHandler( val1 =>
			   {
				   ac();
			   });
			}

            tween.appendTween(val);
        }
        tween.setCompletionHandler(param =>
        {
			button.enabled = true;
			OnValueChanged(count);
        }).start();
    }

    public bool EnableButton
    {
		get
		{
            return gameObject.activeInHierarchy;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Any assigned value, true or false, hides the button: it zeroes the alpha of the text and
    /// every child sprite, then deactivates the object with no tween.
    /// </summary>
    public bool HideButtonImmediately
    {
        set
        {
            showAnimInProgress = true;
            Color color = text.GetComponent<MeshRenderer>().material.color;
            color.a = 0;
            text.GetComponent<MeshRenderer>().material.color = color;
            SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
            {
                color = spriteRenderer.color;
                color.a = 0;
                spriteRenderer.color = color;
            }
            showAnimInProgress = false;
            EnableButton = false;
            button.enabled = false;
        }
    }

    /// <summary>
    /// The collider stays off until the fade finishes. Here value is the bool, so this.value is
    /// used for the count.
    /// </summary>
    public bool ShowButton
    {
        set
        {
            button.enabled = false;

            if (value)
            {
                SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

                EnableButton = true;
                // Half opacity when the booster was bought before and no token is left; otherwise
                // fully opaque.
                float opacity = thisBoosterData.PurchasedOnce(this) && thisBoosterData.token == 0 ? 0.5f : 1f;
                foreach (SpriteRenderer spriteRenderer in spriteRenderers)
                {
                    spriteRenderer.ZKalphaTo(opacity, 0.3f).start();
                    text.GetComponent<MeshRenderer>().material.ZKalphaTo(1f, 0.3f, "_Color")
                        .setCompletionHandler(param =>
                        {
                            button.enabled = true;
                        }).start();
                }
            }

            else
            {
                // Set before the fade so that OnValueChanged keeps the badge visible until the
                // sprites have faded out.
                showAnimInProgress = true;

                SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

                foreach (SpriteRenderer spriteRenderer in spriteRenderers)
                {
                    text.GetComponent<MeshRenderer>().material.ZKalphaTo(0f, 0.3f, "_Color").start();

                    // When the fade ends, the flag is cleared and the object deactivated, then the
                    // display is rebuilt from the stored count.
                    spriteRenderer.ZKalphaTo(0f, 0.3f).setCompletionHandler(val =>
                    {
                        showAnimInProgress = false;
                        EnableButton = false;

                        OnValueChanged(this.value);

                        button.enabled = true;               
                    }).start();
                }
            }
        }
    }

    /// <summary>
    /// Resets the badge to an opaque, active state showing "0" and hides the plus sign.
    /// </summary>
    private void UpdateHolder()
    {
        countHolderImage.gameObject.SetActive(true);
        plusImage.enabled = false;
        Color color = countHolderImage.color;
        color.a = 1;
        countHolderImage.color = color;
        text.text = 0.ToString();
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        OnRequestButtonPressed();
    }
}
