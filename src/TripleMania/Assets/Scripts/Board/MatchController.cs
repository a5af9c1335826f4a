using System.Collections.Generic;

/// <summary>
/// The rules of the board: which cells match, whether the hand can still be played, whether the wind moves anything.
/// </summary>
public static class MatchController
{
    /// <summary>
    /// For each colour, every group of three or more orthogonally connected cells whose top piece has that colour;
    /// a Multicolor top piece counts as any colour.
    /// </summary>
    public static List<List<BoardCell>> GetMatches(Board board)
    {
        var matches = new List<List<BoardCell>>();
        for (int i = 0; i <= (int)PieceColor.Multicolor; i++)
        {
            PieceColor color = (PieceColor)i;
            var visited = new HashSet<BoardCell>();
            foreach (BoardCell cell in board.Cells)
            {
                if (visited.Contains(cell) || !IsOfColor(cell, color))
                {
                    continue;
                }
                var group = new List<BoardCell>();
                var open = new Stack<BoardCell>();
                open.Push(cell);
                visited.Add(cell);
                while (open.Count > 0)
                {
                    BoardCell current = open.Pop();
                    group.Add(current);
                    foreach (BoardCell neighbour in current.GetNeighbourList())
                    {
                        if (!visited.Contains(neighbour) && IsOfColor(neighbour, color))
                        {
                            visited.Add(neighbour);
                            open.Push(neighbour);
                        }
                    }
                }
                if (group.Count >= 3 && group.Exists(item => item.GetTopColor() == color))
                {
                    matches.Add(group);
                }
            }
        }
        return matches;
    }

    private static bool IsOfColor(BoardCell cell, PieceColor color)
    {
        return cell.GetTopColor() == color || cell.GetTopColor() == PieceColor.Multicolor;
    }

    /// <summary>
    /// Groups that share a cell become one.
    /// </summary>
    public static List<MatchGroup> MergeGroups(List<List<BoardCell>> groups)
    {
        var merged = new List<MatchGroup>();
        foreach (List<BoardCell> group in groups)
        {
            var matchGroup = new MatchGroup();
            matchGroup.list.AddRange(group);
            matchGroup.matchCount = 1;
            foreach (MatchGroup other in merged.FindAll(item => item.list.Exists(group.Contains)))
            {
                merged.Remove(other);
                other.list.ForEach(cell =>
                {
                    if (!matchGroup.list.Contains(cell))
                    {
                        matchGroup.list.Add(cell);
                    }
                });
                matchGroup.matchCount += other.matchCount;
            }
            merged.Add(matchGroup);
        }
        return merged;
    }

    /// <summary>
    /// Whether the hand can still be played: a block needs an empty cell, a bomb a piece to blow up.
    /// With an empty hand, whether an empty cell is left for the next one.
    /// </summary>
    public static bool CheckCanContinue(Board board, Hand hand)
    {
        if (hand == null || hand.IsEmpty)
        {
            return board.HasEmpty;
        }
        foreach (Placeable placeable in hand.Placeables)
        {
            if (placeable == null)
            {
                continue;
            }
            if (placeable.PlaceableType == PlaceableType.Block && board.HasEmpty)
            {
                return true;
            }
            if (placeable.PlaceableType == PlaceableType.Bomb && !CheckBoardEmpty(board))
            {
                return true;
            }
        }
        return false;
    }

    public static bool CheckCanWindEffect(Board board, Direction direction)
    {
        return board.GetTilesEffectedByWind(direction).Count > 0;
    }

    /// <summary>
    /// No empty cell is left on the board in play.
    /// </summary>
    public static bool CheckEmptyCells()
    {
        return !TurnManager.Instance.Board.HasEmpty;
    }

    public static bool CheckBoardEmpty(Board board)
    {
        return board.Cells.TrueForAll(cell => cell.GetTopmostPiece() == null);
    }
}
