/*
 * Common base for log sinks: each sink keeps its own level threshold and implements WriteOut.
 */
using LANBEREX.Common.Mobile.Core;
using Microsoft.Extensions.Logging;

namespace LANBEREX.IDM.Mobile.Utils.Log
{
    public abstract class BaseLogSink : ILogSink
    {
        public LogLevel MinLevel { get; set; }
        public abstract void WriteOut(LogEntry entry);
    }
}
