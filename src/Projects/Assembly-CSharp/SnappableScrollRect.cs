/*
 * A horizontal scroll rect that settles on one panel after each drag, treating the active children
 * of content as equal-width panels side by side. OnEndDrag picks a target index from the release
 * position, and SetIndex records it. SetIndex raises OnPanelSnapped with the index and active
 * panel count when the index changes, then starts SnapRoutine, which eases content toward that
 * panel. Starting a new drag stops that easing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SnappableScrollRect : ScrollRect
{
	public event Action<int, int> OnPanelSnapped;

	public override void OnBeginDrag(PointerEventData eventData)
	{
		if (this.snapRoutine != null)
		{
			base.StopCoroutine(this.snapRoutine);
		}
		base.OnBeginDrag(eventData);
	}

	public override void OnDrag(PointerEventData eventData)
	{
		base.OnDrag(eventData);
	}

	public override void OnEndDrag(PointerEventData eventData)
	{
		base.OnEndDrag(eventData);
		float x = base.content.anchoredPosition.x;
		float panelWidth = base.content.rect.width / this.ActiveChildCount;
		// Example: content 3000 wide with 3 active children gives a panelWidth of 1000; x = -1900
		// gives an offset of -1400 and a position of 1.4.
		float offset = x + 0.5f * panelWidth;
		float position = -offset / panelWidth;
		float nearest = Mathf.Round(position);
		int index = this.CurrentIndex;
		// When the rounded position equals the current panel, a drag past 0.3 of a panel still
		// moves one step: from index 1, position 1.4 gives 2, while 1.3 stays at 1.
		if (nearest == index)
		{
			float delta = position - index;
			if (Mathf.Abs(delta) > 0.3f)
			{
				if (delta > 0f)
				{
					index = (int)nearest + 1;
				}
				else
				{
					index = (int)nearest - 1;
				}
			}
		}
		else
		{
			index = (int)nearest;
		}
		index = Mathf.Max(Mathf.Min(this.ActiveChildCount - 1, index), 0);
		this.SetIndex(index, false);
	}

	public void SetIndex(int index, bool update = false)
	{
		if (index != this.CurrentIndex || update)
		{
			this.CurrentIndex = index;
			if (this.OnPanelSnapped != null)
			{
				this.OnPanelSnapped(this.CurrentIndex, this.ActiveChildCount);
			}
		}
		this.snapRoutine = this.SnapRoutine(this.CurrentIndex);
		base.StartCoroutine(this.snapRoutine);
	}

	private IEnumerator SnapRoutine(int index)
	{
		for (;;)
		{
			float panelWidth = base.content.rect.width / this.ActiveChildCount;
			Vector2 target = new Vector2(-0.5f * panelWidth - index * panelWidth, base.content.anchoredPosition.y);
			if ((base.content.anchoredPosition - target).magnitude <= 0.5)
			{
				break;
			}
			base.content.anchoredPosition = Vector2.Lerp(base.content.anchoredPosition, target, Time.deltaTime * 15f);
			yield return null;
		}
		yield break;
	}

	private int ActiveChildCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < this.content.childCount; i++)
			{
				if (this.content.GetChild(i).gameObject.activeSelf)
				{
					count++;
				}
			}
			return count;
		}
	}

	public int CurrentIndex { get; set; }

	private IEnumerator snapRoutine;
}
