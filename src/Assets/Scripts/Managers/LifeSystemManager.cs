/*
 * Tracks lives that regenerate one per 15 minutes up to five, starting from the count and
 * timestamp in saved player data. CalculateLifeItem runs at Start, on resume and about once a
 * second from Update. It credits earned lives by moving lastRecordedTime forward, builds the
 * countdown text and pushes the LifeItem to every listener. Starting a game checks for a life and
 * UseLife spends one, while a second listener list and an optional pop-up handler follow the
 * out-of-lives panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Value snapshot handed to listeners; being a struct, each listener receives its own copy.
/// </summary>
public struct LifeItem
{
    public LifeItem(uint lifeCount, string info)
    {
        LifeCount = lifeCount;
        Info = info;
        DurationForNextLife = 0;
    }

    public uint LifeCount { get; set; }
    public string Info { get; set; }
    public int DurationForNextLife { get; set; }

    public override string ToString()
    {
        return "Life Count: " + LifeCount + "Info: " + Info;
    }
}

public class LifeSystemManager : GenericSingletonMonoBehaviour<LifeSystemManager>
{
    public static readonly uint MaxLifeCount = 5;
	public static readonly TimeSpan lifeWorth = new TimeSpan(0, 15, 0);

	private DateTime lastRecordedTime;
    public DateTime LastRecordedTime { get { return lastRecordedTime; } }
    private LifeItem lifeItem;
    private long timerPerSession;
    public uint LifeCount { get { return lifeItem.LifeCount; } }
    public int DurationForNextLife { get { return lifeItem.DurationForNextLife; } }

    private List<IListener<LifeItem>> listeners = new List<IListener<LifeItem>>();
    private List<IListener<bool>> panelListeners = new List<IListener<bool>>();

    private DynamicLocalizedText fullText = new DynamicLocalizedText("full");
    private LifePanelPopUpHandler lifePanelPopUpHandler;


    // Use this for initialization
    void Start ()
    {
        lifeItem = new LifeItem(GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRecordedLifeCount, fullText.Text);
        lastRecordedTime = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRecordedTime;
        CalculateLifeItem();
    }

    void OnApplicationPause(bool value)
    {
        if (value)
        {
            // Only the count is saved on pause; on resume the timestamp is re-read from saved data
            // and lives are recalculated.
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRecordedLifeCount = lifeItem.LifeCount;
            GenericSingleton<PlayerData<PlayerSavedData>>.Instance.Save();
        }
        else
        {
            // Retvieve data
            lastRecordedTime = GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRecordedTime;
            CalculateLifeItem();

        }
    }

    void CalculateLifeItem()
    {
        // Elapsed time is measured in UTC from lastRecordedTime, the start of the life currently
        // being earned.
        TimeSpan diff = DateTime.UtcNow - lastRecordedTime;
        if(lifeItem.LifeCount < MaxLifeCount)
        {
            // Each full 15 minutes past the mark earns one life and moves the mark forward. For
            // example, 3 lives and 32 minutes become 4 and then 5, stopping at the cap with 2
            // minutes left. Exactly 15 minutes does not yet count, as the test is strict.
            while (diff > lifeWorth)
            {
                lifeItem.LifeCount++;
                lastRecordedTime += lifeWorth;
                diff -= lifeWorth;
                if (lifeItem.LifeCount == MaxLifeCount)
                    break;
            }
        }

        if(lifeItem.LifeCount == MaxLifeCount)
        {
            lifeItem.Info = fullText.Text;
        }
        else
        {
            // Enough time has not passed to earn another life
            diff = lifeWorth - diff;
            // Time still needed for the next life: 2 lives with 20 minutes elapsed become 3 lives
            // with 5 minutes left over, so 10 minutes remain, or 600 seconds.
            lifeItem.DurationForNextLife = (int)diff.TotalSeconds;
            // Both fields are padded to width two with spaces, then the spaces become zeros, so 3
            // minutes 7 seconds reads "03:07".
            lifeItem.Info = string.Format("{0,2}:{1,2}", diff.Minutes, diff.Seconds);
            lifeItem.Info = lifeItem.Info.Replace(" ", "0");
        }
        UpdateListeners();
    }

    public bool TryToStartNewGame()
    {
        bool success = false;
        // Only checks for a life; the life itself is spent separately by UseLife.
        if (lifeItem.LifeCount > 0)
            success = true;

        // While lives are full the mark is not advanced, so it is reset here; otherwise spending a
        // life would let a stale mark credit lives at once.
        if(lifeItem.LifeCount == MaxLifeCount)
        {
            // Player has all lives and wants to start a new game
            lastRecordedTime = DateTime.UtcNow;
        }

        if (!success)
        {
            PopLifePanel();
            AudioManager.TriggerSfx("No_Life");
        }

        return success;
    }

    public void UseLife()
    {
        // Never drops below zero and spends nothing while the tutorial is enabled. Listeners see
        // the change only at the next recalculation from Update.
        if (lifeItem.LifeCount > 0 && !GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.TutorialEnabled)
            lifeItem.LifeCount--;
    }

    private void Update()
    {
        // Time.time truncated to whole seconds, so recalculation runs once per elapsed second, the
        // first time once a second has passed.
        if (timerPerSession < (int)Time.time)
        {
            CalculateLifeItem();
            timerPerSession = (int)Time.time;
        }
    }

    public void RegisterLifeEndedPopUp(LifePanelPopUpHandler lifePanelPopUpHandler)
    {
        this.lifePanelPopUpHandler = lifePanelPopUpHandler;
    }
    public void UnRegisterLifeEndedPopUp()
    {
        lifePanelPopUpHandler = null;
    }

    public void RegisterListener(IListener<LifeItem> listener)
    {
        // Duplicate registrations are ignored; a new listener gets the current value at once.
        if (!listeners.Contains(listener))
        {
            listeners.Add(listener);
            listener.OnValueChanged(lifeItem);
        }
    }
    public void UnRegisterListener(IListener<LifeItem> listener)
    {
        if (listeners.Contains(listener))
        {
            listeners.Remove(listener);
        }
    }

    void UpdateListeners()
    {
        listeners.ForEach(
            (IListener<LifeItem> item)=>
            {
                item.OnValueChanged(lifeItem);
            });
    }

    public void PopLifePanel()
    {
        // Without a registered handler, nothing opens and panel listeners are not told.
        if(lifePanelPopUpHandler != null)
        {
            lifePanelPopUpHandler.PanelEnabled = true;
            OnPanelChanged(true);
        }
    }

    public void OnPanelChanged(bool opened)
    {
        panelListeners.ForEach(
            (IListener<bool> item) =>
            {
                item.OnValueChanged(opened);
            });
    }

    public void RegisterForPanelChange(IListener<bool> listener)
    {
        if (!panelListeners.Contains(listener))
        {
            panelListeners.Add(listener);
        }
    }

    public void UnRegisterForPanelChange(IListener<bool> listener)
    {
        if (panelListeners.Contains(listener))
        {
            panelListeners.Remove(listener);
        }
    }

    public void OnRewarded()
    {
        // Fills to the cap and stores the count in saved data without writing it to storage, then
        // recalculates so listeners see the full state.
        lifeItem.LifeCount = MaxLifeCount;
        GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.LastRecordedLifeCount = lifeItem.LifeCount;        
        CalculateLifeItem();
        if (lifePanelPopUpHandler != null)
        {
            lifePanelPopUpHandler.HandleSprites(true);
            AudioManager.TriggerSfx("Fill_Up_All_Lives");
        }
    }

    public bool PopUpEnable
    {
        // Requires a registered pop-up handler.
        get { return lifePanelPopUpHandler.PanelEnabled; }
        set
        {
            lifePanelPopUpHandler.PanelEnabled = value;
            OnPanelChanged(value);
        }
    }
}
