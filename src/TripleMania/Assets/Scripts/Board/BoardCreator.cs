/*
 * Builds a Row by Column grid, reusing any supplied cell whose Row and Column match a position and
 * creating an empty cell elsewhere, then links each cell to its neighbors and wraps the grid in a
 * Board. Linking runs as a second pass because a neighbor must already sit in the array before it
 * can be referenced.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BoardCreator  {
    public static Board CreateBoard(List<BoardCell> preCreatedCells = null)
    {
        BoardCell[,] cells = new BoardCell[BoardParameters.Row, BoardParameters.Column];
        for (int i = 0; i < BoardParameters.Row; i++)
        {
            for (int j = 0; j < BoardParameters.Column; j++)
            {
                BoardCell preCreatedCell = null;
                if (preCreatedCells != null)
                {
                    // Find returns the first match, so with duplicate positions the earlier cell
                    // wins; supplied cells outside the grid are never picked up.
                    preCreatedCell = preCreatedCells.Find(item => item.Row == i && item.Column == j);
                }

                if (preCreatedCell != null)
                {
                    cells[i, j] = preCreatedCell;
                }
                else
                {
                    cells[i, j] = new BoardCell(i, j, new Block(null, null));
                }
            }
        }
        for (int i = 0; i < BoardParameters.Row; i++)
        {
            for (int j = 0; j < BoardParameters.Column; j++)
            {
                BoardCell neighbor;

                // Row grows southward and column eastward: cell (0,0) gets null for N and W, cell
                // (1,0) as S and cell (0,1) as E.
                BoardCell boardCell = cells[i, j];

                // North Check
                if (i > 0)
                {
                    neighbor = cells[i - 1, j];
                    boardCell.SetNeighborCells(neighbor, Direction.N);
                }
                else
                {
                    boardCell.SetNeighborCells(null, Direction.N);
                }
                // South Check
                if (i < BoardParameters.Row - 1)
                {
                    neighbor = cells[i + 1, j];
                    boardCell.SetNeighborCells(neighbor, Direction.S);
                }
                else
                {
                    boardCell.SetNeighborCells(null, Direction.S);
                }
                // East Check
                if (j < BoardParameters.Column - 1)
                {
                    neighbor = cells[i, j + 1];
                    boardCell.SetNeighborCells(neighbor, Direction.E);
                }
                else
                {
                    boardCell.SetNeighborCells(null, Direction.E);
                }
                // West Check
                if (j > 0)
                {
                    neighbor = cells[i, j - 1];
                    boardCell.SetNeighborCells(neighbor, Direction.W);
                }
                else
                {
                    boardCell.SetNeighborCells(null, Direction.W);
                }
                // Empty is stored as null as well, so GetNeighborCell never throws for that
                // direction on a built board.
                boardCell.SetNeighborCells(null, Direction.Empty);
            }
        }
        Board board = new Board(cells);

        return board;
    }

}
