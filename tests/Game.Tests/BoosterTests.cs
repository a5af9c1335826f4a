/*
 * Plays the booster and undo flows through the running game. Saved writes saved data for a player
 * past every tutorial, with a given board, hand, score and booster state. Started boots the game
 * on that data and presses Play. Each test then taps and drags through the UI and reads results
 * back from TurnManager, the board in play and the saved token counts. Every test ends by
 * asserting that the engine logged no errors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>The boosters and undo: unlock, claim, use, refill, buy.</summary>
public class BoosterTests
{
    /// <summary>
    /// Path prefixes: the booster buttons in the game panel, and the overlay canvas where a chosen
    /// booster's controls appear.
    /// </summary>
    private const string Boosters = "Canvas/GamePanel/Boosters/";
    private const string Highlighted = "OverlayCanvas/";

    /// <summary>
    /// Returns the edit for a game in progress: the given board, hand and score, with an east wind.
    /// With claimed true, all four boosters are set unlocked and claimed with the given token
    /// count. With claimed false, BoostersData is not set at all, so the boosters start locked.
    /// </summary>
    private static System.Action<PlayerSavedData> Saved(Board board, Hand hand, int score, int tokens = 3, bool claimed = true)
    {
        return saved =>
        {
            Game.NoTutorial(saved);
            saved.Version103RunCompleted = true;
            saved.BoardState = board;
            saved.HandState = hand;
            saved.WindDirection = Direction.E;
            saved.ScorePoints = score;
            if (claimed)
            {
                var data = new Dictionary<Booster, BoosterData>();
                foreach (var booster in new[] { Booster.CrossWinds, Booster.WhirlWind, Booster.Lightning, Booster.RainbowBonanza })
                    data[booster] = new BoosterData(true, tokens) { claimed = true };
                saved.BoostersData = data;
            }
        };
    }

    /// <summary>
    /// Starts the game on the edited save, presses Play and waits 3 seconds so the game panel and
    /// the hand are up before the test acts.
    /// </summary>
    private static Game Started(System.Action<PlayerSavedData> saved)
    {
        var game = new Game(saved);
        game.Tap("Canvas/MainMenu/MainMenuPanel/PlayButton");
        game.Wait(3f);
        return game;
    }

    /// <summary>
    /// Reads the live count from the saved data, which is where the tests expect use and refills to
    /// show.
    /// </summary>
    private static int Tokens(Booster booster)
    {
        return Game.Saved.BoostersData[booster].token;
    }

    [Fact]
    public void LockedBoosterShowsItsScoreAndPriceAndUnlocksOnlyWhenPaid()
    {
        // The boosters are left unclaimed, so tapping Lightning opens the locked panel instead of
        // arming the booster.
        using (var game = Started(Saved(Game.BoardWith((2, 2, PieceColor.Red, null)), new Hand(Game.NewBlock(PieceColor.Blue, PieceColor.Cyan), null), 0, claimed: false)))
        {
            game.Tap(Boosters + "Lightning");
            game.Wait(0.5f);
            const string panel = "OverlayCanvas/LockedBoosterPanel(Clone)/Body";
            Assert.Equal("Unlocks at 2500 points", game.Find(panel + "/UnlockDescription").GetComponent<TMPro.TextMeshProUGUI>().text);
            Assert.Equal("USD 2.99", game.Text(panel + "/UnlockNowButton/Price"));
            // The first purchase is answered unpaid: the store is asked for lightningStoreID, a
            // Not available notice shows, and Lightning stays locked. Tapping the overlay closes
            // the notice.
            game.Tap(panel + "/UnlockNowButton");
            game.Wait(1.5f);
            Assert.True(game.Printed("[billing] purchase asked: lightningStoreID (unpaid)"));
            Assert.Equal("Not available", game.Text("OverlayCanvas/TutorialBoard(Clone)/Title"));
            Assert.False(Game.Saved.BoostersData[Booster.Lightning].unlocked);
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(1f);

            // From here on, billing answers paid, so the same taps unlock Lightning in the saved
            // data.
            UnityPurchasing.AnswerPaidForTests();
            game.Tap(Boosters + "Lightning");
            game.Wait(0.5f);
            game.Tap(panel + "/UnlockNowButton");
            game.Wait(1.5f);
            Assert.True(Game.Saved.BoostersData[Booster.Lightning].unlocked);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void CrossWindsChoosesWhereTheNextWindBlows()
    {
        Board board = Game.BoardWith((2, 2, PieceColor.Red, PieceColor.Cyan));
        var hand = new Hand(Game.NewBlock(PieceColor.Blue, PieceColor.Purple), Game.NewBlock(PieceColor.Yellow, PieceColor.Blue));
        using (var game = Started(Saved(board, hand, 0)))
        {
            game.Tap(Boosters + "CrossWinds");
            game.Wait(0.5f);
            // UpButton picks a north wind, and using the booster takes one of its 3 tokens.
            game.Tap(Highlighted + "ArrowHolder(Clone)/UpButton");
            game.Wait(1.5f);
            Assert.Equal(Direction.N, Game.Turn.windDirection);
            Assert.Equal(2, Tokens(Booster.CrossWinds));

            // Placing both hand blocks ends the turn, and the wind blows north. The cyan upper
            // piece moves from (2, 2) to (1, 2). The block dropped on (4, 0) loses its purple
            // upper piece to the empty (3, 0).
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(4, 0));
            game.Drag("Board/Hand/HandSlot1/Block(Clone)", Game.Cell(4, 4));
            game.Wait(2f);
            Assert.Equal(PieceColor.Cyan, Game.Turn.Board.GetBoardcell(1, 2).GetTopColor());
            Assert.Equal(PieceColor.Purple, Game.Turn.Board.GetBoardcell(3, 0).GetTopColor());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void WhirlwindLightningAndRainbowWorkOnTheCellsTheyAllow()
    {
        Board board = Game.BoardWith((1, 1, PieceColor.Red, PieceColor.Blue), (2, 2, PieceColor.Cyan, null), (3, 3, PieceColor.Red, PieceColor.Purple),
            (2, 3, PieceColor.Blue, null), (2, 4, PieceColor.Blue, null));
        var hand = new Hand(Game.NewBlock(PieceColor.Blue, PieceColor.Purple), Game.NewBlock(PieceColor.Yellow, PieceColor.Blue));
        using (var game = Started(Saved(board, hand, 0)))
        {
            // The assertions below read the board in play from TurnManager, not the board passed
            // into the save.
            board = Game.Turn.Board;
            game.Tap(Boosters + "WhirlWind");
            game.Wait(0.5f);
            // While WhirlWind is armed, only cells 6 and 18 carry a ClickListener. By Game.Cell's
            // numbering (column + 5 × row), these are (1, 1) and (3, 3), the two cells holding an
            // upper piece.
            Assert.Equal(new[] { "6", "18" }, game.Find("Board/Cells").GetComponentsInChildren<ClickListener>().Select(c => c.name));
            // Tapping (2, 2), which has no upper piece, changes nothing and keeps 3 tokens.
            // Tapping (1, 1) then swaps its pieces, red on top over blue, and spends a token.
            game.Tap(Game.Cell(2, 2));
            game.Wait(0.5f);
            Assert.Equal(PieceColor.Cyan, board.GetBoardcell(2, 2).GetTopColor());
            Assert.Equal(3, Tokens(Booster.WhirlWind));
            game.Tap(Game.Cell(1, 1));
            game.Wait(1.5f);
            Assert.Equal(PieceColor.Red, board.GetBoardcell(1, 1).UpperPiece.PieceColor);
            Assert.Equal(PieceColor.Blue, board.GetBoardcell(1, 1).LowerPiece.PieceColor);
            Assert.Equal(2, Tokens(Booster.WhirlWind));

            game.Tap(Boosters + "Lightning");
            game.Wait(0.5f);
            // Lightning on the empty (0, 0) spends nothing. On (3, 3) it removes the purple upper
            // piece and leaves the red lower one.
            game.Tap(Game.Cell(0, 0));
            game.Wait(0.5f);
            Assert.Equal(3, Tokens(Booster.Lightning));
            game.Tap(Game.Cell(3, 3));
            game.Wait(1.5f);
            Assert.Null(board.GetBoardcell(3, 3).UpperPiece);
            Assert.Equal(PieceColor.Red, board.GetBoardcell(3, 3).GetTopColor());
            Assert.Equal(2, Tokens(Booster.Lightning));

            // RainbowBonanza turns the top of (2, 2) multicolor, which links it with the blues on
            // (2, 3) and (2, 4) into one match.
            game.Tap(Boosters + "RainbowBonanza");
            game.Wait(0.5f);
            game.Tap(Game.Cell(2, 2));
            game.Wait(2f);
            Assert.Equal(PieceColor.Multicolor, board.GetBoardcell(2, 2).GetTopColor());
            Assert.Equal(2, Tokens(Booster.RainbowBonanza));
            Assert.Single(MatchController.GetMatches(board));

            // With Lightning armed, a tap on the tent outside the cells spends no token and leaves
            // the booster button in place.
            game.Tap(Boosters + "Lightning");
            game.Wait(0.5f);
            game.Tap("Board/Tent");
            game.Wait(0.5f);
            Assert.Equal(2, Tokens(Booster.Lightning));
            Assert.NotNull(game.Find(Boosters + "Lightning"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void EmptyBoosterRefillsOnceAGameByVideoAndRainbowOnlyByPurchase()
    {
        // Every booster starts with 0 tokens, so tapping one opens the refill panel instead of
        // arming it.
        Board board = Game.BoardWith((2, 2, PieceColor.Cyan, PieceColor.Red), (3, 3, PieceColor.Red, PieceColor.Purple));
        var hand = new Hand(Game.NewBlock(PieceColor.Blue, PieceColor.Purple), Game.NewBlock(PieceColor.Yellow, PieceColor.Blue));
        using (var game = Started(Saved(board, hand, 0, tokens: 0)))
        {
            game.Tap(Boosters + "Lightning");
            game.Wait(0.5f);
            const string refill = "OverlayCanvas/TokenRefillPanel(Clone)/Body";
            Assert.Equal("Watch a video", game.Text(refill + "/WatchButton/Action"));
            // Lightning refills by a rewarded video: it goes back to 3 tokens and purchasedOnce is
            // set.
            game.Tap(refill + "/WatchButton");
            game.Wait(3f);
            Assert.True(game.Printed("[ads] rewardedVideo shown"));
            Assert.Equal(3, Tokens(Booster.Lightning));
            Assert.True(Game.Saved.BoostersData[Booster.Lightning].purchasedOnce);

            // Spends all three tokens, alternating between (2, 2) and (3, 3) so each tap lands on
            // a cell that holds a piece.
            for (int used = 0; used < 3; used++)
            {
                game.Tap(Boosters + "Lightning");
                game.Wait(0.3f);
                game.Tap(used % 2 == 0 ? Game.Cell(2, 2) : Game.Cell(3, 3));
                game.Wait(1.5f);
            }
            Assert.Equal(0, Tokens(Booster.Lightning));
            // Once it is empty again in the same game, Lightning shows the warning panel instead
            // of the refill panel.
            game.Tap(Boosters + "Lightning");
            game.Wait(0.5f);
            Assert.NotNull(game.Find("OverlayCanvas/BoosterWarningPanel(Clone)"));
            Assert.Null(game.Find(refill));
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(0.5f);

            game.Tap(Boosters + "RainbowBonanza");
            game.Wait(0.5f);
            // RainbowBonanza's refill button shows a price, not a video, and the unpaid purchase
            // leaves its tokens at 0.
            Assert.Equal("USD 0.99", game.Text(refill + "/WatchButton/Action"));
            game.Tap(refill + "/WatchButton");
            game.Wait(1.5f);
            Assert.True(game.Printed("[billing] purchase asked: rainbowBonanzaTokenRefillStoreID (unpaid)"));
            Assert.Equal(0, Tokens(Booster.RainbowBonanza));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void UndoTakesBackThePlacementItsVideoRefillsItAndABoosterOnTheBlockEndsIt()
    {
        Block first = Game.NewBlock(PieceColor.Blue, PieceColor.Purple);
        var hand = new Hand(first, Game.NewBlock(PieceColor.Yellow, PieceColor.Blue));
        using (var game = Started(Saved(Game.BoardWith((2, 2, PieceColor.Cyan, null)), hand, 0)))
        {
            // The hand in play holds its own block, so first is taken from it for the Assert.Same
            // after undo.
            first = (Block)Game.Turn.hand.Placeables[0];
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(0, 0));
            game.Wait(1f);
            Assert.False(Game.Turn.Board.GetBoardcell(0, 0).IsCellEmpty);
            // Undo puts the same block object back in slot 0 and empties (0, 0) both in the model
            // and on screen. It leaves UndoCount at 2.
            game.Tap("UnDoButton(Clone)");
            game.Wait(1.5f);
            Assert.Same(first, Game.Turn.hand.Placeables[0]);
            Assert.Null(Game.Turn.Board.GetBoardcell(0, 0).GetTopmostPiece());
            Assert.Empty(game.Find(Game.Cell(0, 0)).GetComponentsInChildren<PieceController>());
            Assert.NotNull(game.Find("Board/Hand/HandSlot0/Block(Clone)"));
            Assert.Equal(2, Game.Saved.UndoCount);

            // With no undos left, the button does not take the move back but opens the undo panel.
            // Watching its video sets UndoCount to 3.
            Game.Saved.UndoCount = 0;
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(0, 0));
            game.Wait(1f);
            game.Tap("UnDoButton(Clone)");
            game.Wait(1f);
            Assert.False(Game.Turn.Board.GetBoardcell(0, 0).IsCellEmpty);
            game.Tap("OverlayCanvas/UnDoPanel(Clone)/WatchVideoButton");
            game.Wait(3f);
            Assert.Equal(3, Game.Saved.UndoCount);

            Assert.NotNull(game.Find("UnDoButton(Clone)"));
            // Using a booster on the block just placed removes the undo button without spending an
            // undo.
            game.Tap(Boosters + "Lightning");
            game.Wait(0.5f);
            game.Tap(Game.Cell(0, 0));
            game.Wait(1.5f);
            Assert.Null(game.Find("UnDoButton(Clone)"));
            Assert.Equal(3, Game.Saved.UndoCount);
            Assert.Empty(Engine.Errors);
        }
    }
}
