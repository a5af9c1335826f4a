/*
 * Tutorial test group that turns the tutorial off and reports a finished, unlocked flow with pause
 * and chargeable undo allowed.
 */
using UnityEngine;

public class TutorialTestC : ITutorialTest {

	public TutorialTestC()
	{
		GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled = false;
	}

	bool ITutorialTest.IsBasicTutorialEnded {
		get {
			return true;
		}
	}

	bool ITutorialTest.IsBoosterTutorialIsInProgress {
		get {
			return false;
		}
	}

	bool ITutorialTest.IsGameFlowLocked {
		get {
			return false;
		}
	}

	bool ITutorialTest.IsPauseCanBePressed {
		get {
			return true;
		}
	}

	bool ITutorialTest.IsUndoChargeable {
		get {
			return true;
		}
	}

	void ITutorialTest.ClearTutorial ()
	{
		
	}

	void ITutorialTest.InitializeTutorial ()
	{
		
	}

	void ITutorialTest.StartTutorial ()
	{
		// A TutorialIndex of -1 marks a player who has not started; setting it to 0 makes the
		// group analytics event fire only once.
		var isTutorialGame = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex == -1;
		if(isTutorialGame)
		{
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialIndex = 0;
			GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.TEST_TUTORIAL_GROUP_C);
		}
	}

	void ITutorialTest.TriggerEvent (EventName ev)
	{
		
	}
}
