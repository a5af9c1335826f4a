/*
 * Loads notification definitions from a JSON text asset and, once the saved session counter
 * reaches four, keeps them cancelled while the app is in front and schedules them when it pauses
 * or loses focus.
 */
using System.Collections.Generic;
using UnityEngine;

public class LocalNotificationsManager : GenericSingletonMonoBehaviour<LocalNotificationsManager>
{

    [SerializeField]
    private TextAsset textasset;
    private ItemListSerializer<LocalNotificationItem> serializer;
    private List<LocalNotificationItem> localNotificationList = new List<LocalNotificationItem>();
    private bool initialized;
    /// <summary>
    /// Starts true so nothing is scheduled before a cancel pass sets it false; afterwards it blocks
    /// a second schedule when focus loss and pause both report the same change.
    /// </summary>
    private bool scheduled = true;
    private void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        serializer = new ItemListSerializer<LocalNotificationItem>(localNotificationList, textasset);
        serializer.Load();

        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.SessionCounter >= 4) 
        {
            initialized = true;

            foreach (LocalNotificationItem item in localNotificationList)
            {
                item.Initialize();
            }
            EnableNotifications(false);
        }
    }

    private void EnableNotifications(bool value)
    {
        foreach (LocalNotificationItem item in localNotificationList)
        {
            if (value && !scheduled)
            {
                item.EnableNotification(value);

            }
            else if (!value)
            {
                item.EnableNotification(value);
            }
        }
        scheduled = value;
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Focus loss is handled as a pause, so either callback may schedule or cancel.
        OnApplicationPause(!hasFocus);
    }

    private void OnApplicationPause(bool value)
    {
        if (GenericSingleton<PlayerData<PlayerSavedData>>.Instance.SavedData.SessionCounter < 4) 
        {
            return;
        }

        // Covers a session threshold that was not yet met when Start ran; items are initialized
        // only once.
        if (!initialized)
        {
            initialized = true;
            foreach (LocalNotificationItem item in localNotificationList)
            {
                item.Initialize();
            }
            EnableNotifications(false);
        }
        if (value)            
            HandleLifes();
        EnableNotifications(value);
    }
    private void HandleLifes()
    {

    }
}
