/*
 * Plays through the tutorials from chosen saved states and checks each step's text, board colours
 * and saved progress. TutorialTestIndex selects the tutorial group, and the test with index 2
 * expects the TEST_TUTORIAL_GROUP_C analytics line. The Test helper fixes that choice in advance,
 * Raccoon reads the dialog text, and Top reads a cell's top colour through Game.Turn. Most steps
 * are read from the Title of the shared TutorialBoard panel and advanced with the Next button, an
 * Overlay tap or a tap on Board/Tent. Restart is used to check that saved progress resumes at the
 * same step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The tutorials, the rainbow-stone and booster steps, and the how-to panel.</summary>
public class TutorialTests
{
    private const string Play = "Canvas/MainMenu/MainMenuPanel/PlayButton";
    private const string Next = "OverlayCanvas/Overlay/NextButton";
    private const string Board = "OverlayCanvas/TutorialBoard(Clone)";
    private const string Slot0 = "Board/Hand/HandSlot0/Block(Clone)";
    private const string Slot1 = "Board/Hand/HandSlot1/Block(Clone)";

    /// <summary>
    /// Marks the group as decided with the given index; without this, as in the first test, the
    /// saved index ends up as 1.
    /// </summary>
    private static void Test(PlayerSavedData saved, int index)
    {
        saved.TutorialTestDecided = true;
        saved.TutorialTestIndex = index;
    }

    private static string Raccoon(Game game) { return game.Text("OverlayCanvas/RacoonDialog(Clone)/Raccoon/DialogBox/Text"); }

    /// <summary>
    /// Reads through Game.Turn, so it is only useful once play has started.
    /// </summary>
    private static PieceColor Top(int row, int column) { return Game.Turn.Board.GetBoardcell(row, column).GetTopColor(); }

    [Fact]
    public void FirstStartPlaysTutorialBStepByStepIntoTheGame()
    {
        using (var game = new Game())
        {
            game.Tap(Play);
            game.Wait(2f);
            Assert.Equal(1, Game.Saved.TutorialTestIndex);
            Assert.Equal("Hi! I'm Rocky. Let me show you how the wind plays.", Raccoon(game));
            game.Tap(Next);
            game.Wait(1f);
            Assert.Equal("Every block has two stones: one on top of the other.", Raccoon(game));
            game.Tap(Next);
            game.Wait(2f);

            Assert.NotNull(game.Find("OverlayCanvas/TutorialHand(Clone)"));
            // The highlighter sits on (1, 1), the target of the first real drag, while the
            // collider on (0, 0) is disabled, so the drag there at the next step leaves that cell
            // empty.
            Assert.Equal(game.Find(Game.Cell(1, 1)).transform.position, game.Find("CellHighlighter(Clone)").transform.position);
            Assert.Equal("Top", game.Find(Slot0 + "/Upper").GetComponent<SpriteRenderer>().sortingLayerName);
            Assert.False(game.Find(Game.Cell(0, 0)).GetComponent<BoxCollider2D>().enabled);
            game.Drag(Slot0, Game.Cell(0, 0));
            game.Wait(0.5f);
            Assert.True(Game.Turn.Board.GetBoardcell(0, 0).IsCellEmpty);
            game.Drag(Slot0, Game.Cell(1, 1));
            game.Wait(1f);
            game.Drag(Slot1, Game.Cell(2, 3));
            game.Wait(4f);
            // After both placements and the wait, Cyan is expected at (1, 2) and Red at (2, 4).
            Assert.Equal(PieceColor.Cyan, Top(1, 2));
            Assert.Equal(PieceColor.Red, Top(2, 4));

            Assert.Equal("Place your blocks", game.Text(Board + "/Title"));
            game.Tap(Next);
            game.Wait(1f);
            Assert.Equal("The wind blows", game.Text(Board + "/Title"));
            game.Tap(Next);
            game.Wait(3f);
            // After the "The wind blows" step and its wait, the wind is expected to point west.
            Assert.Equal(Direction.W, Game.Turn.windDirection);
            Assert.Equal("The wind turns", game.Text(Board + "/Title"));
            game.Tap(Next);
            game.Wait(1f);
            Assert.Equal("Watch the fire", game.Text(Board + "/Title"));
            game.Tap(Next);
            game.Wait(2f);

            game.Drag(Slot0, Game.Cell(3, 2));
            game.Wait(1f);
            game.Drag(Slot1, Game.Cell(3, 4));
            game.Wait(5f);
            Assert.Equal("Match three", game.Text(Board + "/Title"));
            // The match-three step clears (3, 3) and (2, 4), while (3, 1) keeps its Cyan.
            Assert.Equal(PieceColor.Empty, Top(3, 3));
            Assert.Equal(PieceColor.Empty, Top(2, 4));
            Assert.Equal(PieceColor.Cyan, Top(3, 1));
            game.Tap(Next);
            game.Wait(3f);

            game.Drag(Slot0, Game.Cell(0, 1));
            game.Wait(1f);
            game.Drag(Slot1, Game.Cell(2, 1));
            game.Wait(5f);
            // The placements leave a Multicolor stone on (2, 2), and this step moves on with a tap
            // on Board/Tent rather than on Next.
            Assert.Equal(PieceColor.Multicolor, Top(2, 2));
            Assert.Equal("Rainbow stone", game.Text(Board + "/Title"));
            game.Tap("Board/Tent");
            game.Wait(3f);
            Assert.Equal("Big match", game.Text(Board + "/Title"));
            game.Tap(Next);
            game.Wait(2f);
            Assert.Equal("Well done!", game.Text(Board + "/Title"));
            game.Tap(Next);
            game.Wait(3f);

            // The tutorial ends at TutorialIndex 1 with the game flow unlocked and a fresh hand of
            // two blocks.
            Assert.Equal(1, Game.Saved.TutorialIndex);
            Assert.False(TutorialManager.Instance.GameFlowLocked);
            Assert.Equal(2, Game.Turn.hand.Count);
            Assert.NotNull(game.Find(Slot0));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void TutorialAShowsItsMatchResumesAtTheSavedStepAndTutorialCLetsThePlayerPlay()
    {
        using (var game = new Game(saved => Test(saved, 0)))
        {
            game.Tap(Play);
            game.Wait(2f);
            Assert.Equal(PieceColor.Cyan, Top(0, 3));
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(1f);
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(2f);
            game.Drag(Slot0, Game.Cell(2, 2));
            game.Wait(1f);
            game.Drag(Slot1, Game.Cell(1, 4));
            game.Wait(1f);
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(1f);
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(5f);
            // Tutorial A's match clears rows 0 to 2 of column 3, while Red stays at (1, 4).
            Assert.All(new[] { 0, 1, 2 }, row => Assert.Equal(PieceColor.Empty, Top(row, 3)));
            Assert.Equal(PieceColor.Red, Top(1, 4));
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(2f);
            Assert.Equal(1, Game.Saved.TutorialIndex);
            Assert.Equal(2, Game.Turn.hand.Count);

            // After Restart no panel shows at first, and the saved step comes back as "Match
            // three" once the two drags and the wait are done.
            game.Restart();
            game.Tap(Play);
            game.Wait(3f);
            Assert.Null(game.Find(Board));
            game.Drag(Slot0, Game.Cell(4, 0));
            game.Drag(Slot1, Game.Cell(4, 4));
            game.Wait(6f);
            Assert.Equal("Match three", game.Text(Board + "/Title"));
            Assert.Empty(Engine.Errors);
        }
        using (var game = new Game(saved => Test(saved, 2)))
        {
            game.Tap(Play);
            game.Wait(2f);
            // Index 2 turns the tutorial off, logs group C, and starts on an empty board with two
            // blocks in hand.
            Assert.False(Game.Saved.TutorialEnabled);
            Assert.True(game.Printed("[analytics] TEST_TUTORIAL_GROUP_C"));
            Assert.Null(game.Find(Board));
            Assert.Equal(2, Game.Turn.hand.Count);
            Assert.True(MatchController.CheckBoardEmpty(Game.Turn.Board));
            Assert.Empty(Engine.Errors);
        }
    }

    /// <summary>A saved game whose next two blocks make a five-match (and pass 500 points).</summary>
    private static void FiveMatchAhead(PlayerSavedData saved, bool tutorialDone)
    {
        Test(saved, 1);
        // When tutorialDone is true, TutorialIndex is 3 with the tutorial disabled; otherwise it
        // is 1 with the tutorial enabled.
        saved.TutorialEnabled = !tutorialDone;
        saved.TutorialIndex = tutorialDone ? 3 : 1;
        saved.RateDeclined = true;
        saved.Version103RunCompleted = true;
        saved.ScorePoints = 400;
        var cells = new List<BoardCell>();
        // Puts one purple piece in each cell of row 4, columns 0 to 3, so adding the hand's purple
        // can reach five.
        for (int column = 0; column < 4; column++) cells.Add(new BoardCell(4, column, new Block(null, new Piece(PieceColor.Purple))));
        saved.BoardState = BoardCreator.CreateBoard(cells);
        saved.HandState = new Hand(Game.NewBlock(PieceColor.Cyan, PieceColor.Blue), Game.NewBlock(PieceColor.Yellow, PieceColor.Purple));
        saved.WindDirection = Direction.E;
    }

    [Fact]
    public void FirstRainbowPieceShowsTheRainbowStoneStepUntilATap()
    {
        using (var game = new Game(saved => FiveMatchAhead(saved, true)))
        {
            game.Tap(Play);
            game.Wait(2f);
            game.Drag(Slot0, Game.Cell(0, 0));
            game.Drag(Slot1, Game.Cell(4, 4));
            game.Wait(3f);
            // Single requires exactly one Multicolor cell on the board after the match.
            BoardCell rainbow = Game.Turn.Board.Cells.Single(cell => cell.GetTopColor() == PieceColor.Multicolor);
            // The piece controller is kept so its sorting layer can be checked both while the step
            // shows ("Top") and after the tap (no longer "Top").
            PieceController piece = SessionEventController.TriggerGetPieceController(rainbow.GetTopmostPiece());
            Assert.Equal("Top", piece.PieceSprite.sortingLayerName);
            Assert.Equal("Rainbow stone", game.Text(Board + "/Title"));
            // WaitForRainbowPiece stays true until Board/Tent is tapped, and the same tap clears
            // RainbowTutorialEnabled.
            Assert.True(TurnManager.Instance.WaitForRainbowPiece);

            game.Tap("Board/Tent");
            game.Wait(1f);
            Assert.Null(game.Find(Board));
            Assert.False(Game.Saved.RainbowTutorialEnabled);
            Assert.False(TurnManager.Instance.WaitForRainbowPiece);
            Assert.NotEqual("Top", piece.PieceSprite.sortingLayerName);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void BoosterStepPointsAtTheClaimableBoosterAndEndsOnceClaimed()
    {
        using (var game = new Game(saved =>
        {
            FiveMatchAhead(saved, false);
            // Turns off the rainbow step for this run.
            saved.RainbowTutorialEnabled = false;
        }))
        {
            game.Tap(Play);
            game.Wait(2f);
            Assert.NotNull(game.Find("Canvas/GamePanel/Boosters/CrossWinds"));
            game.Drag(Slot0, Game.Cell(0, 0));
            game.Drag(Slot1, Game.Cell(4, 4));
            game.Wait(6f);
            // The match must lift the score from 400 to at least 500 before the "A booster!" step
            // appears.
            Assert.True(Game.Turn.CurrentScore >= 500);
            Assert.Equal("A booster!", game.Text(Board + "/Title"));
            Assert.NotNull(game.Find("OverlayCanvas/CrossWinds"));

            game.Tap("OverlayCanvas/CrossWinds");
            game.Wait(3f);
            // Tapping the booster moves TutorialIndex to 2 and shows "Boosters". After Restart
            // that step shows again, and a tap on Board/Tent ends the tutorial at index 3.
            Assert.Equal(2, Game.Saved.TutorialIndex);
            Assert.Equal("Boosters", game.Text(Board + "/Title"));

            game.Restart();
            game.Tap(Play);
            game.Wait(3f);
            Assert.Equal("Boosters", game.Text(Board + "/Title"));
            game.Tap("Board/Tent");
            game.Wait(1f);
            Assert.False(Game.Saved.TutorialEnabled);
            Assert.Equal(3, Game.Saved.TutorialIndex);
            Assert.Null(game.Find(Board));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void HowToPanelOpensSwipesAndClosesAndTheReminderShowsOnTheFourthHand()
    {
        using (var game = new Game(saved =>
        {
            Test(saved, 1);
            saved.TutorialEnabled = false;
            saved.TutorialIndex = 3;
            saved.RateDeclined = true;
            // With the counter at 3, playing the two blocks of this hand raises it to 4 and shows
            // the how-to bubble.
            saved.BasicReminderCounter = 3;
        }))
        {
            game.Tap(Play);
            game.Wait(2f);
            game.Tap("Board/HowToButton");
            game.Wait(1f);
            const string panel = "OverlayCanvas/HowToPanel(Clone)";
            Assert.NotNull(game.Find(panel + "/Scroll/Content/Page1"));
            var scroll = game.Find(panel + "/Scroll").GetComponent<SnappableScrollRect>();
            // A drag by the offset "0,960" is expected to snap the scroll to page index 1.
            game.Drag(panel + "/Scroll", "0,960");
            game.Wait(1f);
            Assert.Equal(1, scroll.CurrentIndex);
            game.Tap(panel + "/CloseButton");
            game.Wait(1f);
            Assert.Null(game.Find(panel));

            game.Drag(Slot0, Game.Cell(0, 0));
            game.Drag(Slot1, Game.Cell(4, 4));
            game.Wait(4f);
            Assert.Equal(4, Game.Saved.BasicReminderCounter);
            Assert.Equal("Tap here to see how to play.", game.Text("OverlayCanvas/GenericBubblePanel(Clone)/Text"));
            Assert.True(Game.Saved.BasicReminderHighlighted);
            // The bubble is expected to close by itself within 5 seconds.
            game.Wait(5f);
            Assert.Null(game.Find("OverlayCanvas/GenericBubblePanel(Clone)"));
            Assert.Empty(Engine.Errors);
        }
    }
}
