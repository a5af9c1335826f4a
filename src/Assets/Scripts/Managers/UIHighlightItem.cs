/*
 * Parent moves the object under another transform and keeps its world position, saving its first
 * parent and sibling index on the first move only. Reset restores both once and does nothing while
 * not highlighted.
 */
using UnityEngine;

/// <summary>
/// Brings a UI object above the overlay by moving it beside the HighlightManager.
/// </summary>
public class UIHighlightItem : MonoBehaviour, IHightlightable
{
    private Transform originalParent;
    private int originalIndex;
    private bool highlighted;

    public Transform Parent
    {
        get { return transform.parent; }
        set
        {
            if (!highlighted)
            {
                highlighted = true;
                originalParent = transform.parent;
                originalIndex = transform.GetSiblingIndex();
            }
            transform.SetParent(value, true);
        }
    }

    /// <summary>
    /// The value is only stored and has no effect here.
    /// </summary>
    public string Layer { get; set; }

    public int Index
    {
        get { return transform.GetSiblingIndex(); }
        set { transform.SetSiblingIndex(value); }
    }

    public void Reset()
    {
        if (!highlighted)
        {
            return;
        }
        highlighted = false;
        transform.SetParent(originalParent, true);
        // SetParent places the object last among its siblings, so the saved index is reapplied
        // after it.
        transform.SetSiblingIndex(originalIndex);
    }
}
