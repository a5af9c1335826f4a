/*
 * Keeps a music toggle button in step with SoundManager's music setting and reports taps to
 * analytics and SoundManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicButtonItem : MonoBehaviour, IListener<bool>
{
    [SerializeField]
    private Image image;

    [SerializeField]
    private Toggle button;

    [SerializeField]
    private EventName eventName = EventName.UI_OPTIONS_MUSIC_TAPPED;

    private void OnEnable()
    {
        SoundManager.Instance.RegisterMusicListener(this);
    }

    public void OnValueChanged(bool value)
    {
        // A true value shows the music-off sprite and sets the toggle on.
        image.sprite = value ? SpriteHandler.Instance.musicOff : SpriteHandler.Instance.musicOn;
        button.isOn = value;
    }

    public void OnButtonClick()
    {
        // The toggle has already flipped when the click arrives, so its new state is the one sent
        // to SoundManager.
        bool isOn = button.isOn;
        AnalyticsController.Instance.TriggerEvent(eventName);
        SoundManager.Instance.SetMusic(isOn);
    }
}
