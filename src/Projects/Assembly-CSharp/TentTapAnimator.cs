/*
 * Plays a tap reaction on a tent: a sound, a squash of the tent's local scale to 1.08 by 0.86 and
 * back, and a flag dip of 0.5 units followed by a springy return. The flag's rest position is
 * captured once in Start, so every tap returns the flag to that spot even when taps overlap a
 * running tween.
 */
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.EventSystems;

public class TentTapAnimator : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	private void Start()
	{
		this.flagFirstPos = this.flagStick.position;
		this.tentTransform = base.GetComponent<Transform>();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		AudioManager.TriggerSfx("Tent_Tap");
		new TweenChain().appendTween(this.tentTransform.ZKlocalScaleTo(new Vector3(1.08f, 0.86f, 1f), 0.12f).setEaseType(EaseType.QuadOut)).appendTween(this.tentTransform.ZKlocalScaleTo(new Vector3(1f, 1f, 1f), 0.2f).setEaseType(EaseType.QuadOut)).start();
		new TweenChain().appendTween(this.flagStick.ZKpositionTo(this.flagFirstPos + new Vector3(0f, -0.5f, 0f), 0.15f).setEaseType(EaseType.QuadOut)).appendTween(this.flagStick.ZKpositionTo(this.flagFirstPos, 0.4f).setEaseType(EaseType.BackOut)).start();
	}

	[SerializeField]
	private Transform flagStick;

	private Transform tentTransform;

	private Vector3 flagFirstPos;
}
