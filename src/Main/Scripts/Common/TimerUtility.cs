/*
 * One-shot timers on game time. RegisterTimer stores a due time, and each Update calls back every
 * due timer with its stored parameter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum CountdownScope
{
    Game
}

/// <summary>
/// Calls back once after a number of seconds of game time.
/// </summary>
public class TimerUtility : GenericSingletonMonoBehaviour<TimerUtility>
{
    private class Timer
    {
        public float time;
        public Action<string> callback;
        public string param;
    }

    private readonly List<Timer> timers = new List<Timer>();

    private void Awake()
    {
        base.Awake();
    }

    public void RegisterTimer(float seconds, CountdownScope scope, Action<string> callback, string param = null)
    {
        // The due time is Time.time plus seconds. For example, 2 s registered at 10 s fires on the
        // first frame at or after 12 s.
        timers.Add(new Timer { time = Time.time + seconds, callback = callback, param = param });
    }

    private void Update()
    {
        // Due timers leave the list before any callback runs. A callback can therefore register
        // new timers without disturbing this pass, and those wait at least one frame.
        List<Timer> due = timers.FindAll(timer => timer.time <= Time.time);
        foreach (Timer timer in due)
        {
            timers.Remove(timer);
        }
        foreach (Timer timer in due)
        {
            timer.callback(timer.param);
        }
    }
}
