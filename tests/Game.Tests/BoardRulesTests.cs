/*
 * Checks the board model on its own, without starting the game. Each test builds a board with
 * Game.BoardWith or BoardCreator.CreateBoard and asserts what the model's static helpers return.
 * The tests cover neighbour links, which cells the wind takes, finding and merging matches, the
 * continue check, and the shape score strategy.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>The board model's rules: geometry, stacking, wind, matches, continuing and scores.</summary>
public class BoardRulesTests
{
    [Fact]
    public void BoardCreatorLinksNeighboursAndLeavesEdgesOpen()
    {
        Board board = BoardCreator.CreateBoard();
        BoardCell cell = board.GetBoardcell(2, 3);
        // North lowers the row and east raises the column, so (2, 3) has (1, 3) above it and (2,
        // 4) to its right.
        Assert.Same(board.GetBoardcell(1, 3), cell.GetNeighborCell(Direction.N));
        Assert.Same(board.GetBoardcell(3, 3), cell.GetNeighborCell(Direction.S));
        Assert.Same(board.GetBoardcell(2, 4), cell.GetNeighborCell(Direction.E));
        Assert.Same(board.GetBoardcell(2, 2), cell.GetNeighborCell(Direction.W));
        // (0, 4) is the top-right corner, so its north and east neighbours are null; they do not
        // wrap round to the other side.
        Assert.Null(board.GetBoardcell(0, 4).GetNeighborCell(Direction.N));
        Assert.Null(board.GetBoardcell(0, 4).GetNeighborCell(Direction.E));
        // (4, 0) is the bottom-left corner, and its neighbour list holds only cells that exist, so
        // it has two entries.
        Assert.Equal(2, board.GetBoardcell(4, 0).GetNeighbourList().Count);
    }

    [Fact]
    public void WindTakesUpperPiecesWithAnEmptyDownwindCellUnlessLocked()
    {
        Board board = Game.BoardWith((1, 1, PieceColor.Red, PieceColor.Cyan), (2, 3, PieceColor.Cyan, PieceColor.Red),
            (2, 4, PieceColor.Blue, null), (0, 4, PieceColor.Blue, PieceColor.Purple), (3, 0, PieceColor.Blue, PieceColor.Red));
        // Locking (3, 0) should keep it out of the wind even though the cell east of it is empty.
        board.GetBoardcell(3, 0).Locked = true;
        // Under an east wind, (1, 1) is the only cell taken. (2, 3) is blocked by the block on (2,
        // 4), (0, 4) has no cell to its east, (2, 4) has no upper piece, and (3, 0) is locked.
        Assert.Equal(new[] { board.GetBoardcell(1, 1) }, board.GetTilesEffectedByWind(Direction.E));
        board.UnlockTiles();
        // After UnlockTiles, (3, 0) counts again: under a south wind the cell below it, (4, 0), is
        // empty.
        Assert.Contains(board.GetBoardcell(3, 0), board.GetTilesEffectedByWind(Direction.S));
    }

    [Fact]
    public void ThreeConnectedOfAColourMatchAndAMulticolorJoinsAndMergesTwoGroups()
    {
        // The red upper piece on (1, 1) touches the red on (0, 1), so three reds connect and
        // exactly one match is expected.
        Board two = Game.BoardWith((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Red, null), (1, 1, PieceColor.Blue, PieceColor.Red));
        Assert.Single(MatchController.GetMatches(two));

        // (2, 1) is red but two rows from the pair, so the three reds never connect and nothing
        // matches.
        Board apart = Game.BoardWith((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Red, null), (2, 1, PieceColor.Red, null));
        Assert.Empty(MatchController.GetMatches(apart));

        // The multicolor on (0, 1) touches red (0, 0) and blue (0, 2). Adding red (1, 0) and blue
        // (1, 2) gives each colour three connected cells, so two matches form and both include (0,
        // 1).
        Board rainbow = Game.BoardWith((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Multicolor, null), (0, 2, PieceColor.Blue, null),
            (1, 0, PieceColor.Red, null), (1, 2, PieceColor.Blue, null));
        List<List<BoardCell>> matches = MatchController.GetMatches(rainbow);
        Assert.Equal(2, matches.Count);
        Assert.All(matches, group => Assert.Contains(rainbow.GetBoardcell(0, 1), group));
        // MergeGroups joins the two groups that share (0, 1) into one group of 5 cells, and
        // matchCount records the 2 matches it came from.
        MatchGroup merged = Assert.Single(MatchController.MergeGroups(matches));
        Assert.Equal(5, merged.list.Count);
        Assert.Equal(2, merged.matchCount);
    }

    [Fact]
    public void CanContinueNeedsRoomForTheHand()
    {
        var fullCells = new List<(int, int, PieceColor, PieceColor?)>();
        // Colours alternate by (row + column) % 2, so no cell shares its colour with a neighbour
        // and the full board holds no match.
        for (int row = 0; row < BoardParameters.Row; row++)
            for (int column = 0; column < BoardParameters.Column; column++)
                fullCells.Add((row, column, (PieceColor)((row + column) % 2), null));
        Board full = Game.BoardWith(fullCells.ToArray());
        Board empty = BoardCreator.CreateBoard();
        var block = new Block(new Piece(PieceColor.Red), new Piece(PieceColor.Red));

        // A block needs an empty cell. A bomb is the reverse: usable on the full board but not on
        // the empty one. An empty hand continues on the empty board but not on the full one.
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
        // A row of four reds on row 0 and a row of three blues on row 3 form two separate groups.
        Board board = Game.BoardWith((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Red, null), (0, 2, PieceColor.Red, null), (0, 3, PieceColor.Red, null),
            (3, 0, PieceColor.Blue, null), (3, 1, PieceColor.Blue, null), (3, 2, PieceColor.Blue, null));
        List<MatchGroup> groups = MatchController.MergeGroups(MatchController.GetMatches(board));
        var strategy = new ShapeMatchScoreStrategy();
        MatchGroup four = groups.Find(group => group.list.Count == 4);
        // The four-cell group scores 15 a piece, 60 in all. The three-cell group adds 30, for a
        // total of 90. Cascade level 2 gives 2 × 90 × 2 = 360, and the multi-match score for these
        // two groups equals the 90 total.
        Assert.Equal(15, strategy.GetPieceScore(four));
        Assert.Equal(60, strategy.GetGroupScore(four));
        Assert.Equal(60 + 30, strategy.GetTotalScore(groups));
        Assert.Equal(2 * 90 * 2, strategy.GetCascadeScore(groups, 2));
        Assert.Equal(90, strategy.GetMultiMatchScore(groups));
    }
}
