/// <summary>
/// A placeable made of an upper and a lower piece. It places itself by handing itself to a cell.
/// </summary>
[System.Serializable]
public class Block : Placeable
{
    private Piece upperPiece;
    private Piece lowerPiece;

    public Block(Piece upperPiece, Piece lowerPiece)
    {
        this.upperPiece = upperPiece;
        this.lowerPiece = lowerPiece;
    }

    public Piece UpperPiece { get { return upperPiece; } set { upperPiece = value; } }
    public Piece LowerPiece { get { return lowerPiece; } set { lowerPiece = value; } }

    /// <summary>
    /// Always Block, which CheckCanContinue treats as needing an empty cell.
    /// </summary>
    public PlaceableType PlaceableType
    {
        get { return PlaceableType.Block; }
    }

    public void PlaceOnCell(BoardCell cell)
    {
        cell.PlaceBlock(this);
    }
}
