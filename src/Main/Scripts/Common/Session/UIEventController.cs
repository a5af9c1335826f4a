/*
 * Static events with matching Trigger methods let game code and screens signal each other without
 * holding references: a sender calls TriggerX, which synchronously invokes the handlers subscribed
 * to OnX in subscription order. Booster lookups work the other way, asking the IsBoosterUnlocked
 * handlers one by one for an answer. The events are static, so a handler stays subscribed until it
 * removes itself.
 */
using System;

/// <summary>
/// The events of the game's screens, built like SessionEventController: each event with its Trigger method.
/// </summary>
public class UIEventController
{
	#region Game Flow

	public static event Action OnStartNewGame;
	/// <summary>
	/// The null check means a trigger with no subscribers does nothing; each Trigger method below
	/// follows the same pattern.
	/// </summary>
	public static void TriggerStartNewGame() { if (OnStartNewGame != null) OnStartNewGame(); }

	public static event Action OnRestartGame;

	public static event Action OnClearGame;
	public static void TriggerClearGame() { if (OnClearGame != null) OnClearGame(); }

	public static event Action OnGameOver;
	public static void TriggerGameOver() { if (OnGameOver != null) OnGameOver(); }

	public static event Action OnGameOverAppeared;
	public static void TriggerGameOverAppeared() { if (OnGameOverAppeared != null) OnGameOverAppeared(); }

	public static event Action OnNewRunStarted;
	public static void TriggerNewRunStarted() { if (OnNewRunStarted != null) OnNewRunStarted(); }

	public static event Action OnGameRefreshed;

	/// <summary>
	/// OnCanPauseGame and OnPauseButtonLocked pass their bool straight through, so handlers receive
	/// both the true calls and the false calls and must handle each.
	/// </summary>
	public static event Action<bool> OnCanPauseGame;
	public static void TriggerCanPauseGame(bool value) { if (OnCanPauseGame != null) OnCanPauseGame(value); }

	public static event Action<bool> OnPauseButtonLocked;
	public static void TriggerPauseButtonLocked(bool value) { if (OnPauseButtonLocked != null) OnPauseButtonLocked(value); }

	#endregion

	#region Camera

	/// <summary>
	/// The four camera events are separate triggers; nothing here ties an In or Out play call to
	/// its Ended call, so the sender raises each one itself.
	/// </summary>
	public static event Action OnCameraMenuOutPlay;
	public static void TriggerCameraMenuOutPlay() { if (OnCameraMenuOutPlay != null) OnCameraMenuOutPlay(); }

	public static event Action OnCameraMenuInPlay;
	public static void TriggerCameraMenuInPlay() { if (OnCameraMenuInPlay != null) OnCameraMenuInPlay(); }

	public static event Action OnCameraMenuOutEnded;
	public static void TriggerCameraMenuOutEnded() { if (OnCameraMenuOutEnded != null) OnCameraMenuOutEnded(); }

	public static event Action OnCameraMenuInEnded;
	public static void TriggerCameraMenuInEnded() { if (OnCameraMenuInEnded != null) OnCameraMenuInEnded(); }

	#endregion

	#region Score

	public static event Action<int> OnScoreUpdated;
	public static void TriggerScoreUpdated(int score) { if (OnScoreUpdated != null) OnScoreUpdated(score); }

	public static event Action<int> OnHighscoreUpdated;
	public static void TriggerHighscoreUpdated(int highscore) { if (OnHighscoreUpdated != null) OnHighscoreUpdated(highscore); }

	public static event Action OnNewHighscore;
	public static void TriggerNewHighscore() { if (OnNewHighscore != null) OnNewHighscore(); }

	public static event Action<int, int, PieceColor> OnScoreAnimated;
	/// <summary>
	/// Handlers receive the arguments in the same order: cell index, score, colour.
	/// </summary>
	public static void TriggerScoreAnimation(int cellIndex, int score, PieceColor color) { if (OnScoreAnimated != null) OnScoreAnimated(cellIndex, score, color); }

	public static event Action<string, int> OnGetCellNameFromExplode;

	#endregion

	#region Experience

	public static event Action<int> OnXPAdd;
	public static void TriggerXPAdd(int xp) { if (OnXPAdd != null) OnXPAdd(xp); }

	public static event Action<int, int> OnLevelUp;

	public static event Action OnLevelUpStateExit;
	public static void TriggerLevelUpStateExit() { if (OnLevelUpStateExit != null) OnLevelUpStateExit(); }

	#endregion

	#region Boosters

	public static event Action<int> OnBoosterPointAdd;

	public static event Action<int> OnBoosterPointDrain;

	public static event Action<int> OnBoosterPointSet;

	public static event Action<int> OnBoosterPointUpdated;
	public static void TriggerBoosterPointUpdate(int point) { if (OnBoosterPointUpdated != null) OnBoosterPointUpdated(point); }

	public static event Action OnCheckBoosterState;

	public static event Action OnFirstBoosterAvailable;
	public static void TriggerFirstBoosterAvailable() { if (OnFirstBoosterAvailable != null) OnFirstBoosterAvailable(); }

