/*
 * A scene singleton that picks one of three tutorial variants and forwards the tutorial's
 * lifecycle and queries to it. On first run Start assigns variant B and saves index 1 with the
 * decided flag set. Later runs map the saved index 0, 1 or 2 to variant A, B or C. Each time the
 * camera menu-out animation ends, the chosen tutorial is started; ClearTutorial clears it and
 * stops listening for that event.
 */
using UnityEngine;

public class TutorialManager : GenericSingletonMonoBehaviour<TutorialManager>
{
	[SerializeField]
	private SpriteHighlightItem leftHandCell;

	[SerializeField]
	private SpriteHighlightItem rightHandCell;

	[SerializeField]
	private SpriteHighlightItem tent;

	[SerializeField]
	private SpriteHighlightItem fire;

	[SerializeField]
	private SpriteHighlightItem flag;

	private ITutorialTest tutorialTest;

	/// <summary>
	/// Only this property tolerates a missing tutorialTest and then returns true; the other
	/// properties dereference it directly, so they must not be read before Start has set it.
	/// </summary>
	public bool IsUndoChargeable
	{
		get
		{
			if (tutorialTest != null)
			{
				return tutorialTest.IsUndoChargeable;
			}
			return true;
		}
	}

	public bool GameFlowLocked => tutorialTest.IsGameFlowLocked;

	public bool PauseCanPressed => tutorialTest.IsPauseCanBePressed;

	public bool IsBasicTutorialEnded => tutorialTest.IsBasicTutorialEnded;

	public bool IsBoosterTutorialIsInProgress => tutorialTest.IsBoosterTutorialIsInProgress;

	private void Awake()
	{
		base.Awake();
	}

	private void OnEnable()
	{
		UIEventController.OnCameraMenuOutEnded += OnStartNewGame;
	}

	private void Start()
	{
		if (!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialTestDecided)
		{
			// Variant B receives the tent highlight; variant A is built without it and variant C
			// without any highlights.
			tutorialTest = new TutorialTestB(leftHandCell, rightHandCell, tent, fire, flag);
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialTestIndex = 1;
			GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialTestDecided = true;
		}
		else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialTestIndex == 0)
		{
			tutorialTest = new TutorialTestA(leftHandCell, rightHandCell, fire, flag);
		}
		else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialTestIndex == 1)
		{
			tutorialTest = new TutorialTestB(leftHandCell, rightHandCell, tent, fire, flag);
		}
		else if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialTestIndex == 2)
		{
			tutorialTest = new TutorialTestC();
		}
		// A saved index outside 0 to 2 leaves tutorialTest null, so this call throws a
		// NullReferenceException.
		tutorialTest.InitializeTutorial();
	}

	public void ClearTutorial()
	{
		tutorialTest.ClearTutorial();
		// ClearTutorial removes the handler as well, so no new game restarts a cleared tutorial,
		// even while this component stays enabled.
		UIEventController.OnCameraMenuOutEnded -= OnStartNewGame;
	}

	private void OnDisable()
	{
		UIEventController.OnCameraMenuOutEnded -= OnStartNewGame;
	}

	private void OnStartNewGame()
	{
		tutorialTest.StartTutorial();
	}

	public void TriggerEvent(EventName ev)
	{
		tutorialTest.TriggerEvent(ev);
	}
}
