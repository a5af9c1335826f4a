/*
 * Plays a looping hand gesture on a UI element using ZestKit tweens: fade in, shrink, slide from
 * pos1 to pos2, grow, fade out, then restart. The constructor finds the child trail renderer,
 * including inactive ones, and puts it on the Top sorting layer. StartLoop and Stop clear the
 * trail so that it draws no line from the hand's old position.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;

public class HandAnimator
{
	private RectTransform transform;

	private Image image;

	private TweenChain tweenChain;

	private Vector2 pos1;

	private Vector2 pos2;

	private TrailRenderer trail;

	public HandAnimator(RectTransform transform, Image image, Vector2 pos1, Vector2 pos2)
	{
		this.transform = transform;
		this.image = image;
		this.pos1 = pos1;
		this.pos2 = pos2;
		trail = transform.gameObject.GetComponentInChildren<TrailRenderer>(true);
		trail.Clear();
		trail.sortingLayerName = "Top";
		trail.sortingOrder = 0;
	}

	public void StartLoop()
	{
		// Resets the hand to the loop's start state: fully transparent, scale 1.6, at pos1.
		image.color = new Color(image.color.r, image.color.g, image.color.b, 0f);
		transform.localScale = Vector3.one * 1.6f;
		transform.anchoredPosition = pos1;
		trail.Clear();
		tweenChain = new TweenChain();
		// Durations: 0.3 s fade in, 0.3 s scale to 1.2, 0.6 s slide, 0.3 s scale back to 1.6, 0.3
		// s fade out, then another 0.3 s at alpha 0, about 2.1 s per loop.
		tweenChain.appendTween(image.ZKalphaTo(1f, 0.3f).setEaseType(EaseType.Linear)).appendTween(transform.ZKlocalScaleTo(Vector2.one * 1.2f, 0.3f).setEaseType(EaseType.Linear)).appendTween(transform.ZKanchoredPositionTo(pos2, 0.6f).setEaseType(EaseType.Linear)).appendTween(transform.ZKlocalScaleTo(Vector2.one * 1.6f, 0.3f).setEaseType(EaseType.Linear))
			.appendTween(image.ZKalphaTo(0f, 0.3f).setEaseType(EaseType.Linear))
			.setCompletionHandler(delegate
			{
				transform.anchoredPosition = pos1;
			})
			.appendTween(image.ZKalphaTo(0f, 0.3f).setEaseType(EaseType.Linear));
		// On completion StartLoop builds a new chain, so the gesture repeats until Stop is called.
		tweenChain.setCompletionHandler(delegate
		{
			StartLoop();
		});
		tweenChain.start();
	}

	public void Stop()
	{
		if (tweenChain != null && tweenChain.isRunning())
		{
			tweenChain.stop(false, false);
		}
		// The trail is cleared even if no chain was running, so Stop can be called before
		// StartLoop.
		trail.Clear();
	}
}
