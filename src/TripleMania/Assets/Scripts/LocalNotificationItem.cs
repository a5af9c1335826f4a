/*
 * One configurable local notification loaded from data: Initialize builds localized title and body
 * texts and a platform notificator, then EnableNotification either schedules it and keeps the
 * returned id in PlayerPrefs under Key, or cancels the stored id. Scheduling is skipped when the
 * fire time falls inside an enabled quiet-hours window.
 */
using System;
using UnityEngine;

[Serializable]
public class LocalNotificationItem
{
    private int id;
    public string TitleKey { get; set; }
    public string BodyTextKeys { get; set; }
    public int Duration { get; set; }
    public string Key { get; set; }
    public bool DoNotDisturbEnabled { get; set; }
    public float DisturbHourStart { get; set; }
    public float DisturbHourEnd { get; set; }
    private DynamicLocalizedText titleTrText;
    private DynamicLocalizedText[] bodyTrText;
    private Notificator notificator;

    public void Initialize()
    {
        titleTrText = new DynamicLocalizedText(TitleKey,null);
        // Body keys are packed into one string separated by '*', so "a*b" yields two candidate
        // bodies.
        string[] bodies = BodyTextKeys.Split('*');
        bodyTrText = new DynamicLocalizedText[bodies.Length];
        for (int i = 0; i < bodies.Length; i++)
        {
             bodyTrText[i] = new DynamicLocalizedText(bodies[i], null);
        }
        notificator = NotificatorCreator.Create(titleTrText, bodyTrText, Key);
    }
    public void EnableNotification(bool value)
    {
        if (value)
        {
            // A zero Duration means disabled; Initialize must have run first so notificator is
            // set.
            if (Duration == 0 || (DoNotDisturbEnabled && IsDisturbing()))
                return;

            notificator.Duration = Duration;
            id = notificator.Schedule();
            PlayerPrefs.SetInt(Key, id);
        }
        else
        {
            // GetInt returns -999 when Key was never stored, so only a previously saved id is
            // cancelled.
            if (PlayerPrefs.GetInt(Key, -999) != -999) 
            {
                id = PlayerPrefs.GetInt(Key);
                PlayerPrefs.Save();
                notificator.CancelSchedule(id);
            }                
        }
    }

    private bool IsDisturbing()
    {
        DateTime checkDate = System.DateTime.Now.AddSeconds(Duration);
        checkDate = checkDate.ToLocalTime();
        // Fire time in fractional hours, e.g. 23:30:00 gives 23.5; with start 22 and end 8 the
        // window wraps midnight and 23.5 counts as disturbing, bounds are exclusive and equal
        // start and end never match.
        float checkTime = checkDate.Hour + checkDate.Minute / 60f + checkDate.Second / 60f / 60f;
        if ((DisturbHourStart > DisturbHourEnd &&
            (DisturbHourStart < checkTime || checkTime < DisturbHourEnd)) ||
            (DisturbHourStart < DisturbHourEnd &&
            DisturbHourStart < checkTime && checkTime < DisturbHourEnd))
        {
            return true;
        }
        return false;
    }
}
