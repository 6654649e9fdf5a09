using Microsoft.Extensions.Logging;

namespace LANBEREX.Common.Mobile.Core
{
    /// <summary>
    ///     Destination that log entries are written out to.
    /// </summary>
    public interface ILogSink
    {
        /// <summary>
        /// Called for each log entry; MinLevel is the threshold the sink is given.
        /// </summary>
        void WriteOut(LogEntry entry);

        LogLevel MinLevel { get; set; }
    }
}
