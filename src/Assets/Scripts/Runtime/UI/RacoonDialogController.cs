/*
 * Collects the points gained since the last check and, when they reach 100, picks a localized
 * feedback line by size and shows it on the raccoon feedback panel. Start finds both raccoon
 * views, initializes them and subscribes to the score and restart events. OnScoreUpdated adds
 * score deltas into addedScore; Pop and WillPop read that total, and every Pop check resets it.
 * NativePopWithText passes straight through to the held dialog box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class RacoonDialogController : GenericSingletonMonoBehaviour<RacoonDialogController>
{

	#region PRIVATE_FIELDS

	private RacoonDialogBox raccoonDialogBox;
	private RaccoonFeedback raccoonFeedback;

	/// <summary>
	/// addedScore holds the points gained since the last Pop check; lastScore is the previously
	/// reported score, used to compute each gain.
	/// </summary>
	private int addedScore;
	private int lastScore;

	private readonly List<string> firstScoreTexts = new List<string> { "raccoonfeedbacktext1", "raccoonfeedbacktext2", "raccoonfeedbacktext3" };
	private readonly List<string> secondScoreTexts = new List<string> { "raccoonfeedbacktext4", "raccoonfeedbacktext5", "raccoonfeedbacktext6" };
	private readonly List<string> thirdScoreTexts = new List<string> { "raccoonfeedbacktext7", "raccoonfeedbacktext8", "raccoonfeedbacktext9" };
	private readonly List<string> fourthScoreTexts = new List<string> { "raccoonfeedbacktext10", "raccoonfeedbacktext11" };

	#endregion

	#region PROPERTIES

	public bool Locked { get; set; }

	#endregion

	#region PUBLIC_METHODS

	#region MonoBehaviour METHODS

	private void Awake()
	{
		base.Awake();
	}

	void Start()
	{
		raccoonDialogBox = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<RacoonDialogBox>("RacoonDialog");
		raccoonDialogBox.Initialize();
        raccoonFeedback = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<RaccoonFeedback>("RaccoonFeedbackPanel");
        raccoonFeedback.Initialize();
		UIEventController.OnScoreUpdated += OnScoreUpdated;
		UIEventController.OnRestartGame += OnRestartGame;
	}

	#endregion

	private void OnRestartGame()
	{
		Clear();
		lastScore = 0;
	}

	/// <summary>
	/// When Locked, the gathered points are dropped and nothing is shown; otherwise GetDialog
	/// decides whether to pop and resets the points.
	/// </summary>
	public bool Pop()
	{
		if (Locked)
		{
			Clear();
			return false;
		}

		bool pop;
		string dialog = GetDialog(out pop);
		if (!pop)
		{
			return false;
		}

		raccoonFeedback.PopWithText(dialog);
		return true;
	}

	public void NativePopWithText(bool pop, string phrase)
	{
		raccoonDialogBox.PopWithText(pop, phrase);
	}

	public bool IsPopped()
	{
		return raccoonFeedback.Pop;
	}

	/// <summary>
	/// Applies the same 100-point rule as Pop but only reads: it leaves addedScore untouched.
	/// </summary>
	public bool WillPop
	{
		get
		{
			if (Locked)
			{
				return false;
			}

			int score = GetScore();
			if (score < 100)
			{
				return false;
			}

			return true;
		}
	}

	public void OnScoreUpdated(int score)
	{
		// A score equal to the saved ScorePoints only resets the baseline and adds nothing.
		if (score == GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScorePoints)
		{
			lastScore = score;
			return;
		}
		if (score == 0)
		{
			addedScore = 0;
			lastScore = 0;
		}
		else
		{
			// Example: with lastScore 150 and score 420, addedScore grows by 270.
			addedScore += score - lastScore;
			lastScore = score;
		}
	}

	public void Clear()
	{
		addedScore = 0;
	}

	#endregion

	#region PRIVATE_METHODS

	private string GetDialog(out bool pop)
	{
		pop = false;
		string dialog = string.Empty;
		if (GetScore() >= 100)
		{
			pop = true;
			dialog = GetDialog(GetScore());
		}
		else
		{
			pop = false;
		}
		// The reset happens whether or not the threshold was met, so points below 100 do not carry
		// over into the next check.
		Clear();
		return dialog;
	}

	private int GetScore()
	{
		return addedScore;
	}

	/// <summary>
	/// Tiers by gained points: 100–199 uses the first list, 200–399 the second, 400–699 the third,
	/// 700–999 the fourth, and 1000 or more one fixed key. Random.Range with ints excludes its
	/// upper bound, so every index is valid; for example, 450 picks one of the third list's three
	/// keys.
	/// </summary>
	private string GetDialog(int points)
	{
		if (points >= 1000)
		{
			return "raccoonfeedbacktext12";
		}
		if (points >= 700)
			return fourthScoreTexts[Random.Range(0, fourthScoreTexts.Count)];
		if (points >= 400)
			return thirdScoreTexts[Random.Range(0, thirdScoreTexts.Count)];
		if (points >= 200)
			return secondScoreTexts[Random.Range(0, secondScoreTexts.Count)];
		return firstScoreTexts[Random.Range(0, firstScoreTexts.Count)];
	}
	#endregion
}
