/*
 * Models one board square holding a Block with two stacked piece slots, lower then upper, plus
 * links to its neighboring cells. Pieces fill bottom up: PushPiece takes the lower slot first and
 * PopPiece removes the upper first, so the cell acts as a two-deep stack. The neighbor links are
 * filled afterwards by BoardCreator, and most queries read either the topmost piece or the
 * neighbor map.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BoardCell
{
    private int row;
    private int column;
    /// <summary>
    /// Filled through SetNeighborCells; a lookup throws for a direction never set, and off-board
    /// directions hold null.
    /// </summary>
    private Dictionary<Direction, BoardCell> neighborCells;
    private Block block = new Block(null, null);
    /// <summary>
    /// Stored rather than derived from the pieces: SwapPieces, DropUpperPieceDown and
    /// RemoveUpperPiece leave it unchanged.
    /// </summary>
    private bool isCellEmpty;
    public BoardCell(int row, int column, Block block)
    {
        this.row = row;
        this.column = column;
        // block must be non-null here, since the next line reads its lower piece.
        this.block = block;
        isCellEmpty = LowerPiece == null ? true : false;
        neighborCells = new Dictionary<Direction, BoardCell>();
        Locked = false;
    }
    #region Properties
    public int Row { get { return row; } set { row = value; } }
    public int Column { get { return column; } set { column = value; } }
    public Block Block { get { return block; } set { block = value; } }
    public Piece UpperPiece { get { return block.UpperPiece; } set { block.UpperPiece = value; } }
    public Piece LowerPiece { get { return block.LowerPiece; } set { block.LowerPiece = value; } }
    public bool IsCellEmpty { get { return isCellEmpty; } set { isCellEmpty = value; } }
    public bool Locked { get; set; }
    public bool IsFull
    {
        get
        {
            return UpperPiece != null;
        }
    }
    #endregion
    #region BoardCell methods
    /// <summary>
    /// Does nothing when both slots are taken; a piece pushed onto an occupied lower slot becomes
    /// the upper one.
    /// </summary>
    public void PushPiece(Piece piece)
    {
        if (!IsFull)
        {
            if (LowerPiece != null)
            {
                UpperPiece = piece;
            }
            else if (LowerPiece == null)
            {
                LowerPiece = piece;
                isCellEmpty = false;
            }
        }
    }
    public Piece GetTopmostPiece()
    {
        Piece ret = null;

        if (UpperPiece != null)
        {
            ret = UpperPiece;
        }
        else if (LowerPiece != null)
        {
            ret = LowerPiece;
        }
        return ret;
    }
    /// <summary>
    /// Returns null for an empty cell; the cell is flagged empty only when the lower piece is
    /// taken.
    /// </summary>
    public Piece PopPiece()
    {
        Piece ret = null;

        if (UpperPiece != null)
        {
            ret = UpperPiece;
            UpperPiece = null;
        }
        else if (LowerPiece != null)
        {
            ret = LowerPiece;
            LowerPiece = null;
            isCellEmpty = true;
        }
        return ret;
    }
    public void SwapPieces()
    {
        if (UpperPiece != null)
        {
            Piece temp = UpperPiece;
            UpperPiece = LowerPiece;
            LowerPiece = temp;
        }
    }
    /// <summary>
    /// Lets an upper piece fall into a vacated lower slot; otherwise nothing changes.
    /// </summary>
    public void DropUpperPieceDown()
    {
        if (UpperPiece != null && LowerPiece == null)
        {
            LowerPiece = UpperPiece;
            UpperPiece = null;
        }
    }
    public void PlaceBlock(Block other)
    {
        block = other;
        IsCellEmpty = false;

    }
    public void RemoveUpperPiece()
    {
        UpperPiece = null;
    }
    /// <summary>
    /// Counts matching layers, 0 to 2; a cell holding two blue pieces gives 2 for blue.
    /// </summary>
    public int Contains(PieceColor color)
    {
        int retVal = 0;
        if (LowerPiece != null && LowerPiece.PieceColor == color)
        {
            retVal++;
        }
        if (UpperPiece != null && UpperPiece.PieceColor == color)
        {
            retVal++;
        }
        return retVal;
    }
    /// <summary>
    /// Only fills an empty lower slot; if it is occupied the piece is not placed here.
    /// </summary>
    public void MovePieceByWind(Piece piece)
    {
        if (LowerPiece == null)
        {
            LowerPiece = piece;
            isCellEmpty = false; // Lower piece dolu yani cell da dolu demektir
        }
    }
    public BoardCell GetNeighborCell(Direction direction)
    {
        return neighborCells[direction];
    }
    /// <summary>
    /// Empty when the neighbor is off-board or holds no piece, otherwise the color of its topmost
    /// piece.
    /// </summary>
    public PieceColor GetNeighbourColor(Direction dir)
    {
        PieceColor ret = PieceColor.Empty;
        if (GetNeighborCell(dir) != null && GetNeighborCell(dir).GetTopmostPiece() != null)
            ret = GetNeighborCell(dir).GetTopmostPiece().PieceColor;
        return ret;
    }
    /// <summary>
    /// Skips null links, so on a board built by BoardCreator a corner cell yields two cells and an
    /// inner cell four.
    /// </summary>
    public List<BoardCell> GetNeighbourList()
    {
        var neighbours = new List<BoardCell>();

        foreach (KeyValuePair<Direction, BoardCell> dirCell in neighborCells)
        {
            if (dirCell.Value != null)
                neighbours.Add(dirCell.Value);
        }

        return neighbours;
    }
    public List<Piece> GetPieceList()
    {
        var pieces = new List<Piece>();

        if (UpperPiece != null)
            pieces.Add(UpperPiece);

        if (LowerPiece != null)
            pieces.Add(LowerPiece);

        return pieces;
    }
    public bool IsNeighbour(BoardCell cell)
    {
        if (GetNeighbourList().Contains(cell))
            return true;
        return false;
    }
    public PieceColor GetTopColor()
    {
        PieceColor ret = PieceColor.Empty;

        if (GetTopmostPiece() != null)
            ret = GetTopmostPiece().PieceColor;
        return ret;
    }
    public void SetNeighborCells(BoardCell neighborCell, Direction direction)
    {
        neighborCells[direction] = neighborCell;
    }

    /// <summary>
    /// Swaps in a new empty Block instead of clearing the pieces inside the old one.
    /// </summary>
    public void Clear()
    {
        block = new Block(null, null);
        IsCellEmpty = true;
    }
    #endregion
}
