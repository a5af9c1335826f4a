/// <summary>
/// Placeable tags what a hand slot holds by PlaceableType; Bomb always reports Bomb.
/// </summary>
[System.Serializable]
public class Bomb : Placeable
{
    private Placeable placeable;

    public PlaceableType PlaceableType
    {
        get
        {
            return global::PlaceableType.Bomb;
        }
    }
}

public interface Placeable
{
    PlaceableType PlaceableType { get; }
}

public enum PlaceableType
{
    Block,
    Bomb
}
