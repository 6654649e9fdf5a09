/*
 * Declares analytics event logging with no parameters, one named parameter, or a dictionary of
 * parameters. It also sets a user id and named user properties.
 */
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services.EventLogService
{
    public interface IEventLogService
    {
        void LogEvent(string eventId);
        void LogEvent(string eventId, string paramName, string value);
        void LogEvent(string eventId, IDictionary<string, string> parameters);
        void SetUserId(string userId);
        void SetUserProperty(string name, string value);
    }
}
