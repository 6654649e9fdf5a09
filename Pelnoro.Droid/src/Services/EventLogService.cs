/*
 * Writes analytics calls to the Android log under the tag "EventLog". The two shorter LogEvent
 * overloads each build a dictionary and pass it to the third, which formats the single log line.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Util;
using LANBEREX.IDM.Mobile.Services.EventLogService;

namespace Pelnoro.Droid.Services
{
    /// <summary>
    /// Analytics events and user properties, written to the Android log.
    /// </summary>
    public class EventLogService : IEventLogService
    {
        private const string Tag = "EventLog";

        public void LogEvent(string eventId)
        {
            LogEvent(eventId, new Dictionary<string, string>());
        }

        public void LogEvent(string eventId, string paramName, string value)
        {
            LogEvent(eventId, new Dictionary<string, string> { { paramName, value } });
        }

        public void LogEvent(string eventId, IDictionary<string, string> parameters)
        {
            // The line is the event id followed by key=value pairs joined by ", ", for example
            // "open screen=home, tab=2". An empty dictionary leaves only the id and a trailing
            // space.
            Log.Info(Tag, $"{eventId} {string.Join(", ", parameters.Select(p => $"{p.Key}={p.Value}"))}");
        }

        public void SetUserId(string userId)
        {
            Log.Info(Tag, $"user id {userId}");
        }

        public void SetUserProperty(string name, string value)
        {
            Log.Info(Tag, $"user property {name}={value}");
        }
    }
}
