using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class is place above UI items that need to be highlighted
/// during the tutorial process, so to not be occluded by other UI items
/// </summary>
public class HighlightManager : GenericSingletonMonoBehaviour<HighlightManager>
{
	private int thisIndex;
	private string thisLayer;
	private Transform thisTM;
	private List<IHightlightable> highlightableStack = new List<IHightlightable>();

	private void Awake()
	{
		base.Awake();
		this.thisIndex = GetComponent<RectTransform>().GetSiblingIndex();
		this.thisLayer = LayerMask.LayerToName(this.gameObject.layer);
		this.thisTM = GetComponent<Transform>();
	}

	/// <summary>
	/// This should contain a reference to the object to be highlighted
	/// </summary>
	/// <param name="item"></param>
	public void HighlightItem(IHightlightable item)
	{
		item.Parent = this.thisTM.parent;
		item.Layer = this.thisLayer;
		// Index sits just above this object's sibling index, one slot per item already stacked.
		// With this object at index 4 and two items stacked, the third item gets 7.
		item.Index = this.thisIndex + this.highlightableStack.Count + 1;
		this.highlightableStack.Add(item);
	}
	
	public void ClearAllHighlights()
	{
		while(this.highlightableStack.Count > 0)
		{
			// Always takes the head, so the loop ends once every item has been removed and reset.
			var item = this.highlightableStack[0];
			this.highlightableStack.Remove(item);
			item.Reset();
		}
	}

	public void RemoveItem(IHightlightable item)
	{
		this.highlightableStack.Remove(item);
		foreach(var highlightable in this.highlightableStack)
		{
			// After a removal the remaining items are renumbered so they stay contiguous above
			// this object, using the same numbering as HighlightItem.
			highlightable.Index = this.thisIndex + this.highlightableStack.IndexOf(highlightable) + 1;
		}
	}
}
