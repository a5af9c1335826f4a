/*
 * Restores earlier store purchases on press and reports the result on the shared info panel. The
 * press enables the overlay and asks the store to restore. OnRestoreResulted then shows a success
 * or failure message and waits for an overlay tap, which hides the panel, turns the overlay off
 * and removes the tap handler.
 */
using UnityEngine;

public class RestorePurchaseButton : MonoBehaviour
{
	#region PRIVATE_FIELDS

	private InfoPanel infoPanel;

	#endregion

	#region PUBLIC_METHODS

	#region MonoBehaviour METHODS

	private void Awake()
	{
		// Hides the button's parent container as soon as the component wakes.
		gameObject.transform.parent.gameObject.SetActive(false);
	}

	private void Start()
	{
		GenericSingletonMonoBehaviour<Store>.Instance.OnRestoreResulted += OnRestoreResulted;
		infoPanel = GenericSingletonMonoBehaviour<TutorialHolder>.Instance.GetUIItem<InfoPanel>(GOItems.TutorialBoard);
		infoPanel.Initialize();
	}

	#endregion

	private void OnRestoreResulted(bool success)
	{
		infoPanel.SafePopWithParameters(true, "restoreresultpanelheader", success ? "restoreresultpanelbodysuccesful" : "restoreresultpanelbodyfailed", Vector2.zero);
		// Added each time a result arrives and removed in OnInfoPanelTapped, so one tap closes one
		// result panel.
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback += OnInfoPanelTapped;
		if (!success)
		{
			// Only failures are logged here; a successful restore adds no event of its own.
			GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.BOOSTER_RESTORE_FAILED);
		}
	}

	public void OnButtonPressed()
	{
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = true;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = true;
		GenericSingletonMonoBehaviour<Store>.Instance.Restore();
		AudioManager.TriggerSfx("Button_Tap");

		GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_OPTIONS_RESTORE_TAPPED);
	}

	#endregion

	private void OnInfoPanelTapped()
	{
		infoPanel.SafePopWithParameters(false, string.Empty, string.Empty, default(Vector2));
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.DarkeningEnabled = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.ClickEnabled = false;
		GenericSingletonMonoBehaviour<OverlayManager>.Instance.TapCallback -= OnInfoPanelTapped;
	}

}
