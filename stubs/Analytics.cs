// Stand-in for Unity Analytics (UnityEngine.Analytics) and the Flurry plugin (namespace Analytics): events are recorded and logged.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static readonly List<string> Events = new List<string>();

        public static void CustomEvent(string customEventName)
        {
            Record(Events, "Analytics", customEventName, null);
        }

        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Record(Events, "Analytics", customEventName, eventData.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>
        /// Every service here only records and logs, and no event leaves the device, unlike the
        /// real SDKs.
        /// </summary>
        internal static void Record(List<string> events, string service, string name, IEnumerable<string> data)
        {
            string line = data == null ? name : name + " {" + string.Join(", ", data) + "}";
            events.Add(line);
            Debug.Log(service + " event: " + line);
        }
    }
}

namespace Analytics
{
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        public static T Instance
        {
            get { return EngineHost.Service<T>(typeof(T).Name); }
        }
    }

    public class Flurry : MonoSingleton<Flurry>
    {
        public static readonly List<string> Events = new List<string>();

        public void LogEvent(string eventName)
        {
            UnityEngine.Analytics.Analytics.Record(Events, "Flurry", eventName, null);
        }
    }

    public static class FlurryAndroid
    {
        public static readonly List<string> Events = new List<string>();

        public static void LogEvent(string eventName)
        {
            UnityEngine.Analytics.Analytics.Record(Events, "Flurry", eventName, null);
        }

        public static void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            UnityEngine.Analytics.Analytics.Record(Events, "Flurry", eventName, parameters.Select(p => p.Key + "=" + p.Value));
        }
    }
}
