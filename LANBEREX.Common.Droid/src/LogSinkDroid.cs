using Android.Util;
using LANBEREX.Common.Mobile.Core;
using Microsoft.Extensions.Logging;

namespace LANBEREX.Common.Droid
{
    /// <summary>
    /// Log sink that writes each entry to the Android log under TAG, at the entry's level.
    /// </summary>
    public class LogSinkDroid : ILogSink
    {
        /// <summary>
        /// Log tag of the app's own messages; platform code that writes to the Android log directly uses it too.
        /// </summary>
        public static string TAG = "LANBEREX";

        public LogLevel MinLevel { get; set; } = LogLevel.Debug;

        public void WriteOut(LogEntry entry)
        {
            var message = entry.FormatForConsole();
            if (entry.Exception != null)
            {
                message += "\n" + entry.Exception;
            }

            switch (entry.Level)
            {
                case LogLevel.Trace:
                case LogLevel.Debug:
                    Log.Debug(TAG, message);
                    break;
                case LogLevel.Information:
                    Log.Info(TAG, message);
                    break;
                case LogLevel.Warning:
                    Log.Warn(TAG, message);
                    break;
                default:
                    Log.Error(TAG, message);
                    break;
            }
        }
    }
}
