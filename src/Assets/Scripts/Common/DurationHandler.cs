/*
 * Keeps a running total of play time, in whole seconds, in the saved player data. It works as a
 * stopwatch that starts paused. Unpausing records the current UTC time. Pausing adds the seconds
 * elapsed since that time to the stored total.
 */
using System;

public class DurationHandler 
{
    private bool paused = true;

    public DurationHandler()
	{
	}

    public void PauseTimer(bool paused)
    {
        // Only a change of state does anything, so repeated pause calls never add the same
        // interval twice. Example: the timer is stamped at 10:00:00 and paused at 10:00:45.9. The
        // cast truncates, so 45 is added.
        if (paused && !this.paused)
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LifetimePlayDuration += (int)DateTime.UtcNow.Subtract(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRecordedTime).TotalSeconds;
        }
        else if (!paused && this.paused)
        {
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRecordedTime = DateTime.UtcNow;
        }
        
        this.paused = paused;
    }

    public int GetCurrentLifeTimeDuration()
    {
        if (paused)
        {
            return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LifetimePlayDuration;
        }
        else
        {
            // While running, this reports the stored total plus the time since the stamp, without
            // writing anything back to the saved data.
            return GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LifetimePlayDuration + (int)DateTime.UtcNow.Subtract(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRecordedTime).TotalSeconds;
        }        
    }
}
