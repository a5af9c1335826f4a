using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A game on screen: play from the menu, placements, the wind and matches, game over, resume.</summary>
public class TurnLoopTests
{
    private const string Play = "Canvas/MainMenu/MainMenuPanel/PlayButton";
    private const string Slot0 = "Board/Hand/HandSlot0";
    private const string Slot1 = "Board/Hand/HandSlot1";

    /// <summary>A game in play, as an earlier session saved it.</summary>
    private static System.Action<PlayerSavedData> SavedGame(Board board, Hand hand, Direction wind, int score = 0, int highscore = 0)
    {
        return saved =>
        {
            Game.NoTutorial(saved);
            saved.BoardState = board;
            saved.HandState = hand;
            saved.WindDirection = wind;
            saved.ScorePoints = score;
            saved.HighScore = highscore;
        };
    }

    [Fact]
    public void PlayStartsAnEmptyBoardWithAHandAndAWind()
    {
        using (var game = new Game(Game.NoTutorial))
        {
            game.Tap(Play);
            game.Wait(3f);
            // All 25 cells, a 5 × 5 board, must be empty at the start of a new game.
            Assert.Equal(25, Game.Turn.Board.Cells.Count(cell => cell.IsCellEmpty));
            Assert.Equal(2, Game.Turn.hand.Count);
            Assert.NotNull(game.Find(Slot0 + "/Block(Clone)"));
            Assert.NotNull(game.Find(Slot1 + "/Block(Clone)"));
            Assert.NotEqual(Direction.Empty, Game.Turn.windDirection);
            // A wind is chosen, so the fire must not show the no-wind sprite.
            Assert.NotEqual("fireWindEmpty", game.Find("Board/Tent/Fire").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void BlocksLandOnEmptyCellsAndBombsOnPieces()
    {
        Board board = Game.BoardWith((0, 2, PieceColor.Red, PieceColor.Cyan), (1, 2, PieceColor.Yellow, PieceColor.Blue));
        Block block = Game.NewBlock(PieceColor.Blue, PieceColor.Purple);
        using (var game = new Game(SavedGame(board, new Hand(block, new Bomb()), Direction.E)))
        {
            game.Tap(Play);
            game.Wait(2f);
            // The board and block are re-read after Play, because Assert.Same below compares
            // against the objects the running game holds.
            board = Game.Turn.Board;
            block = (Block)Game.Turn.hand.Placeables[0];
            game.Wait(21f); // idle: the block in hand bounces, a bomb beside it doesn't

            // (0, 2) already holds two pieces, so the block is refused and the same block stays in
            // slot 0.
            game.Drag(Slot0 + "/Block(Clone)", Game.Cell(0, 2));
            game.Wait(0.5f);
            Assert.Same(block, Game.Turn.hand.Placeables[0]);
            Assert.NotNull(game.Find(Slot0 + "/Block(Clone)"));

            game.Drag(Slot0 + "/Block(Clone)", Game.Cell(0, 0));
            game.Wait(0.5f);
            // The cell must hold the block's own piece objects.
            Assert.Same(block.LowerPiece, board.GetBoardcell(0, 0).LowerPiece);
            Assert.Same(block.UpperPiece, board.GetBoardcell(0, 0).UpperPiece);
            Assert.Null(Game.Turn.hand.Placeables[0]);
            // There is one PieceController per piece, so both pieces are drawn in the cell.
            Assert.Equal(2, game.Find(Game.Cell(0, 0)).GetComponentsInChildren<PieceController>().Length);

            // A bomb on the empty (4, 4) is refused and stays in its slot.
            game.Drag(Slot1 + "/Bomb(Clone)", Game.Cell(4, 4));
            game.Wait(0.5f);
            Assert.NotNull(Game.Turn.hand.Placeables[1]);
            Assert.NotNull(game.Find(Slot1 + "/Bomb(Clone)"));

            // A tap lifts the bomb and lets it back into its slot; dragged at once, it drops where the finger lifts.
            game.Tap(Slot1 + "/Bomb(Clone)");
            game.Wait(0.5f);
            Assert.True(game.Find(Slot1 + "/Bomb(Clone)").transform.localPosition == Vector3.zero);
            game.Drag(Slot1 + "/Bomb(Clone)", Game.Cell(0, 2), 0f);
            game.Wait(0.2f);
            // The bomb removes only the upper piece of its own cell, leaving the Red lower one.
            // The neighbour (1, 2) keeps its upper piece, and with both items used the hand is
            // empty.
            Assert.Null(board.GetBoardcell(0, 2).UpperPiece);
            Assert.Equal(PieceColor.Red, board.GetBoardcell(0, 2).GetTopColor());
            Assert.NotNull(board.GetBoardcell(1, 2).UpperPiece);
            Assert.True(Game.Turn.hand.IsEmpty);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void WindMovesMatchesCascadesScoresShowsThePraiseAndDealsTheNextHand()
    {
        Board board = Game.BoardWith(
            (0, 0, PieceColor.Red, PieceColor.Blue), (0, 1, PieceColor.Red, PieceColor.Blue), (0, 3, PieceColor.Cyan, null),
            (2, 0, PieceColor.Cyan, PieceColor.Yellow),
            (4, 0, PieceColor.Purple, null), (4, 1, PieceColor.Purple, null), (4, 2, PieceColor.Purple, null), (4, 3, PieceColor.Purple, null));
        var hand = new Hand(Game.NewBlock(PieceColor.Red, PieceColor.Blue), Game.NewBlock(PieceColor.Yellow, PieceColor.Purple));
        using (var game = new Game(saved =>
        {
            // SavedGame returns an action, called here at once before setting the extra fields.
            SavedGame(board, hand, Direction.E, 200, 300)(saved);
            saved.Version103RunCompleted = true;
            // The lifetime counts sit at 9, so the cascade and multi-match of this turn are what
            // report ACHIEVEMENT_ID_43 and ACHIEVEMENT_ID_23.
            saved.LifetimeCascadeCount = 9;
            saved.LifetimeMultiMatchCount = 9;
        }))
        {
            game.Tap(Play);
            game.Wait(2f);
            board = Game.Turn.Board;
            game.Drag(Slot0 + "/Block(Clone)", Game.Cell(0, 2));
            game.Drag(Slot1 + "/Block(Clone)", Game.Cell(4, 4));
            // Both texts are looked up right after the drags, so the score panels must already
            // exist.
            var badge = game.Find("OverlayCanvas/ScoreFeedbackPanel(Clone)/Badge").GetComponent<TMPro.TextMeshProUGUI>();
            var cellPoints = game.Find("Canvas/GamePanel/ScoreTexts/0").GetComponent<TMPro.TextMeshProUGUI>();
            Assert.True(game.WaitUntil(() => cellPoints.enabled, 3f));
            Assert.Equal("10", cellPoints.text);
            // The badge must pass through x2 and then x3 as the cascade goes on.
            Assert.True(game.WaitUntil(() => badge.text == "x2", 3f));
            Assert.True(game.WaitUntil(() => badge.text == "x3", 3f));
            const string praised = "OverlayCanvas/RaccoonFeedbackPanel(Clone)/DialogBox/Text";
            Assert.True(game.WaitUntil(() => game.Find(praised) != null, 8f));
            Assert.Contains(game.Find(praised).GetComponent<TMPro.TextMeshProUGUI>().text, new[] { "Great!", "Sweet!", "Lovely!" });
            Assert.True(game.Printed("[sound] play New_Highscore2"));
            Assert.NotNull(game.Find("Canvas/GamePanel/ScorePanel/Fireworks"));
            game.Wait(4f);

            Assert.Equal(PieceColor.Yellow, board.GetBoardcell(2, 1).GetTopColor());
            Assert.Null(board.GetBoardcell(2, 0).UpperPiece);
            Assert.All(new[] { 0, 1, 2 }, column => Assert.Null(board.GetBoardcell(0, column).GetTopmostPiece()));
            List<BoardCell> row4 = Enumerable.Range(0, 5).Select(column => board.GetBoardcell(4, column)).ToList();
            Assert.Single(row4, cell => cell.GetTopColor() == PieceColor.Multicolor);
            // The saved 200 plus four scores gives 200 + 130 + 30 + 130 + 60 = 550, which is past
            // the 500 that unlocks Crosswinds.
            Assert.Equal(200 + 130 + 30 + 130 + 60, Game.Turn.CurrentScore);
            Assert.Equal((200 + 130 + 30 + 130 + 60).ToString(), game.Text("Canvas/GamePanel/ScorePanel/ScoreBoard/ScoreText"));
            // The best still shows 300 while 550 is on the board. During play, a new best shows
            // through the sound and the fireworks.
            Assert.Equal("300", game.Text("Canvas/GamePanel/ScorePanel/Best/BestScoreText"));
            Assert.True(game.Printed("[play games] achievement ACHIEVEMENT_ID_43 progress 100"));
            Assert.True(game.Printed("[play games] achievement ACHIEVEMENT_ID_23 progress 100"));
            // After the turn, the wind must change direction and a new hand of two must be dealt.
            Assert.NotEqual(Direction.E, Game.Turn.windDirection);
            Assert.Equal(2, Game.Turn.hand.Count);
            Assert.NotNull(game.Find(Slot0 + "/Block(Clone)"));

            // Past 500 points Crosswinds unlocks; a tap claims it.
            Assert.True(Game.Saved.BoostersData[Booster.CrossWinds].unlocked);
            // WhirlWind may have no entry at all, hence ContainsKey before reading unlocked.
            Assert.False(Game.Saved.BoostersData.ContainsKey(Booster.WhirlWind) && Game.Saved.BoostersData[Booster.WhirlWind].unlocked);
            game.Tap("Canvas/GamePanel/Boosters/CrossWinds");
            game.Wait(0.5f);
            Assert.Equal("Crosswinds", game.Text("OverlayCanvas/BoosterClaimPanel(Clone)/Name"));
            game.Wait(2.5f);
            Assert.True(Game.Saved.BoostersData[Booster.CrossWinds].claimed);
            // Claiming gives 3 tokens.
            Assert.Equal("3", game.Text("Canvas/GamePanel/Boosters/CrossWinds/TokenHolder/TokenText"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void NoMoveLeftEndsTheGameCountsUpANewBestAndReplays()
    {
        using (var game = new Game(saved =>
        {
            Game.LastMoveAhead(saved);
            saved.ScorePoints = 500;
            saved.HighScore = 300;
            saved.RunCount = 3;
        }))
        {
            game.Tap(Play);
            game.Wait(2f);
            game.Drag(Slot0 + "/Block(Clone)", Game.Cell(4, 4));
            const string up = "Canvas/GameOverPanel/UpPanel/";
            Assert.True(game.WaitUntil(() => game.Find(up + "ScoreText") != null, 5f));
            // The game-over score counts up from 0, so a reading taken mid-count lies between 1
            // and 499 before settling at 500.
            Assert.True(game.WaitUntil(() => game.Text(up + "ScoreText") != "0", 2f));
            Assert.InRange(int.Parse(game.Text(up + "ScoreText")), 1, 499);
            game.Wait(2f);
            Assert.Equal("500", game.Text(up + "ScoreText"));
            Assert.Equal("NEW BEST!", game.Text(up + "TitleText"));
            Assert.Equal("500", game.Text(up + "Best/BestScoreText"));
            Assert.NotNull(game.Find(up + "Fireworks"));
            Assert.Equal(500, Game.Saved.HighScore);
            // At game over the saved board is cleared, so there is no game left to resume.
            Assert.Null(Game.Saved.BoardState);

            game.Tap("Canvas/GameOverPanel/DownPanel/ReplayButton");
            game.Wait(3f);
            Assert.Null(game.Find("Canvas/GameOverPanel"));
            Assert.True(MatchController.CheckBoardEmpty(Game.Turn.Board));
            Assert.Equal(2, Game.Turn.hand.Count);
            Assert.Equal(0, Game.Turn.CurrentScore);
            // The replay starts at 0 without lowering the saved best.
            Assert.Equal(500, Game.Saved.HighScore);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void GameOverHomeGoesBackToTheMenu()
    {
        using (var game = new Game(Game.LastMoveAhead))
        {
            game.Tap(Play);
            game.Wait(2f);
            game.Drag(Slot0 + "/Block(Clone)", Game.Cell(4, 4));
            game.Wait(6f);
            game.Tap("Canvas/GameOverPanel/DownPanel/HomeButton");
            game.Wait(2f);
            Assert.NotNull(game.Find(Play));
            Assert.Null(game.Find("Canvas/GameOverPanel"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void QuitMidGameAndTheGameComesBack()
    {
        using (var game = new Game(Game.NoTutorial))
        {
            game.Tap(Play);
            game.Wait(3f);
            // The pieces are kept before the drag and compared by colour after Restart, since the
            // reloaded game holds other objects.
            Block placed = (Block)Game.Turn.hand.Placeables[0];
            Block kept = (Block)Game.Turn.hand.Placeables[1];
            Direction wind = Game.Turn.windDirection;
            game.Drag(Slot0 + "/Block(Clone)", Game.Cell(1, 1));
            game.Wait(1f);

            // The game is quit mid-game with no game over. Board, hand and wind must come back
            // from the save as they were.
            game.Restart();
            game.Tap(Play);
            game.Wait(3f);
            BoardCell cell = Game.Turn.Board.GetBoardcell(1, 1);
            Assert.Equal(placed.LowerPiece.PieceColor, cell.LowerPiece.PieceColor);
            Assert.Equal(placed.UpperPiece.PieceColor, cell.UpperPiece.PieceColor);
            Assert.Equal(2, game.Find(Game.Cell(1, 1)).GetComponentsInChildren<PieceController>().Length);
            Assert.Null(Game.Turn.hand.Placeables[0]);
            Assert.Equal(kept.UpperPiece.PieceColor, ((Block)Game.Turn.hand.Placeables[1]).UpperPiece.PieceColor);
            Assert.Equal(wind, Game.Turn.windDirection);
            Assert.Empty(Engine.Errors);
        }
    }
}
