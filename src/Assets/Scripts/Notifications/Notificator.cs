/*
 * Abstract base for scheduling a local notification and cancelling it by the returned id; its
 * constructor ignores all three arguments.
 */
using UnityEngine;

public abstract class Notificator 
{
    public abstract int Schedule();
    public abstract void CancelSchedule(int id);
    public abstract int Duration { set; }
    
    public Notificator(DynamicLocalizedText titleKey, DynamicLocalizedText[] bodyKeys, string key)
    {

    }
}
