/*
 * Shows and changes the saved screen-shake setting through a toggle and an icon, where the toggle
 * being on means shake is off. OnEnable copies the saved value into the toggle and sprite.
 * OnButtonPressed writes the inverted toggle state back, swaps the sprite, reports the tap to
 * analytics and pops a short message naming the new state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenShakeButton : MonoBehaviour
{
	private void OnEnable()
	{
		this.image.sprite = ((!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScreenShakeEnabled) ? GenericSingletonMonoBehaviour<SpriteHandler>.Instance.screenShakeOff : GenericSingletonMonoBehaviour<SpriteHandler>.Instance.screenShakeOn);
		// Raised around setting isOn so that OnButtonPressed, if that assignment invokes it,
		// returns without saving or popping a message.
		this.beingInitialized = true;
		this.button.isOn = !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScreenShakeEnabled;
		this.beingInitialized = false;
	}

	public void OnButtonPressed()
	{
		if (this.beingInitialized)
		{
			return;
		}
		GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScreenShakeEnabled = !this.button.isOn;
		this.image.sprite = ((!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScreenShakeEnabled) ? GenericSingletonMonoBehaviour<SpriteHandler>.Instance.screenShakeOff : GenericSingletonMonoBehaviour<SpriteHandler>.Instance.screenShakeOn);
		GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(EventName.UI_OPTIONS_SCREENSHAKE_TAPPED, null);
		this.infoPanel.Pop((!GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.ScreenShakeEnabled) ? "screenshakeoff" : "screenshakeon");
	}

	[SerializeField]
	private Image image;

	[SerializeField]
	private Toggle button;

	[SerializeField]
	private LightInfoPanel infoPanel;

	private bool beingInitialized;
}
