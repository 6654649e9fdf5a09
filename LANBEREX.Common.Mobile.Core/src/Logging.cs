using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;
using LANBEREX.Common.Mobile.Core.Utilities;
using static LANBEREX.Common.Mobile.Core.Logging.Errors;
using LANBEREX.Common.Mobile.Services;
using System.Linq;
using System.Globalization;

namespace LANBEREX.Common.Mobile.Core
{
    /// <summary>
    /// A structured log message for writing to a stream.
    /// </summary>
    public class LogEntry
    {
        /// <summary>
        /// Class name and method are from which the log message originated.
        /// </summary>
        public string MethodName;

        /// <summary>
        /// The source file path name that has the source code from resulting in the log-message
        /// being invoked. This is a path relative to the project root including the filename
        /// and extension.
        /// </summary>
        public string FileName;

        /// <summary>
        /// The line number of the source file that matches this log message instance.
        /// </summary>
        public int LineNumber;

        /// <summary>
        /// The event log level severity of this log message.
        /// </summary>
        public LogLevel Level;

        /// <summary>
        /// The message about the event that's being logged.
        /// </summary>
        public string Message;

        /// <summary>
        /// The timestamp of exactly WHEN this log message was instantiated.
        /// </summary>
        public DateTimeOffset TimeStamp;

        /// <summary>
        /// The exception, which if specified, caused the log entry to be instantiated.
        /// </summary>
        public Exception Exception;

        /// <summary>
        /// Any associated properties that are bundled with the log entry event. Typically
        /// these are key-value pairs of usefil data about the log entry.
        /// NOTE: Json-ignored because IDictionary can't be serialized for some reason.
        /// </summary>
        [JsonIgnore]
        public IDictionary Properties;

        /// <summary>
        /// Used for tracing a log-entry failiure.
        /// </summary>
        [JsonIgnore]
        public List<LogEntry> TraceLog;

        public LogEntry()
        {
            TimeStamp = DateTimeOffset.Now;
        }

        /// <summary>
        /// Returns a string of the log-entry level in a formale format for parsing.
        /// </summary>
        /// <returns></returns>
        public string LogLeveLString()
        {
            string logLevelString;
            switch (Level)
            {
                case LogLevel.Trace:
                    logLevelString = "TRACE";
                    break;
                case LogLevel.Debug:
                    logLevelString = "DEBUG";
                    break;
                case LogLevel.Information:
                    logLevelString = "INFO";
                    break;
                case LogLevel.Warning:
                    logLevelString = "WARN";
                    break;
                case LogLevel.Critical:
                    logLevelString = "CRIT";
                    break;
                case LogLevel.Error:
                    logLevelString = "ERROR";
                    break;
                default:
                    logLevelString = "UKNW";
                    break;
            }
            return logLevelString;
        }

