/*
 * Gives a button press feedback by scaling it to 90% while held and back to full size on release.
 * Both tweens ignore the time scale, so they still play while the game is paused.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScalableButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

	private RectTransform tm;
	private ITween<Vector3> currentTween;

	public void Awake()
	{
		tm = GetComponent<RectTransform>();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Any running scale tween is stopped before the next one starts, so two tweens never drive
		// the same scale at once.
		if (currentTween != null && currentTween.isRunning())
		{
			currentTween.stop(true, false);
		}
		currentTween = tm.ZKlocalScaleTo(Vector3.one * 0.9f, 0.095f).setIsTimeScaleIndependent().setEaseType(EaseType.SineIn);
		currentTween.start();
	}

	void OnEnable()
	{
		// Resets the size on enable, so a press cut off by disabling does not leave the button
		// shrunk.
		tm.localScale = new Vector3(1, 1, 0.001f);
	}

	void OnDisable()
	{
		if (currentTween != null && currentTween.isRunning())
		{
			currentTween.stop(true, false);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (currentTween != null && currentTween.isRunning())
		{
			currentTween.stop(true, false);
		}
		currentTween = tm.ZKlocalScaleTo(Vector3.one, 0.05f).setIsTimeScaleIndependent().setEaseType(EaseType.SineIn);
		currentTween.start();
	}
}
