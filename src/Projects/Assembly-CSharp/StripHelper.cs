/*
 * Every frame, in LateUpdate after other updates have run, places this RectTransform distance
 * units to the right of otherStip's anchored position.
 */
using UnityEngine;
using UnityEngine.UI;

public class StripHelper : MonoBehaviour
{
	private void Start()
	{
		this.tm = base.GetComponent<RectTransform>();
	}

	private void LateUpdate()
	{
		this.tm.anchoredPosition = this.otherStip.rectTransform.anchoredPosition + new Vector2(this.distance, 0f);
	}

	[SerializeField]
	private float distance;

	[SerializeField]
	private Image otherStip;

	private RectTransform tm;
}
