/*
 * Event log entry that adds the Wc software version and the Idd firmware version strings to
 * EventLog.
 */
namespace LANBEREX.Docstore.Models.Zodiac.EventLogs
{
    public class SystemParametersEventLog : EventLog
    {
        public string WcSwVersion { get; set; }
        public string IddFwVersion { get; set; }

        public SystemParametersEventLog() : base()
        {

        }
    }
}
