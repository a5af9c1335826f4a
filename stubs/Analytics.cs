// Stand-in for the analytics service: prints each event with its parameters.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string eventName, IDictionary<string, object> eventData)
        {
            string parameters = eventData == null ? "" : " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Engine.Print("[analytics] " + eventName + parameters);
        }
    }
}
