/*
 * Drives the game through its menus. Each test starts from chosen saved data, taps scene paths,
 * and checks what is on screen, the saved data, lines the engine printed (sounds, URLs, ads,
 * billing) and Application state. Game.Restart and Game.ForgetSavedData check that settings,
 * scores and prompt counters survive a new session on the same data folder. Every test ends by
 * asserting that the engine logged no errors.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Menus, settings, sound, language and the score screens.</summary>
public class MenuTests
{
    /// <summary>
    /// Path prefix of the main menu's buttons, and the path of the shared prompt panel used by the
    /// restart and rate questions.
    /// </summary>
    private const string Menu = "Canvas/MainMenu/MainMenuPanel/";
    private const string Panel = "OverlayCanvas/TutorialBoard(Clone)";

    [Fact]
    public void MenuPlayPauseContinueRestartAndHome()
    {
        using (var game = new Game(Game.NoTutorial))
        {
            game.Tap(Menu + "PlayButton");
            game.Wait(3f);
            // Playing moves the camera to y = 0. Going home should bring it back to 26.68, as
            // checked further down.
            Assert.Equal(0f, Camera.main.transform.position.y, 2);
            Assert.Null(game.Find("Canvas/MainMenu"));
            Assert.True(game.Printed("[sound] play gameMusic"));

            game.Tap("Canvas/GamePanel/PauseButton");
            game.Wait(1f);
            game.Tap("Canvas/PausePanel/ContinueButton");
            game.Wait(1f);
            Assert.Null(game.Find("Canvas/PausePanel"));
            Assert.NotNull(game.Find("Canvas/GamePanel"));

            // A block placed before the restart prompt shows that answering No keeps the board as
            // it was.
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(2, 2));
            game.Wait(1f);
            game.Tap("Canvas/GamePanel/PauseButton");
            game.Wait(1f);
            game.Tap("Canvas/PausePanel/RestartButton");
            game.Wait(1f);
            Assert.Equal("Restart?", game.Text(Panel + "/Title"));
            game.Tap(Panel + "/buttons/NoButton");
            game.Wait(1f);
            Assert.NotNull(game.Find("Canvas/PausePanel"));
            Assert.False(Game.Turn.Board.GetBoardcell(2, 2).IsCellEmpty);
            // The prompt's texts are let go once shown: they stop listening for a change of language.
            int listening = LanguageListeners();
            // Opening and closing the prompt a second time must leave the listener count
            // unchanged.
            game.Tap("Canvas/PausePanel/RestartButton");
            game.Wait(1f);
            game.Tap(Panel + "/buttons/NoButton");
            game.Wait(1f);
            Assert.Equal(listening, LanguageListeners());

            // Going home and pressing Play again resumes the same game, and (2, 2) still shows its
            // two pieces.
            game.Tap("Canvas/PausePanel/HomeButton");
            game.Wait(2f);
            Assert.NotNull(game.Find(Menu + "PlayButton"));
            Assert.Equal(26.68f, Camera.main.transform.position.y, 2);
            game.Tap(Menu + "PlayButton");
            game.Wait(3f);
            Assert.False(Game.Turn.Board.GetBoardcell(2, 2).IsCellEmpty);
            Assert.Equal(2, game.Find(Game.Cell(2, 2)).GetComponentsInChildren<PieceController>().Length);

            game.Tap("Canvas/GamePanel/PauseButton");
            game.Wait(1f);
            game.Tap("Canvas/PausePanel/RestartButton");
            game.Wait(1f);
            // Confirming the restart clears the board and deals a new hand of two.
            game.Tap(Panel + "/buttons/YesButton");
            game.Wait(3f);
            Assert.Null(game.Find("Canvas/PausePanel"));
            Assert.True(MatchController.CheckBoardEmpty(Game.Turn.Board));
            Assert.Equal(2, Game.Turn.hand.Count);
            Assert.Empty(Engine.Errors);
        }
    }

    /// <summary>How many texts listen for a change of language, once those no one keeps are collected.</summary>
    private static int LanguageListeners()
    {
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        // The field is read by reflection. If no listener remains it is null, and
        // GetInvocationList then throws.
        var listeners = (System.Delegate)typeof(Lean.LeanLocalization).GetField("OnLocalizationChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        return listeners.GetInvocationList().Length;
    }

    [Fact]
    public void BackClosesWhatIsOpenAndQuitsFromTheMenuAfterSaving()
    {
        using (var game = new Game(Game.NoTutorial))
        {
            game.Tap(Menu + "PlayButton");
            game.Wait(3f);
            // In play, the first Back opens the pause panel and the second closes it.
            game.Player.Back();
            game.Wait(1f);
            Assert.NotNull(game.Find("Canvas/PausePanel"));
            game.Player.Back();
            game.Wait(1f);
            Assert.Null(game.Find("Canvas/PausePanel"));

            game.Tap("Canvas/GamePanel/PauseButton");
            game.Wait(1f);
            game.Tap("Canvas/PausePanel/HomeButton");
            game.Wait(2f);
            // HighScore is set just before Back from the menu. Forgetting the cached data and
            // reading 77 again shows that Back saved before it quit.
            Game.Saved.HighScore = 77;
            game.Player.Back();
            Assert.True(Application.QuitRequested);
            Game.ForgetSavedData();
            Assert.Equal(77, Game.Saved.HighScore);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void SettingsChangeShowTheirStateAndAreKeptAfterARestart()
    {
        const string settings = "Canvas/Settings/";
        using (var game = new Game(Game.NoTutorial))
        {
            game.Tap(Menu + "SettingsButton");
            game.Wait(1f);
            // Each toggle flips its setting and shows its state in the toast. Battery saver sets
            // the target frame rate to 30.
            game.Tap(settings + "Sound/Toggle");
            game.Tap(settings + "Music/Toggle");
            game.Tap(settings + "BatterySaver/Toggle");
            game.Wait(0.2f);
            Assert.Equal("Battery saver on", game.Text(settings + "Toast/Body"));
            Assert.Equal(30, Application.targetFrameRate);
            game.Tap(settings + "ScreenShake/Toggle");
            game.Wait(0.2f);
            Assert.Equal("Screen shake off", game.Text(settings + "Toast/Body"));
            Assert.Equal("soundOff", game.Find(settings + "Sound").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.Equal("musicOff", game.Find(settings + "Music").GetComponent<UnityEngine.UI.Image>().sprite.name);
            // Clearing the print log lets the next check show that, with sound muted, the back
            // button plays no tap sound.
            Engine.Printed.Clear();
            game.Tap(settings + "BackButton");
            game.Wait(1f);
            Assert.False(game.Printed("[sound] play Button_Tap"));

            // After a restart, the settings, sprites and frame rate all come back from the saved
            // data.
            game.Restart();
            game.Tap(Menu + "SettingsButton");
            game.Wait(1f);
            Assert.True(Game.Saved.IsSoundMute);
            Assert.True(Game.Saved.IsMusicMute);
            Assert.True(Game.Saved.BatterySaveModeOn);
            Assert.False(Game.Saved.ScreenShakeEnabled);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal("soundOff", game.Find(settings + "Sound").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.True(game.Find(settings + "ScreenShake/Toggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void LanguageFollowsTheDeviceFallsToItsMappingAndIsKept()
    {
        // A German device shows German text.
        using (var game = new Game(language: SystemLanguage.German))
        {
            Assert.Equal("voll", game.Text(Menu + "Lives/Info"));
            game.Restart();
        }
        // Ukrainian falls to Russian, and that mapping is stored as the saved LanguageIndex.
        using (var game = new Game(language: SystemLanguage.Ukrainian))
        {
            Assert.Equal("полно", game.Text(Menu + "Lives/Info"));
            Assert.Equal(LanguageParameters.list.IndexOf(SystemLanguage.Russian), Game.Saved.LanguageIndex);
        }
        using (var game = new Game(language: SystemLanguage.Swedish))
        {
            // A Swedish device shows "full".
            Assert.Equal("full", game.Text(Menu + "Lives/Info"));
        }
        // A saved LanguageIndex for German wins over an English device.
        using (var game = new Game(saved => saved.LanguageIndex = LanguageParameters.list.IndexOf(SystemLanguage.German), SystemLanguage.English))
        {
            Assert.Equal("voll", game.Text(Menu + "Lives/Info"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void RatePromptAfterANewBestOpensTheStorePage()
    {
        // One move from the end, with a score of 300 over a best of 200. Filling (4, 4) ends the
        // game on a new best.
        using (var game = new Game(saved =>
        {
            Game.LastMoveAhead(saved);
            saved.RateDeclined = false;
            saved.ScorePoints = 300;
            saved.HighScore = 200;
            saved.RunCount = 2;
        }))
        {
            game.Tap(Menu + "PlayButton");
            game.Wait(2f);
            game.Drag("Board/Hand/HandSlot0/Block(Clone)", Game.Cell(4, 4));
            // The rate panel is awaited for up to 8 seconds of play.
            Assert.True(game.WaitUntil(() => game.Find("OverlayCanvas/RatePanel(Clone)") != null, 8f));
            game.Wait(0.5f);
            // Rating opens the store page, sets RateDeclined and closes the panel.
            game.Tap("OverlayCanvas/RatePanel(Clone)/RateButton");
            game.Wait(1f);
            Assert.True(game.Printed("[url] open market://details?id=com.lanveren.windin2"));
            Assert.True(Game.Saved.RateDeclined);
            Assert.Null(game.Find("OverlayCanvas/RatePanel(Clone)"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void SnoozedRatePromptComesEveryThirdSessionLaterSnoozesNoDeclines()
    {
        const string rate = "OverlayCanvas/RatePanel(Clone)";
        // A snoozed prompt with RateSessionCount at 2 shows as soon as the game starts.
        using (var game = new Game(saved =>
        {
            Game.NoTutorial(saved);
            saved.RateDeclined = false;
            saved.RateSnoozing = true;
            saved.RateSessionCount = 2;
            saved.SessionCounter = 1;
            saved.Version104Introduced = true;
        }))
        {
            game.Wait(2f);
            // Closing the prompt asks whether to remind later. Yes keeps snoozing and resets
            // RateSessionCount to 0.
            game.Tap(rate + "/CloseButton");
            game.Wait(1f);
            Assert.Equal("Remind you later?", game.Text(Panel + "/Title"));
            game.Tap(Panel + "/buttons/YesButton");
            game.Wait(1f);
            Assert.True(Game.Saved.RateSnoozing);
            Assert.Equal(0, Game.Saved.RateSessionCount);

            // The next two sessions show no prompt, and the third one shows it again.
            game.Restart();
            game.Restart();
            game.Wait(2f);
            Assert.Null(game.Find(rate));
            game.Restart();
            game.Wait(2f);
            game.Tap(rate + "/CloseButton");
            game.Wait(1f);
            // No declines for good: RateDeclined is set, snoozing stops, and one tap is counted
            // for each answer.
            game.Tap(Panel + "/buttons/NoButton");
            game.Wait(1f);
            Assert.True(Game.Saved.RateDeclined);
            Assert.False(Game.Saved.RateSnoozing);
            Assert.Equal(1, Game.Saved.LifetimeRateSnoozeNoTapCount);
            Assert.Equal(1, Game.Saved.LifetimeRateSnoozeYesTapCount);
            // Back from the main menu requests quit.
            game.Player.Back();
            Assert.True(Application.QuitRequested);
            Assert.Empty(Engine.Errors);
        }
    }
}