	public static event Action OnSecondBoosterAvailable;
	public static void TriggerSecondBoosterAvailable() { if (OnSecondBoosterAvailable != null) OnSecondBoosterAvailable(); }

	public static event Action OnThirdBoosterAvailable;
	public static void TriggerThirdBoosterAvailable() { if (OnThirdBoosterAvailable != null) OnThirdBoosterAvailable(); }

	public static event Action OnNoneAvailableBoosters;
	public static void TriggerNoneAvailableBoosters() { if (OnNoneAvailableBoosters != null) OnNoneAvailableBoosters(); }

	public static event Action<BoosterSection, Action<bool>> OnUnlockBoosterSection;

	public static event Action<bool> OnBoosterActivated;
	public static void TriggerBoosterActivated(bool value) { if (OnBoosterActivated != null) OnBoosterActivated(value); }

	public static event Action<bool> OnBoosterHighlighted;
	public static void TriggerBoosterHighlight(bool value) { if (OnBoosterHighlighted != null) OnBoosterHighlighted(value); }

	public static event Action<bool, Booster> OnSpecificBoosterHighlighted;
	/// <summary>
	/// This overload has the same name as the one-argument overload but raises only
	/// OnSpecificBoosterHighlighted; a caller that wants both the general highlight and the
	/// per-booster highlight has to call both.
	/// </summary>
	public static void TriggerBoosterHighlight(bool value, Booster booster) { if (OnSpecificBoosterHighlighted != null) OnSpecificBoosterHighlighted(value, booster); }

	public static event Action<Booster, bool> OnBoosterSessionStarted;
	public static void TriggerBoosterSessionStarted(Booster booster, bool value) { if (OnBoosterSessionStarted != null) OnBoosterSessionStarted(booster, value); }

	public static event Action<Booster, bool> OnBoosterLocked;
	public static void TriggerLockBooster(Booster booster, bool value) { if (OnBoosterLocked != null) OnBoosterLocked(booster, value); }

	/// <summary>
	/// Raises OnBoosterLocked once for every value of Booster in declaration order, None included,
	/// each time with the same value.
	/// </summary>
	public static void TriggerLockAllBoosters(bool value)
	{
		foreach (Booster booster in Enum.GetValues(typeof(Booster)))
		{
			// Each call goes through TriggerLockBooster, so with no OnBoosterLocked subscribers
			// the loop still runs but raises nothing.
			TriggerLockBooster(booster, value);
		}
	}

	public static event Action<Booster> OnBoosterDisabled;
	public static void TriggerBoosterDisabled(Booster booster) { if (OnBoosterDisabled != null) OnBoosterDisabled(booster); }

	public static event Action<Booster> OnBoosterAvailableToClaim;
	public static void TriggerBoosterAvailableToClaim(Booster booster) { if (OnBoosterAvailableToClaim != null) OnBoosterAvailableToClaim(booster); }

	public static event Action<Booster> OnBoosterClaimStarted;
	public static void TriggerBoosterClaimStarted(Booster booster) { if (OnBoosterClaimStarted != null) OnBoosterClaimStarted(booster); }

	public static event Action<Booster> OnBoosterRewarded;
	public static void TriggerBoosterRewarded(Booster booster) { if (OnBoosterRewarded != null) OnBoosterRewarded(booster); }

	public static event Action<Booster> OnBoosterUnlocked;
	public static void TriggerBoosterUnlocked(Booster booster) { if (OnBoosterUnlocked != null) OnBoosterUnlocked(booster); }

	public static event Action<string> OnBoosterRestored;

	public static event Action OnBoosterRewardedWithRemovedAds;
	public static void TriggerBoosterRewardedWithRemovedAds() { if (OnBoosterRewardedWithRemovedAds != null) OnBoosterRewardedWithRemovedAds(); }

	/// <summary>
	/// Each booster button answers whether it is the given booster and unlocked.
	/// </summary>
	public static event Func<Booster, bool> IsBoosterUnlocked;

	/// <summary>
	/// Raises no event despite its name: returns true when some IsBoosterUnlocked handler claims a
	/// booster other than None.
	/// </summary>
	public static bool TriggerHasUnlockedBooster()
	{
		return GetUnlockedBooster() != Booster.None;
	}

	/// <summary>
	/// Returns the first booster, in Booster's declaration order, that any handler answers true
	/// for. For example, if one button answers true for WhirlWind and another for Lightning, the
	/// result is whichever of the two is declared first in Booster.
	/// </summary>
	public static Booster GetUnlockedBooster()
	{
		// With no subscribers there is nothing to ask, so the result is None.
		if (IsBoosterUnlocked != null)
		{
			foreach (Booster booster in Enum.GetValues(typeof(Booster)))
			{
				// Invoking a Func event directly would return only the last handler's answer, so
				// each handler is called on its own and any true answer counts.
				foreach (Func<Booster, bool> handler in IsBoosterUnlocked.GetInvocationList())
				{
					// None is skipped, so a handler that answers true for it is never reported as
					// an unlocked booster.
					if (booster != Booster.None && handler(booster))
					{
						return booster;
					}
				}
			}
		}
		// This is also the result when handlers exist but none of them answers true for any
		// booster.
		return Booster.None;
	}

	#endregion
}
