public class PieceColorManager : GenericSingleton<PieceColorManager>
{
    /// <summary>
    /// How many colours the blocks are dealt from.
    /// </summary>
    public int ColorCount
    {
        get { return 4; }
    }

    public PieceColor GenerateRandomPieceColor()
    {
        return (PieceColor)UnityEngine.Random.Range(0, ColorCount);
    }
}
