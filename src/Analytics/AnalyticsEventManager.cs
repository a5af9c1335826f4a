using System.Collections.Generic;

/// <summary>
/// Hands each analytics event to the analytics service.
/// </summary>
public static class AnalyticsEventManager
{
    public static void TriggerLogAnalyticsEvent(string name, Dictionary<string, object> parameters)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(name, parameters ?? new Dictionary<string, object>());
    }
}
