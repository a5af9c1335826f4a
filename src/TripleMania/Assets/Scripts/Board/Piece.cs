/// <summary>
/// Serializable holder of one piece colour, given at construction and changeable through
/// PieceColor.
/// </summary>
[System.Serializable]
public class Piece
{
    private PieceColor pieceColor;

    public Piece(PieceColor pieceColor)
    {
        this.pieceColor = pieceColor;
    }

    public PieceColor PieceColor
    {
        get { return pieceColor; }
        set { pieceColor = value; }
    }
}
