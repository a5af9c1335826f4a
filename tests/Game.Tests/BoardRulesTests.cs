using System.Collections.Generic;
using Xunit;

/// <summary>The board model's rules: geometry, stacking, wind, matches, continuing and scores.</summary>
public class BoardRulesTests
{
    private static Board Board(params (int row, int column, PieceColor lower, PieceColor? upper)[] cells)
    {
        var list = new List<BoardCell>();
        foreach (var c in cells)
            list.Add(new BoardCell(c.row, c.column, new Block(c.upper.HasValue ? new Piece(c.upper.Value) : null, new Piece(c.lower))));
        return BoardCreator.CreateBoard(list);
    }

    /// <summary>TurnManager's blow: each upper piece the wind takes falls on its neighbour.</summary>
    private static void Blow(Board board, Direction direction)
    {
        foreach (BoardCell cell in board.GetTilesEffectedByWind(direction))
        {
            cell.GetNeighborCell(direction).MovePieceByWind(cell.UpperPiece);
            cell.RemoveUpperPiece();
        }
    }

    [Fact]
    public void BoardCreatorLinksNeighboursAndLeavesEdgesOpen()
    {
        Board board = BoardCreator.CreateBoard();
        BoardCell cell = board.GetBoardcell(2, 3);
        Assert.Same(board.GetBoardcell(1, 3), cell.GetNeighborCell(Direction.N));
        Assert.Same(board.GetBoardcell(3, 3), cell.GetNeighborCell(Direction.S));
        Assert.Same(board.GetBoardcell(2, 4), cell.GetNeighborCell(Direction.E));
        Assert.Same(board.GetBoardcell(2, 2), cell.GetNeighborCell(Direction.W));
        Assert.Null(board.GetBoardcell(0, 4).GetNeighborCell(Direction.N));
        Assert.Null(board.GetBoardcell(0, 4).GetNeighborCell(Direction.E));
        Assert.Equal(2, board.GetBoardcell(4, 0).GetNeighbourList().Count);
    }

    [Fact]
    public void PlacedBlockStacksLowerThenUpper()
    {
        BoardCell cell = BoardCreator.CreateBoard().GetBoardcell(1, 1);
        var lower = new Piece(PieceColor.Red);
        var upper = new Piece(PieceColor.Cyan);
        new Block(upper, lower).PlaceOnCell(cell);
        Assert.False(cell.IsCellEmpty);
        Assert.Same(upper, cell.PopPiece());
        Assert.Same(lower, cell.GetTopmostPiece());
    }

    [Fact]
    public void WindMovesUpperPiecesIntoEmptyDownwindCellsOnly()
    {
        Board board = Board((1, 1, PieceColor.Red, PieceColor.Cyan), (2, 3, PieceColor.Cyan, PieceColor.Red),
            (2, 4, PieceColor.Blue, null), (0, 4, PieceColor.Blue, PieceColor.Purple), (3, 0, PieceColor.Blue, PieceColor.Red));
        board.GetBoardcell(3, 0).Locked = true;
        Assert.Equal(new[] { board.GetBoardcell(1, 1) }, board.GetTilesEffectedByWind(Direction.E));

        Blow(board, Direction.E);
        Assert.Equal(PieceColor.Cyan, board.GetBoardcell(1, 2).GetTopColor());
        Assert.Null(board.GetBoardcell(1, 1).UpperPiece);
        Assert.NotNull(board.GetBoardcell(2, 3).UpperPiece);
        Assert.False(MatchController.CheckCanWindEffect(board, Direction.E));

        board.UnlockTiles();
        Assert.Contains(board.GetBoardcell(3, 0), board.GetTilesEffectedByWind(Direction.S));
    }

    [Fact]
    public void ThreeConnectedOfAColourMatchAndMulticolorJoins()
    {
        Board two = Board((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Red, null), (1, 1, PieceColor.Blue, PieceColor.Red));
        Assert.Single(MatchController.GetMatches(two));

        Board apart = Board((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Red, null), (2, 1, PieceColor.Red, null));
        Assert.Empty(MatchController.GetMatches(apart));

        Board rainbow = Board((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Multicolor, null), (0, 2, PieceColor.Blue, null),
            (1, 0, PieceColor.Red, null), (1, 2, PieceColor.Blue, null));
        List<List<BoardCell>> matches = MatchController.GetMatches(rainbow);
        Assert.Equal(2, matches.Count);
        Assert.All(matches, group => Assert.Contains(rainbow.GetBoardcell(0, 1), group));
    }

    [Fact]
    public void GroupsSharingACellMerge()
    {
        Board board = Board((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Multicolor, null), (0, 2, PieceColor.Blue, null),
            (1, 0, PieceColor.Red, null), (1, 2, PieceColor.Blue, null), (4, 0, PieceColor.Cyan, null), (4, 1, PieceColor.Cyan, null), (4, 2, PieceColor.Cyan, null));
        List<MatchGroup> merged = MatchController.MergeGroups(MatchController.GetMatches(board));
        Assert.Equal(2, merged.Count);
        MatchGroup shared = merged.Find(group => group.list.Contains(board.GetBoardcell(0, 1)));
        Assert.Equal(5, shared.list.Count);
        Assert.Equal(2, shared.matchCount);
    }

    [Fact]
    public void CanContinueNeedsRoomForTheHand()
    {
        var fullCells = new List<(int, int, PieceColor, PieceColor?)>();
        for (int row = 0; row < BoardParameters.Row; row++)
            for (int column = 0; column < BoardParameters.Column; column++)
                fullCells.Add((row, column, (PieceColor)((row + column) % 2), null));
        Board full = Board(fullCells.ToArray());
        Board empty = BoardCreator.CreateBoard();
        var block = new Block(new Piece(PieceColor.Red), new Piece(PieceColor.Red));

        Assert.False(MatchController.CheckCanContinue(full, new Hand(block, null)));
        Assert.True(MatchController.CheckCanContinue(empty, new Hand(block, null)));
        Assert.False(MatchController.CheckCanContinue(empty, new Hand(new Bomb(), null)));
        Assert.True(MatchController.CheckCanContinue(full, new Hand(new Bomb(), null)));
        Assert.True(MatchController.CheckCanContinue(empty, new Hand(null, null)));
        Assert.False(MatchController.CheckCanContinue(full, new Hand(null, null)));
        Assert.True(MatchController.CheckBoardEmpty(empty));
    }

    [Fact]
    public void ShapeMatchScoresGroupsCascadesAndMultiMatches()
    {
        Board board = Board((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Red, null), (0, 2, PieceColor.Red, null), (0, 3, PieceColor.Red, null),
            (3, 0, PieceColor.Blue, null), (3, 1, PieceColor.Blue, null), (3, 2, PieceColor.Blue, null));
        List<MatchGroup> groups = MatchController.MergeGroups(MatchController.GetMatches(board));
        var strategy = new ShapeMatchScoreStrategy();
        MatchGroup four = groups.Find(group => group.list.Count == 4);
        Assert.Equal(15, strategy.GetPieceScore(four));
        Assert.Equal(60, strategy.GetGroupScore(four));
        Assert.Equal(60 + 30, strategy.GetTotalScore(groups));
        Assert.Equal(2 * 90 * 2, strategy.GetCasCadeScore(groups, 2));
        Assert.Equal(90, strategy.GetMultiMatchScore(groups));
    }
}
