using System.Collections.Generic;

[System.Serializable]
public class Board
{
    private BoardCell[,] cells;

    public Board(BoardCell[,] cells)
    {
        this.cells = cells;
    }

    /// <summary>
    /// An empty cell exists; a full board ends the game.
    /// </summary>
    public bool HasEmpty
    {
        get { return Cells.Exists(cell => cell.LowerPiece == null); }
    }

    public List<BoardCell> Cells
    {
        get
        {
            var list = new List<BoardCell>();
            foreach (BoardCell cell in cells)
            {
                list.Add(cell);
            }
            return list;
        }
    }

    public BoardCell GetBoardcell(int row, int column)
    {
        return cells[row, column];
    }

    /// <summary>
    /// The cells whose upper piece the wind moves: the neighbour in the wind's direction exists and has
    /// no lower piece, and no wind shield locks the cell.
    /// </summary>
    public List<BoardCell> GetTilesEffectedByWind(Direction direction)
    {
        return Cells.FindAll(cell =>
        {
            if (cell.UpperPiece == null || cell.Locked)
            {
                return false;
            }
            BoardCell neighbour = cell.GetNeighborCell(direction);
            return neighbour != null && neighbour.LowerPiece == null;
        });
    }

    /// <summary>
    /// A wind shield lasts one blow.
    /// </summary>
    public void UnlockTiles()
    {
        Cells.ForEach(cell => cell.Locked = false);
    }
}
