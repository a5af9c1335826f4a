/// <summary>
/// A placeable in the hand on screen: a block or a bomb.
/// </summary>
public interface PlaceableController
{
    PlaceableType PlaceableType { get; }
}
