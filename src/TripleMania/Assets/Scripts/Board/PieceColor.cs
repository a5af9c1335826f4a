/// <summary>
/// Piece colours numbered from zero; Empty stands apart at -1.
/// </summary>
public enum PieceColor
{
    Empty = -1,
    Cyan = 0,
    Blue = 1,
    Red = 2,
    Purple = 3,
    Yellow = 4,
    Multicolor = 5
}
