/*
 * Wraps one tutorial UI object from TutorialHolder, giving show/hide, highlight and tween start
 * without exposing the GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31.ZestKit;

public class TutorialUIElement 
{
	GameObject go = null;
	RectTransform tm;
	IHightlightable highlightItem;

	public TutorialUIElement(GOItems item)
	{
		go = TutorialHolder.Instance.GetItem(item);
		tm = go.GetComponent<RectTransform>();
		highlightItem = go.GetComponent<UIHighlightItem>();
	}

	public RectTransform transform
	{
		get
		{
			return tm;
		}
	}

	public bool Enabled
	{
		set
		{
			go.SetActive(value);
		}
	}

	public bool Highlight
	{
		set
		{
			if(value)
				HighlightManager.Instance.HighlightItem(highlightItem);
			else
				highlightItem.Reset();
		}
	}

	public Image image
	{
		get
		{
			// Looked up on every read, so callers wanting repeated access should keep the result.
			return go.GetComponentInChildren<Image>();
		}
	}

	/// <summary>
	/// Only starts the tween; the caller builds it against this element's transform.
	/// </summary>
	public void Animate<T>(ITween<T> tween) where T : struct
	{
		tween.start();
	}
}
