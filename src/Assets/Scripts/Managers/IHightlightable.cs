using UnityEngine;

/// <summary>
/// An item HighlightManager brings above the overlay; Reset puts it back.
/// </summary>
public interface IHightlightable
{
    Transform Parent { get; set; }
    string Layer { get; set; }
    int Index { get; set; }
    void Reset();
}
