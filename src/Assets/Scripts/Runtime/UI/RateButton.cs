/*
 * Plays the tap sound, opens the game's store page through Application.OpenURL, and reports the
 * tap to analytics with the event set in the Inspector.
 */
using UnityEngine;

public class RateButton : MonoBehaviour
{
	#region INSPECTOR

	[SerializeField]
	private EventName eventname = EventName.UI_GAMEOVER_RATE_TAPPED;

	#endregion

	private readonly string url = "market://details?id=com.lanveren.windin2";

	#region PUBLIC_METHODS

	public void OnButtonPressed()
	{
		AudioManager.TriggerSfx("Call_To_Action_Button_Tap");
		bool init = false;
		if (init)
		{
			iOSReviewRequest.Request();
		}
		else
		{
			Application.OpenURL(url);
		}
		GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(eventname);
	}

	#endregion

}
