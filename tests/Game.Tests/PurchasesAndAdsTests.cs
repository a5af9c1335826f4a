/*
 * Drives the game from its main menu to check the remove-ads purchase and when ad lines are
 * printed. Each test builds a Game inside a using block, taps and drags UI objects by their
 * hierarchy path, and waits between steps. It then checks shown text, found objects, Game.Saved
 * and lines printed under tags such as "[billing]" and "[ads]". Every test ends by asserting that
 * Engine.Errors is empty.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Removing the ads through the store, and where the ads show.</summary>
public class PurchasesAndAdsTests
{
    /// <summary>
    /// Path of the remove-ads button: the first test expects it to stay after the purchase fails,
    /// and the second expects it gone after the paid one.
    /// </summary>
    private const string RemoveAds = "Canvas/MainMenu/MainMenuPanel/RemoveAdsHolder/Button";
    /// <summary>
    /// Shared confirmation panel that shows the offer, the purchase result and, in the third test,
    /// the restart question, all read through its Title and Body children.
    /// </summary>
    private const string Panel = "OverlayCanvas/TutorialBoard(Clone)";

    [Fact]
    public void RemovingAdsUnpaidFailsAndTheAdsStay()
    {
        using (var game = new Game())
        {
            game.Tap(RemoveAds);
            game.Wait(1f);
            Assert.Equal("Remove ads", game.Text(Panel + "/Title"));
            Assert.Contains("USD 2.99", game.Text(Panel + "/Body"));

            game.Tap(Panel + "/buttons/YesButton");
            game.Wait(2f);
            // No paid answer was set up, so the purchase is logged as unpaid and the panel
            // switches to the failure title.
            Assert.True(game.Printed("[billing] purchase asked: removeAdsStoreID (unpaid)"));
            Assert.Equal("Purchase failed", game.Text(Panel + "/Title"));
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(1f);
            Assert.Null(game.Find(Panel));
            Assert.False(Game.Saved.AdsAreRemoved);
            Assert.NotNull(game.Find(RemoveAds));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void PaidRemovalIsSavedHidesTheButtonAndStopsTheAds()
    {
        using (var game = new Game(Game.LastMoveAhead))
        {
            // Called before any tap so that the purchase asked for later is answered as paid.
            UnityPurchasing.AnswerPaidForTests();
            game.Tap(RemoveAds);
            game.Wait(1f);
            game.Tap(Panel + "/buttons/YesButton");
            game.Wait(2f);
            Assert.Equal("Thank you!", game.Text(Panel + "/Title"));
            Assert.Null(game.Find(RemoveAds));
            // AdsAreRemoved is read after ForgetSavedData, so this passes only if the removal
            // outlasts that call.
            Game.ForgetSavedData();
            Assert.True(Game.Saved.AdsAreRemoved);
            game.Tap("OverlayCanvas/Overlay");
            game.Wait(1f);

            // Cleared here so the "[ads]" check at the end sees only lines printed during this run
            // of play.
            Engine.Printed.Clear();
            game.Tap("Canvas/MainMenu/MainMenuPanel/PlayButton");
            game.Wait(7f);
            // The saved state makes this single drag end the game, as the GameOverPanel check
            // confirms, and the following check expects no ad line at all.
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(4, 4));
            game.Wait(6f);
            Assert.NotNull(game.Find("Canvas/GameOverPanel"));
            Assert.False(game.Printed("[ads]"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void InterstitialsOnGameOverAndRestartAndABannerDuringPlay()
    {
        using (var game = new Game(Game.LastMoveAhead))
        {
            game.Tap("Canvas/MainMenu/MainMenuPanel/PlayButton");
            game.Wait(7f);
            // The banner shows during play and is hidden again at game over, after the
            // interstitial.
            Assert.True(game.Printed("[ads] banner shown"));
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(4, 4));
            game.Wait(6f);
            Assert.True(game.Printed("[ads] interstitial shown"));
            Assert.NotNull(game.Find("Canvas/GameOverPanel"));
            Assert.True(game.Printed("[ads] banner hidden"));

            // Each Clear before an action means the next Printed check sees only what that action
            // logged.
            Engine.Printed.Clear();
            game.Tap("Canvas/GameOverPanel/DownPanel/ReplayButton");
            game.Wait(7f);
            Assert.True(game.Printed("[ads] banner shown"));
            Engine.Printed.Clear();
            game.Tap("Canvas/GamePanel/PauseButton");
            game.Wait(1f);
            Assert.True(game.Printed("[ads] banner hidden"));
            Engine.Printed.Clear();
            game.Tap("Canvas/PausePanel/RestartButton");
            game.Wait(1f);
            // Restart first asks for confirmation on the shared panel, and only after Yes does the
            // interstitial play and the board come back empty.
            game.Tap(Panel + "/buttons/YesButton");
            game.Wait(3f);
            Assert.True(game.Printed("[ads] interstitial shown"));
            Assert.NotNull(game.Find("Canvas/GamePanel"));
            Assert.Null(game.Find("Canvas/PausePanel"));
            Assert.True(MatchController.CheckBoardEmpty(Game.Turn.Board));
            Assert.Empty(Engine.Errors);
        }
    }
}
