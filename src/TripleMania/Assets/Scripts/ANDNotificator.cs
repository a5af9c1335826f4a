/*
 * Android notificator that keeps the localized title and candidate bodies and schedules one
 * notification through the Prime31 Etcetera plugin, returning the plugin's id so CancelSchedule
 * can remove it later.
 */
using Prime31;
using UnityEngine;

public class ANDNotificator : Notificator
{
    private DynamicLocalizedText titleKey;
    private DynamicLocalizedText[] bodyKeys;
    private int duration;
    private string key;
    AndroidNotificationConfiguration noteConfig;

    public ANDNotificator(DynamicLocalizedText titleKey, DynamicLocalizedText[] bodyKeys, string key) : base(titleKey, bodyKeys, key)
    {
        this.titleKey = titleKey;
        this.bodyKeys = bodyKeys;
        this.key = key;
    }
    /// <summary>
    /// Write-only and 0 until set, so callers assign it before Schedule.
    /// </summary>
    public override int Duration { set { duration = value; } }

    public override void CancelSchedule(int id)
    {
        EtceteraAndroid.cancelNotification(id);
    }

    public override int Schedule()
    {

        // Int Random.Range excludes its upper bound, so every body can be picked; bodyKeys needs
        // at least one entry. Texts are read now, at schedule time.
        string body = bodyKeys[Random.Range(0, bodyKeys.Length)].Text;
        noteConfig = new AndroidNotificationConfiguration(duration, titleKey.Text, body, body);
        noteConfig.useExactTiming = true;
        noteConfig.smallIcon = "notif_icon";
        noteConfig.largeIcon = "notif_icon_large";
        noteConfig.sound = false;
        noteConfig.vibrate = false;
        return EtceteraAndroid.scheduleNotification(noteConfig);
    }
}
