/// <summary>
/// The wind's directions. BoardCreator links the neighbours: N is the row above, S the row below,
/// E the next column, W the previous one.
/// </summary>
public enum Direction
{
    Empty = 0,
    N = 1,
    E = 2,
    S = 3,
    W = 4
}
