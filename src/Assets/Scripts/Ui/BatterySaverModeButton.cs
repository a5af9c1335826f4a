/*
 * Shows and toggles the saved battery-save setting, which caps the frame rate at 30 instead of 60.
 */
using UnityEngine;
using UnityEngine.UI;

public class BatterySaverModeButton : MonoBehaviour
{
    [SerializeField]
    Image image;
    [SerializeField]
    Toggle button;
    [SerializeField]
    LightInfoPanel infoPanel;

    bool beingInitialized;

    void OnEnable()
    {
        image.sprite = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BatterySaveModeOn ? SpriteHandler.Instance.batterySaveModeOn : SpriteHandler.Instance.batterySaveModeOff;
        // Setting isOn can raise the toggle's value-changed event; the flag makes OnButtonPressed
        // return early so syncing the view is not taken as a press.
        beingInitialized = true;
        // The toggle is on when battery save is off, and the reverse.
        button.isOn = !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BatterySaveModeOn;
        beingInitialized = false;
    }

    public void OnButtonPressed()
    {
        if( beingInitialized ) { return; }

        // Writes the inverse of the toggle, then updates the sprite, frame rate, info popup and
        // analytics from the new value.
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BatterySaveModeOn = !button.isOn;

        image.sprite = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BatterySaveModeOn ? SpriteHandler.Instance.batterySaveModeOn : SpriteHandler.Instance.batterySaveModeOff;

        Application.targetFrameRate = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BatterySaveModeOn ? 30 : 60;

		infoPanel.Pop( GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.BatterySaveModeOn ? "batterysaveron" : "batterysaveroff" );

        AnalyticsController.Instance.TriggerEvent(EventName.UI_OPTIONS_BATTERYSAVER_TAPPED);
    }
}
