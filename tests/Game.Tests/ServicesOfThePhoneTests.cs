/*
 * Checks lives, local notifications, Play Games, analytics and Facebook by the text the game shows
 * and the tagged lines it prints. Each test shapes the saved data through the lambda it passes to
 * Game. The two helpers set up a game that is one move from its end and then play that move
 * through to the game-over panel. Engine.Printed is cleared in places so that a later count or
 * search covers only one action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Lives, local notifications, Google Play, Facebook and analytics.</summary>
public class ServicesOfThePhoneTests
{
    /// <summary>
    /// Ends in a slash so child names can be appended directly.
    /// </summary>
    private const string Menu = "Canvas/MainMenu/MainMenuPanel/";

    /// <summary>Game.LastMoveAhead with an upper piece on (0, 0) too, and Lightning to use.</summary>
    private static void LastMoveAhead(PlayerSavedData saved)
    {
        Game.LastMoveAhead(saved);
        saved.BoardState.GetBoardcell(0, 0).UpperPiece = new Piece(PieceColor.Blue);
        // A score of 700 above the high score of 300 makes this run a new best, which is why 700
        // is later expected in the leaderboard report, the analytics line and the Facebook post.
        saved.ScorePoints = 700;
        saved.HighScore = 300;
        // A claimed Lightning booster with 3 is what lets the analytics test tap Lightning and
        // then aim it at the upper piece placed on (0, 0).
        saved.BoostersData = new Dictionary<Booster, BoosterData> { { Booster.Lightning, new BoosterData(true, 3) { claimed = true } } };
    }

    private static void GameOver(Game game)
    {
        game.Tap(Menu + "PlayButton");
        game.Wait(2f);
        game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(4, 4));
        // WaitUntil polls for up to 6 seconds, and the assertion makes a game that does not end
        // fail here rather than later.
        Assert.True(game.WaitUntil(() => game.Find("Canvas/GameOverPanel") != null, 6f));
    }

    [Fact]
    public void LivesHudShowsTheSavedLivesAndItsPanelsVideoFillsThem()
    {
        using (var game = new Game(saved =>
        {
            saved.LastRecordedLifeCount = 3;
            saved.LastRecordedTime = DateTime.UtcNow;
        }))
        {
            Assert.True(game.Printed("[sound] play menuMusic"));
            Assert.Equal("3", game.Text(Menu + "Lives/LifeCount"));
            // With 3 lives recorded just now, the Info text must read 14:xx or 15:xx, that is a
            // time from 14:00 to 15:59.
            Assert.Matches("^1[45]:[0-5][0-9]$", game.Text(Menu + "Lives/Info"));
            game.Tap(Menu + "Lives/LifeButton");
            game.Wait(1f);
            Assert.Equal("Need more lives?", game.Text("LifePanel/Content/HeadlineHolder/Headline"));
            game.Tap("LifePanel/Content/VideoButton");
            game.Wait(1f);
            // After the video the counter reads 5, Info switches to "full", and the fill-up sound
            // is printed.
            Assert.Equal("5", game.Text(Menu + "Lives/LifeCount"));
            Assert.Equal("full", game.Text(Menu + "Lives/Info"));
            Assert.True(game.Printed("[sound] play Fill_Up_All_Lives"));
            game.Tap("LifePanel/Content/DoneButton");
            game.Wait(1f);
            Assert.Null(game.Find("LifePanel/Content"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void FromTheFourthSessionPauseSchedulesTheNotificationsAndResumeCancelsThem()
    {
        using (var game = new Game(saved =>
        {
            Game.NoTutorial(saved);
            saved.SessionCounter = 2;
        }))
        {
            // With SessionCounter at 2, this first pause schedules nothing; the pause after one
            // Restart is the one that schedules.
            game.Player.Pause(true);
            Assert.False(game.Printed("[notification]"));
            game.Player.Pause(false);

            game.Restart();
            Engine.Printed.Clear();
            game.Player.Pause(true);
            // Pulls the delay in seconds out of each scheduled line, such as 604800, which is
            // seven days.
            var scheduled = Engine.Printed.Select(line => Regex.Match(line, @"\[notification\] scheduled #\d+ in (\d+) s")).Where(m => m.Success).ToList();
            Assert.Contains(scheduled, m => m.Groups[1].Value == "604800");
            foreach (var m in scheduled.Where(m => m.Groups[1].Value != "604800"))
            {
                // Every delay other than 604800 seconds, added to the local time now, must fall on
                // an hour from 9 to 21 inclusive.
                int hour = DateTime.Now.AddSeconds(int.Parse(m.Groups[1].Value)).Hour;
                Assert.InRange(hour, 9, 21);
            }
            // At least one scheduled notification must contain ": Windin - " in its text.
            Assert.Contains(Engine.Printed, line => line.Contains("[notification] scheduled") && line.Contains(": Windin - "));

            Engine.Printed.Clear();
            game.Player.Pause(false);
            // Resuming must cancel exactly as many notifications as the pause scheduled.
            Assert.Equal(scheduled.Count, Engine.Printed.Count(line => line.StartsWith("[notification] cancelled")));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void GooglePlaySignsInReportsTheBestUnlocksAchievementsAndShowsTheLeaderboard()
    {
        using (var game = new Game(saved =>
        {
            LastMoveAhead(saved);
            // With RunCount 24, no achievement progress is printed at game over, and progress 100
            // appears only after Replay.
            saved.RunCount = 24;
        }))
        {
            Assert.True(game.Printed("[play games] signed in as local player"));
            game.Tap(Menu + "LeaderboardButton");
            Assert.True(game.Printed("[play games] leaderboard shown"));
            GameOver(game);
            // 700 is the ScorePoints value set by the LastMoveAhead helper.
            Assert.True(game.Printed("[play games] score 700 reported to LEADERBOARD_ID_01"));
            Assert.False(game.Printed("ACHIEVEMENT_ID_01 progress"));
            game.Tap("Canvas/GameOverPanel/DownPanel/ReplayButton");
            game.Wait(1f);
            Assert.True(game.Printed("[play games] achievement ACHIEVEMENT_ID_01 progress 100"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void AnalyticsSendsTheGamesEventsWithTheirParameters()
    {
        using (var game = new Game(LastMoveAhead))
        {
            game.Tap(Menu + "PlayButton");
            game.Wait(2f);
            game.Tap("Canvas/GamePanel/Boosters/Lightning");
            game.Wait(0.5f);
            // The cell tap aims Lightning at the upper piece from the helper, and the event
            // reports EMPTY_SQUARE_COUNT=1 with no block placed yet.
            game.Tap(Game.Cell(0, 0));
            game.Wait(1.5f);
            Assert.True(game.Printed("[analytics] BOOSTER_SCOREUNLOCK_LIGHTNING_USED RUN_PLACED_BLOCK_COUNT=0, LIFETIME_GAMEOVER_COUNT=0, EMPTY_SQUARE_COUNT=1"));
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(4, 4));
            // Checked right after the drag with no wait, so the placement event must be printed
            // straight away.
            Assert.True(game.Printed("[analytics] CORE_BLOCKPLACED RUN_PLACED_BLOCK_COUNT=1"));
            Assert.True(game.WaitUntil(() => game.Printed("[analytics] RUN_GAMEOVER SCORE=700"), 6f));
            game.Wait(1f);
            game.Tap("Canvas/GameOverPanel/DownPanel/ReplayButton");
            game.Wait(1f);
            // LIFETIME_GAMEOVER_COUNT moves from 0 in the booster event to 1 after the game over.
            Assert.True(game.Printed("[analytics] RUN_STARTED LIFETIME_GAMEOVER_COUNT=1, LANGUAGE=English"));
            Assert.True(game.Printed("RUN_START_POINT=Replay"));
        }
        // A second game with two red pieces at (0, 0) and (0, 1) and a west wind, where the first
        // block dropped at (0, 2) is expected to give the three-piece match reported below.
        using (var game = new Game(saved =>
        {
            Game.NoTutorial(saved);
            saved.BoardState = Game.BoardWith((0, 0, PieceColor.Red, null), (0, 1, PieceColor.Red, null));
            saved.HandState = new Hand(Game.NewBlock(PieceColor.Cyan, PieceColor.Red), Game.NewBlock(PieceColor.Cyan, PieceColor.Blue));
            saved.WindDirection = Direction.W;
        }))
        {
            game.Tap(Menu + "PlayButton");
            game.Wait(2f);
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(0, 2));
            game.Drag("Board/Hand/HandSlot1/Block(Clone)", Game.Cell(3, 3));
            game.Wait(3f);
            Assert.True(game.Printed("[analytics] CORE_MATCH MATCH_PIECE_COUNT=3, RUN_MATCH_COUNT=1, CONTAINS_RAINBOWSTONE=0"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void FacebookReminderLogsInAndTheBestIsLoggedAtGameOver()
    {
        using (var game = new Game(saved =>
        {
            LastMoveAhead(saved);
            // SessionCounter 4 is the state in which the Facebook reminder panel is expected
            // within 3 seconds of start.
            saved.SessionCounter = 4;
        }))
        {
            Assert.True(game.WaitUntil(() => game.Find("OverlayCanvas/FBRemindPanel(Clone)") != null, 3f));
            game.Wait(0.5f);
            game.Tap("OverlayCanvas/FBRemindPanel(Clone)/LoginButton");
            game.Wait(1f);
            Assert.True(game.Printed("[facebook] login (public_profile, user_friends) as local-user"));
            Assert.True(Game.Saved.FBLoggedIn);
            Assert.Null(game.Find("OverlayCanvas/FBRemindPanel(Clone)"));

            GameOver(game);
            game.Wait(1f);
            Assert.True(game.Printed("[facebook] POST /me/scores score=700"));
            // Single throws unless exactly one cached user exists, and that user must hold the
            // run's score of 700.
            Assert.Equal(700, Game.Saved.FbCachedUsers.Single().score);
            Assert.Empty(Engine.Errors);
        }
    }
}