        public string FormatForConsole(int threadId = -1)
        {
            // The format gives something like 2024-03-05T14:07:09.123+01:00. It is rendered under
            // a fixed culture so that the separators do not change with the device locale.
            var timeStampFormat = "yyyy-MM-ddTHH:mm:ss.fffzzz";
            string timeStampStr;
            try
            {
                // Building a named culture can throw on platforms that lack culture data, which is
                // why there is a chain of fallbacks.
                timeStampStr = TimeStamp.ToString(timeStampFormat, new CultureInfo("en-US"));
            }
            catch
            {
                try
                {
                    // If neutral culture fails, try InvariantCulture
                    timeStampStr = TimeStamp.ToString(timeStampFormat, CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Last - resort fallback to system culture
                    timeStampStr = TimeStamp.ToString();
                }
            }

            // FileName holds only the last path segment, taken in LogWithLevel, so
            // FormatForConsole does not show the full caller path.
            string defMsg = "[" + LogLeveLString() + "] " + timeStampStr + " " + FileName + "::" + MethodName;
            // The -1 default means no thread id was given, and then the bracketed id is left off.
            if (threadId != -1) defMsg += string.Format("[{0}]", threadId);
            // The header is padded to 80 characters so that the "||" separator lines up across
            // entries. Longer headers are not cut, so alignment breaks past that width.
            defMsg = defMsg.PadRight(80);

            return defMsg + "||  " + Message;
        }

        /// <summary>
        /// Gets a shorter format option, useful for console display.
        /// </summary>
        /// <returns></returns>
        public string FormatForConsoleShort()
        {
            var timeStampFormat = "HH:mm:ss";
            string timeStampStr;
            try
            {
                timeStampStr = TimeStamp.ToString(timeStampFormat, new CultureInfo("en-US"));
            }
            catch
            {
                try
                {
                    // If neutral culture fails, try InvariantCulture
                    timeStampStr = TimeStamp.ToString(timeStampFormat, CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Last - resort fallback to system culture
                    timeStampStr = TimeStamp.ToString();
                }
            }

            return timeStampStr + " :: " + MethodName + " || " + Message;
        }
    }

    /// <summary>
    /// This is the building block for Common logging. Ultimately all logging tools implement this interface.
    /// </summary>
    public class Logger : ILogging, ILogger, ILoggerFactory
    {
        /// <summary>
        /// The static instance of the common logger.
        /// </summary>
        public static readonly Logger Instance = new Logger();

        /// <summary>
        /// This caps the max log entries to store in memory. Since logging is usually stored to block storage
        /// in situ, there is no need to exceed the low hundreds of entries.
        /// </summary>
        public static int MAX_LOG_ENTRIES = 500;

        /// <summary>
        /// This is the maximum number of log entries to store in a singular log entry's trace log. This shouldn't
        /// exceed 20.
        /// </summary>
        private static int TRACE_LOG_NUM_ENTRIES = 20;

        /// <summary>
        /// The loggers that the Common logger implements and provides logging messaging aggregated access to.
        /// These can be added via the AddSink call.
        /// </summary>
        private List<ILogSink> _sinks = new List<ILogSink>();

        /// <summary>
        /// This list manages in-memory log entries. The list of entries has no concurrency protection, so must
        /// be accessed using the entriesLock.
        /// </summary>
        private List<LogEntry> entries = new List<LogEntry>();

        /// <summary>
        /// This is the locking object for the entries (during isertion and reading).
        /// </summary>
        private object entriesLock = new object();

        /// <summary>
        /// Adds a new Logger object (SubClass of ILogSink) to the list of loggers currently
        /// being aggregated.
        /// </summary>
        /// <param name="sink">Log sink.</param>
        public void AddSink(ILogSink sink)
        {
            // A null sink gives a null type here, so the next check drops it without throwing.
            var sinkType = sink?.GetType();

            // sink cannot be null and target a sink type not already added.
            if (sinkType == null || _sinks.Any(x => x.GetType() == sinkType))
            {
                return;
            }

            // _sinks has no lock, while LogWithLevel enumerates it. Adding or removing sinks while
            // another thread logs can throw InvalidOperationException there.
            _sinks.Add(sink);
        }

        /// <summary>
        /// Adds a new Logger object (SubClass of ILogSink) to the list of loggers currently
        /// being aggregated.
        /// </summary>
        /// <param name="logger">Log.</param>
        public static void AddSinkStatic(ILogSink logger)
        {
            Instance.AddSink(logger);
        }

        /// <summary>
        /// Clear out a LogSink the static Logger holder has
        /// </summary>
        /// <param name="sink"></param>
        public void RemoveSink(ILogSink sink)
        {
            _sinks.Remove(sink);
        }

        /// <summary>
        /// Clear out a LogSink the static Logger holder has
        /// </summary>
        /// <param name="logger"></param>
        public static void RemoveSinkStatic(ILogSink logger)
        {
            Instance.RemoveSink(logger);
        }
        #region Logging Interface
        #region Generic Logging Mechanism
        public void LogWithLevel(LogLevel level,
                                 string message,
                                 Exception ex = null,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            // LogEntry stamps TimeStamp in its constructor, so the time reflects when the entry is
            // built and not when sinks write it.
            var entry = new LogEntry()
            {
                MethodName = memberName,
                FileName = sourceFilePath?.Split('/')?.LastOrDefault() ?? null,
                LineNumber = sourceLineNumber,
                Level = level,
                Message = message,
                Properties = extras,
                Exception = ex,
            };

            // Step 1. Get the trace log for this event.
            lock (entriesLock)
            {
                // The list is newest first, so this copies the up to 20 most recent earlier
                // entries. The current entry is not yet stored, so it never appears in its own
                // trace.
                entry.TraceLog = new List<LogEntry>(entries.Take(TRACE_LOG_NUM_ENTRIES));
            }

            // Step 2. Update all the loggers to write out the log entry.
            foreach (var k in _sinks)
            {
                // ensure the minimum log level is accepted.
                if (level >= k.MinLevel)
                {
                    k.WriteOut(entry);
                }
            }

            // Step 3. Store the debug message in mem.
            lock (entriesLock)
            {
                // Insertion happens at index 0, so the oldest entry sits at the end and is the one
                // evicted. With the default 500, the 501st entry drops the oldest one. Insert(0)
                // shifts the whole list each time.
                if (entries.Count >= MAX_LOG_ENTRIES)
                    entries.RemoveAt(entries.Count - 1);
                entries.Insert(0, entry);
            }
        }
        #endregion
        /// <summary>
        /// Returns a copy of up to maxNumEntries of the newest entries, newest first. Zero, a
        /// negative count, or an empty store gives an empty list.
        /// </summary>
        public List<LogEntry> GetLogEntries(int maxNumEntries)
        {
            lock (entriesLock)
            {
                var numEntries = entries.Count;
                if (numEntries <= 0 || maxNumEntries <= 0)
                {
                    return new List<LogEntry>();
                }

                if (maxNumEntries >= numEntries)
                {
                    return new List<LogEntry>(entries.Take(numEntries));
                }

                return new List<LogEntry>(entries.Take(maxNumEntries));
            }
        }
        #endregion

        #region ILogging, Microsoft.Extensions.Logging.Logger interface
        /// <summary>
        /// Creates a logger in the factory model of the Microsoft.Extensions.Logging.Logger.
        /// </summary>
        /// <param name="categoryName"></param>
        /// <returns>An instance of this logger that adheres to the ILogger interface</returns>
        public ILogger CreateLogger(string categoryName)
        {
            // just return the single static global instance of this logger.
            return Instance;
        }

        public void AddProvider(ILoggerProvider provider)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
        }

        // converts microsoft logging structure into an entry 'Logger.LogWithLevel' can handle
        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            // Every level except None passes, so sink MinLevel is the only real filter.
            if (!IsEnabled(logLevel)) return;

            // retrieve the caller information saved on the Exception Data
            var callerName = string.Empty;
            var sourceFilePath = string.Empty;
            var lineNumber = 0;

            // caller information is stored with the exception before thrown, if an exception
            // didn't get captured then the caller information is
            // available on the state as well.  Therefore, if a value wasn't captured from the exception then attempt to retrieve
            if (exception != null)
            {
                // These keys match the ones AddCallerData writes. When the exception carries no
                // caller data the values stay null, or 0 for the line, and the entry has no source
                // location.
                callerName = exception.Data["memberName"]?.ToString();
                sourceFilePath = exception.Data["sourceFilePath"]?.ToString();
                int.TryParse(exception.Data["sourceLineNumber"]?.ToString(), out lineNumber);
            }

            // the state should contain what is needed
            var properties = state as IEnumerable<KeyValuePair<string, object>>;
            var dict = new Dictionary<string, object>();
            if (properties != null)
            {
                foreach (var kvp in properties)
                {
                    // Skips the message template entry that Microsoft.Extensions.Logging adds to
                    // structured state, so only the named arguments are kept as properties.
                    if (kvp.Key != OriginalFormat)
                    {
                        // Duplicate keys in the state would throw here. Values are stored as
                        // strings, not as the original objects.
                        dict.Add(kvp.Key, kvp.Value?.ToString());
                    }
                }
            }

            // The formatter takes priority. Without one, the exception message is used, or null
            // when there is no exception.
            string message = formatter != null
            ? formatter(state, exception)
            : exception != null
            ? exception.Message
            : null;

            LogWithLevel(logLevel, message, exception, dict, callerName, sourceFilePath, lineNumber);
        }

