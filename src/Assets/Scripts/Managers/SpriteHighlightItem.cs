/*
 * Each assignment to Layer or Index pushes the sorting layer and order onto the object's own
 * SpriteRenderers, or onto those of all its children, inactive ones included, when it has none.
 * The first time a renderer is touched its layer and order are stored. Reset puts them back and
 * forgets them, so repeated raises keep the true originals.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Brings a sprite above the overlay by raising its sorting layer and order.
/// </summary>
public class SpriteHighlightItem : MonoBehaviour, IHightlightable
{
    /// <summary>
    /// Keyed by renderer, each pair holds the sorting layer name and the sorting order from before
    /// the first raise.
    /// </summary>
    private readonly Dictionary<SpriteRenderer, KeyValuePair<string, int>> original = new Dictionary<SpriteRenderer, KeyValuePair<string, int>>();
    private string layer;
    private int index;

    public Transform Parent { get; set; }

    public string Layer
    {
        get { return layer; }
        set
        {
            layer = value;
            Raise();
        }
    }

    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            Raise();
        }
    }

    private SpriteRenderer[] Renderers
    {
        get
        {
            SpriteRenderer[] own = GetComponents<SpriteRenderer>();
            return own.Length > 0 ? own : GetComponentsInChildren<SpriteRenderer>(true);
        }
    }

    private void Raise()
    {
        foreach (SpriteRenderer spriteRenderer in Renderers)
        {
            if (!original.ContainsKey(spriteRenderer))
            {
                original[spriteRenderer] = new KeyValuePair<string, int>(spriteRenderer.sortingLayerName, spriteRenderer.sortingOrder);
            }
            // A null layer leaves the sorting layer as it is and changes only the order.
            if (layer != null)
            {
                spriteRenderer.sortingLayerName = layer;
            }
            spriteRenderer.sortingOrder = index;
        }
    }

    public void Reset()
    {
        foreach (KeyValuePair<SpriteRenderer, KeyValuePair<string, int>> item in original)
        {
            // Renderers destroyed since they were raised are skipped.
            if (item.Key != null)
            {
                item.Key.sortingLayerName = item.Value.Key;
                item.Key.sortingOrder = item.Value.Value;
            }
        }
        original.Clear();
    }
}
