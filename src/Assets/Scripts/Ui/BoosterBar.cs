/*
 * Keeps the booster point total, driven by UIEventController events, and reports which booster
 * section the total reaches. Add, drain and set each recheck availability and broadcast the new
 * total. Level-ups fix how many sections are unlocked, which later unlock queries are checked
 * against.
 */
using UnityEngine;

public class BoosterBar : MonoBehaviour 
{
    [SerializeField]
	int boosterPoint;
	int maxBoosterPoint;
	int unlockedBoosterSection;

	void OnEnable()
    {
        // Each subscription here is removed in OnDisable, so a disabled bar ignores booster
        // events.
        UIEventController.OnBoosterPointAdd += OnBoosterPointAdd;
        UIEventController.OnBoosterPointDrain += OnBoosterPointDrain;
        UIEventController.OnBoosterPointSet += OnBoosterPointSet;
        UIEventController.OnCheckBoosterState += OnCheckBoosterState;
		UIEventController.OnLevelUp += OnLevelUp;
        UIEventController.OnUnlockBoosterSection += OnUnlockBoosterSection;
    }

	void OnDisable()
    {
        UIEventController.OnBoosterPointAdd -= OnBoosterPointAdd;
        UIEventController.OnBoosterPointDrain -= OnBoosterPointDrain;
        UIEventController.OnBoosterPointSet -= OnBoosterPointSet;
        UIEventController.OnCheckBoosterState -= OnCheckBoosterState;
		UIEventController.OnLevelUp -= OnLevelUp;
		UIEventController.OnUnlockBoosterSection -= OnUnlockBoosterSection;
    }

	public void OnBoosterPointAdd(int boosterPoint)
    {
		this.boosterPoint += boosterPoint;

		// Clamped to the current maximum, for example 8 points plus 5 with a maximum of 10 leaves
		// 10.
		maxBoosterPoint = BoosterParameters.GetMaxPoint();
		if(this.boosterPoint > maxBoosterPoint)
		{
			this.boosterPoint = maxBoosterPoint;
		}
        CheckBoosterAvailability();
        UIEventController.TriggerBoosterPointUpdate(this.boosterPoint);
    }

	public void OnBoosterPointDrain(int boosterPoint)
    {
		this.boosterPoint -= boosterPoint;
        CheckBoosterAvailability();
        UIEventController.TriggerBoosterPointUpdate(this.boosterPoint);
    }

	public void OnBoosterPointSet(int boosterPoint)
    {
        this.boosterPoint = boosterPoint;
        CheckBoosterAvailability();
        UIEventController.TriggerBoosterPointUpdate(this.boosterPoint);
    }

    private void OnCheckBoosterState()
    {
        CheckBoosterAvailability();
    }

    private void CheckBoosterAvailability()
    {
        // Runs after half a second of game time and reads boosterPoint then, not at the call.
        // Thresholds are tested from the third down, so only the highest section reached is
        // announced.
        TimerUtility.Instance.RegisterTimer(0.5f, CountdownScope.Game, (val) =>
        {
			if(boosterPoint >=  BoosterParameters.thirdSectionPoint)
            {
                UIEventController.TriggerThirdBoosterAvailable();
            }
			else if(boosterPoint >= BoosterParameters.secondSectionPoint)
            {
                UIEventController.TriggerSecondBoosterAvailable();
            }
			else if(boosterPoint >= BoosterParameters.firstSectionPoint)
            {
                UIEventController.TriggerFirstBoosterAvailable();
            }
			else
			{
				UIEventController.TriggerNoneAvailableBoosters();
			}
        });
    }

	/// <summary>
	/// The first and second sections need an exact level match, the third any level at or above its
	/// threshold; other levels leave both values unchanged.
	/// </summary>
	private void OnLevelUp(int level, int exp)
	{
		BoosterParameters.SetSectionPoints();
		if(level == BoosterParameters.firstboosterSectionUnlockLevel)
		{
			maxBoosterPoint = BoosterParameters.firstSectionPoint;
			unlockedBoosterSection = 0;
		}
		else if(level == BoosterParameters.secondboosterSectionUnlockLevel)
		{
			maxBoosterPoint = BoosterParameters.secondSectionPoint;
			unlockedBoosterSection = 1;
		}
		else if(level >= BoosterParameters.thirdboosterSectionUnlockLevel)
		{
			maxBoosterPoint = BoosterParameters.thirdSectionPoint;
			unlockedBoosterSection = 2;
		}
	}

    private void OnUnlockBoosterSection(BoosterSection section, System.Action<bool> callbackAction)
    {
        // Starts at 0, so section 0 passes before any level-up.
        if((int)section <= unlockedBoosterSection)
        {
            callbackAction(true);
        }
        else
        {
            callbackAction(false);
        }
    }
}