        #region Convenience wrappers for the state logging functions

        public bool IsEnabled(LogLevel logLevel)
        {
            return logLevel != LogLevel.None;
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            throw new NotImplementedException();
        }

        // this is taken from https://github.com/aspnet/Logging/blob/rel/1.1.0/src/Microsoft.Extensions.Logging/LoggerExtensions.cs
        // from Microsoft to capture the formatting for LogObject<TState>
        private const string OriginalFormat = "{OriginalFormat}";
        #endregion
        #endregion

        #region Logging Convenience methods
        public static void Info(string message,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            Info(message, null, extras, memberName, sourceFilePath, sourceLineNumber);
        }
        public static void Info(Exception exception,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            Info(null, exception, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Info(string message,
                                 Exception e,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Instance is a static readonly field set at type initialization, so this check always
            // takes the first branch in normal use.
            if (Instance != null)
            {
                Instance.LogWithLevel(LogLevel.Information, message, e, extras, memberName, sourceFilePath, sourceLineNumber);
            }
            else
            {
                // Unlike Error and Warn, this branch builds the text but writes nothing.
                var error = message;
                if (e != null)
                    error += "\n" + e.ToString();
            }
        }

        public static void Debug(string message,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            Debug(message, null, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Debug(Exception exception,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            Debug(null, exception, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Debug(string message,
                                 Exception e,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (Instance != null)
            {
                Instance.LogWithLevel(LogLevel.Debug, message, e, extras, memberName, sourceFilePath, sourceLineNumber);
            }
            else
            {
                var error = message;
                if (e != null)
                    error += "\n" + e.ToString();
            }
        }

        public static void Error(string message,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            // A synthetic exception is attached so that Error entries always carry an Exception.
            // It has no stack trace because it is never thrown.
            Error(message, new Exception(message), extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Error(Exception e,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            // A null exception throws NullReferenceException here, before anything is logged.
            Error(e.Message, e, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Error(string message,
                                 Exception e,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (Instance != null)
            {
                Instance.LogWithLevel(LogLevel.Error, message, e, extras, memberName, sourceFilePath, sourceLineNumber);
            }
            else
            {
                var error = message;
                if (e != null)
                    error += "\n" + e.ToString();

                Writeline(error, extras);
            }
        }

        public static void Error(Enum messageEnumeration,
                                  IDictionary replacements = null,
                                  Exception e = null,
                                  IDictionary extras = null,
                                  [CallerMemberName] string memberName = "",
                                  [CallerFilePath] string sourceFilePath = "",
                                  [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The enum's description text acts as a template. Each key in replacements is replaced
            // literally wherever it appears.
            var afterReplacements = messageEnumeration.GetEnumDescriptionValue();

            // see if replacements are necessary
            if (null != replacements)
            {
                try
                {
                    // Keys are copied to an array first, so the lookup inside the loop is not
                    // enumerating Keys at the same time.
                    string[] keys = new string[replacements.Keys.Count];
                    replacements.Keys.CopyTo(keys, 0);
                    foreach (var key in keys)
                    {
                        afterReplacements = afterReplacements.Replace(key, (replacements[key] ?? "")?.ToString());
                    }
                }
                catch (Exception ex)
                {
                    // A replacement failure is logged as its own Error entry, and the enum is
                    // still logged below with whatever substitutions completed.
                    Error(Logging.Errors.Logger.LogReplacementFailure.GetEnumDescriptionValue(), ex, extras, memberName, sourceFilePath, sourceLineNumber);
                }
            }

            // The enum name prefixes the text, so entries can be searched by enum value even after
            // the replacements.
            Error($"{ messageEnumeration } | {afterReplacements}", e, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Warn(string message,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            Warn(message, null, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Warn(Exception e,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            Warn(null, e, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Warn(string message,
                                 Exception e,
                                 IDictionary extras = null,
                                 [CallerMemberName] string memberName = "",
                                 [CallerFilePath] string sourceFilePath = "",
                                 [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (Instance != null)
            {
                Instance.LogWithLevel(LogLevel.Warning, message, e, extras, memberName, sourceFilePath, sourceLineNumber);
            }
            else
            {
                var error = message;
                if (e != null)
                    error += "\n" + e.ToString();

                Writeline(error, extras);
            }
        }

        /// <summary>
        /// Logs an error when the condition does not hold and returns the condition, so callers
        /// can guard with it.
        /// </summary>
        public static bool Assert(bool condition,
                                  string message,
                                  [CallerMemberName] string memberName = "",
                                  [CallerFilePath] string sourceFilePath = "",
                                  [CallerLineNumber] int sourceLineNumber = 0)
        {
            if (!condition)
            {
                Error("Assertion failed: " + message, null, memberName, sourceFilePath, sourceLineNumber);
            }

            return condition;
        }

        /// <summary>
        /// Logs the exception as an error; the sinks (Raygun among them) take it from there.
        /// </summary>
        public static void LogExceptionAndUploadToRaygun(string message,
                                                         Exception e,
                                                         [CallerMemberName] string memberName = "",
                                                         [CallerFilePath] string sourceFilePath = "",
                                                         [CallerLineNumber] int sourceLineNumber = 0)
        {
            Error(message, e, null, memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// The newest in-memory entries, newest first.
        /// </summary>
        public static List<LogEntry> GetLastMessages(int count = 500)
        {
            return Instance.GetLogEntries(count);
        }
        #endregion

        #region Console logging
        public static void Writeline(string message)
        {
            Console.WriteLine(message);
        }

        public static void Writeline(string message, IDictionary extras)
        {
            // A null extras makes ToKeyValueString throw on d.Keys.
            Console.WriteLine(message + "\n" + ToKeyValueString(extras));
        }

        /// <summary>
        /// Converts a dictionary into its json-esque key value pair form.
        /// </summary>
        /// <returns>The key value string.</returns>
        /// <param name="d">D.</param>
        private static string ToKeyValueString(IDictionary d)
        {
            var builder = new StringBuilder();
            // Checking the builder's text decides whether a separator is needed. It rebuilds the
            // string for every key, which costs quadratic time over the key count.
            foreach (var k in d.Keys ?? new List<object>())
            {
                if (!string.IsNullOrWhiteSpace(builder.ToString()))
                {
                    builder.Append(",\n");
                }
                var key = k?.ToString();
                var value = d[k]?.ToString();
                // Keys and values are not escaped, so quotes inside them produce text that is not
                // valid JSON.
                builder.Append("{\"" + key + "\",\"" + value + "\"}");
            }
            return "{" + builder.ToString() + "}";
        }
        #endregion

        /// <summary>
        /// Add throws ArgumentException if any of these keys already exist, so call this only once
        /// per dictionary. The line number is stored as a string, which Log&lt;TState&gt; parses
        /// back with int.TryParse.
        /// </summary>
        public static IDictionary AddCallerData(IDictionary data, string memberName, string sourceFilePath, int sourceLineNumber = 0)
        {
            data.Add("memberName", memberName);
            data.Add("sourceFilePath", sourceFilePath);
            data.Add("sourceLineNumber", sourceLineNumber.ToString());
            return data;
        }

        /// <summary>
        /// Conveneince method useful for scenarios where a LoggingException object is created, set into a LogWithLevel call
        /// as the exception, and the same LoggingException object is also re-thrown.  This is a convenience method to store the
        /// dictionary params of a LogWithLevel function to the LoggingException prior to instantiating the object.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static Exception SetExceptionData(Exception e, IDictionary data)
        {
            if (null == data)
                return e;

            // Keys already present on the exception keep their values. The first write wins, so
            // re-throwing the same exception does not overwrite its caller data.
            foreach (var k in data.Keys)
            {
                // add the relevant caller information to the exception.
                if (!e.Data.Contains(k))
                {
                    e.Data.Add(k, data[k]);
                }
            }
            return e;
        }
    }

    public class LogSinkDebug : ILogSink
    {
        /// <summary>
        /// This is the lowest log level that will be permitted for output via this logging setup.
        /// </summary>
        /// <value>The minimum level.</value>
        public LogLevel MinLevel { get; set; } = LogLevel.Debug;

        public LogSinkDebug()
        {
        }

        public void WriteOut(LogEntry entry)
        {
        }
    }
}
