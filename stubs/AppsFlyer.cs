// Stand-in for the AppsFlyer SDK (AppsFlyerSDK): rich events are recorded and logged.
using System.Collections.Generic;
using System.Linq;

namespace AppsFlyerSDK
{
    public static class AppsFlyer
    {
        public static readonly List<string> Events = new List<string>();

        public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
        {
            UnityEngine.Analytics.Analytics.Record(Events, "AppsFlyer", eventName, eventValues.Select(p => p.Key + "=" + p.Value));
        }
    }
}
