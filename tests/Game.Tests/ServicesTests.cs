using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The shared services: the saved data, the timers; and the start of the game.</summary>
public class ServicesTests
{
    [Fact]
    public void SavedGameSurvivesSaveAndFreshLoad()
    {
        using (var game = new Game())
        {
            Board board = BoardCreator.CreateBoard();
            var placed = new Block(new Piece(PieceColor.Cyan), new Piece(PieceColor.Red));
            placed.PlaceOnCell(board.GetBoardcell(2, 3));
            var inHand = new Block(new Piece(PieceColor.Blue), new Piece(PieceColor.Purple));
            game.EditSavedData(saved =>
            {
                saved.BoardState = board;
                saved.HandState = new Hand(inHand, new Bomb());
                saved.WindDirection = Direction.W;
                saved.ScorePoints = 120;
                saved.LastPlacedCell = board.GetBoardcell(2, 3);
                saved.LastPlacedBlock = placed;
                saved.BoostersData = new Dictionary<Booster, BoosterData> { { Booster.Lightning, new BoosterData(true, 2) { claimed = true } } };
                saved.TutorialPersistance[3] = true;
            });

            Game.ForgetSavedData();
            PlayerSavedData loaded = Game.Saved;
            Assert.Equal(Direction.W, loaded.WindDirection);
            Assert.Equal(120, loaded.ScorePoints);
            BoardCell cell = loaded.BoardState.GetBoardcell(2, 3);
            Assert.Same(cell, loaded.LastPlacedCell);
            Assert.Same(cell, loaded.BoardState.GetBoardcell(2, 2).GetNeighborCell(Direction.E));
            Assert.Equal(PieceColor.Cyan, cell.UpperPiece.PieceColor);
            Assert.Equal(PieceColor.Red, cell.LowerPiece.PieceColor);
            Assert.True(loaded.BoardState.HasEmpty);
            Assert.IsType<Block>(loaded.HandState.Placeables[0]);
            Assert.Equal(PlaceableType.Bomb, loaded.HandState.Placeables[1].PlaceableType);
            Assert.Same(cell.Block, loaded.LastPlacedBlock);
            Assert.True(loaded.BoostersData[Booster.Lightning].claimed);
            Assert.Equal(2, loaded.BoostersData[Booster.Lightning].token);
            Assert.True(loaded.TutorialPersistance[3]);
        }
    }

    [Fact]
    public void TimerFiresOnceAfterItsTime()
    {
        using (var game = new Game())
        {
            int fired = 0;
            string given = null;
            TimerUtility.Instance.RegisterTimer(0.5f, CountdownScope.Game, param => { fired++; given = param; }, "cell");
            game.Wait(0.45f);
            Assert.Equal(0, fired);
            game.Wait(0.1f);
            Assert.Equal(1, fired);
            Assert.Equal("cell", given);
            game.Wait(1f);
            Assert.Equal(1, fired);
        }
    }

    [Fact]
    public void StartShowsTheMainMenuWithSavedLanguageMusicAndLives()
    {
        using (var game = new Game(saved => saved.LanguageIndex = LanguageParameters.list.IndexOf(SystemLanguage.German)))
        {
            Assert.NotNull(game.Find("Canvas/MainMenu/MainMenuPanel/PlayButton"));
            Assert.Null(game.Find("Canvas/GamePanel"));
            Assert.Equal("5", game.Text("Canvas/MainMenu/MainMenuPanel/Lives/LifeCount"));
            Assert.Equal("voll", game.Text("Canvas/MainMenu/MainMenuPanel/Lives/Info"));
            Assert.True(game.Printed("[sound] play menuMusic"));
            Assert.Empty(Engine.Errors);
        }
    }
}
