// Stand-in for the Flurry analytics SDK (the service behind FlurryHandler.service); nothing is sent:
// each event is kept in LoggedEvents and written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace FlurrySDK
{
    public class FlurryAnalytics
    {
        public readonly string ApiKey;
        public readonly List<string> LoggedEvents = new List<string>();

        public FlurryAnalytics(string apiKey)
        {
            ApiKey = apiKey;
        }

        public void LogEvent(string name) { Record("LogEvent: " + name); }
        public void BeginLogEvent(string name) { Record("BeginLogEvent: " + name); }
        public void EndLogEvent(string name) { Record("EndLogEvent: " + name); }

        private void Record(string line)
        {
            LoggedEvents.Add(line);
            Debug.Log(line);
        }
    }
}
