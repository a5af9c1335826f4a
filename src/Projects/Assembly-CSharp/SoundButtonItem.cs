/*
 * Mirrors the sound setting on a toggle and an icon. It registers with SoundManager on its first
 * enable only, after which SoundManager calls OnValueChanged to set the toggle and sprite, and
 * true shows the soundOff sprite. Clicks before that registration are ignored. Later clicks report
 * eventName to analytics and pass the toggle state to SetSound.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButtonItem : MonoBehaviour, IListener<bool>
{
	private void OnEnable()
	{
		if (!this.firstInit)
		{
			GenericSingletonMonoBehaviour<SoundManager>.Instance.RegisterSoundListener(this);
			this.firstInit = true;
		}
	}

	public void OnValueChanged(bool value)
	{
		this.image.sprite = ((!value) ? GenericSingletonMonoBehaviour<SpriteHandler>.Instance.soundOn : GenericSingletonMonoBehaviour<SpriteHandler>.Instance.soundOff);
		this.button.isOn = value;
	}

	public void OnButtonClick()
	{
		if (!this.firstInit)
		{
			return;
		}
		bool isOn = this.button.isOn;
		GenericSingletonMonoBehaviour<AnalyticsController>.Instance.TriggerEvent(this.eventName, null);
		GenericSingletonMonoBehaviour<SoundManager>.Instance.SetSound(isOn);
	}

	[SerializeField]
	private Image image;

	[SerializeField]
	private Toggle button;

	private bool firstInit;

	[SerializeField]
	private EventName eventName = EventName.UI_OPTIONS_SOUND_TAPPED;
}
