/*
 * Routes library log calls through static methods that attach caller and extra data to a given
 * exception's Data dictionary and write a formatted LogEntry to the console when its level reaches
 * MINIMUM_LEVEL. The per-level methods share one shape: merge extras into the exception, merge
 * caller member, file and line, append the exception text to the message, then filter and print.
 * Error overloads without an exception create one from the message, and the enum overload expands
 * a description template before delegating. The lazily created ILogger in L is separate from this
 * console path.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.BLE.Mobile.Logging;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Utilities;
using System.Runtime.CompilerServices;

namespace LANBEREX.BLE.Mobile.Internal
{
    /// <summary>
    /// Static Like functional wrapper for library specific logging
    /// </summary>
    public class BleLogger
    {
        /// <summary>
        /// Specifier for any library information placed within the "Data" Dictionary of an Exception, specifically when logged through this library 
        /// </summary>
        public static readonly string ErrorContextKey = "BLeLoggerErrorContextKey";
        /// <summary>
        /// Entries below this level are dropped; LogLevel runs Trace, Debug, Information, Warning,
        /// Error, Critical, so at Critical only Critical entries print. Until assigned it holds the
        /// enum default, Trace, which lets every entry through.
        /// </summary>
        public static LogLevel MINIMUM_LEVEL;

        // variable implementation for proper api hiding
        static ILoggerFactory _logFactory = null;

        /// <summary>
        /// Cached logger behind L, created on first access once a factory is present.
        /// </summary>
        static ILogger l = null;

        BleLogger(ILoggerFactory factory)
        {
            _logFactory = factory;
            // Constructing the wrapper raises the console threshold to Critical.
            MINIMUM_LEVEL = LogLevel.Critical;
        }

        /// <summary>
        /// Logger accessibilty for the entire library
        /// </summary>
        public static ILogger L
        {
            get
            {
                // While no factory is set this stays null and is rechecked on each access; once
                // created, the logger is reused.
                if (l == null)
                {
                    l = _logFactory != null ? new Logger<object>(_logFactory) : null;
                }
                return l;
            }
        }

        /// <summary>
        /// Shortcut for adding data to the data dictionaries of exceptions without duplicating keys
        /// </summary>
        public static Exception SetExceptionData(Exception e, IDictionary data)
        {
            // Does nothing when the exception, the dictionary or its keys are null, and returns
            // the exception unchanged.
            if (e != null && data?.Keys != null)
            {
                foreach (var k in data.Keys)
                {
                    // Existing keys win: a value already present is kept, so caller data attached
                    // by the first log call on an exception is not overwritten when the same
                    // exception is logged again.
                    if (!e.Data.Contains(k))
                    {
                        e.Data.Add(k, data[k]);
                    }
                }
            }

            return e;
        }

        #region Logging Methods

        public static void Trace(string message, Exception e = null, IDictionary extras = null, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Extras and caller data are written into the exception even if the entry is later
            // filtered out by level; with a null exception both steps do nothing.
            var exception = extras != null ? SetExceptionData(e, extras) : e;
            SetExceptionData(exception, AddCallerData(memberName, sourceFilePath, sourceLineNumber));

            var m = message;
            if (e != null)
            {
                // The full exception text, including its stack trace, follows the message on a new
                // line.
                m += $"\n{e.ToString()}";
            }

            // FileName keeps only the text after the last '/', so a path ending in
            // src/Internal/BleLogger.cs becomes BleLogger.cs, while paths using other separators
            // are kept whole. The default text is used only when the message is null and no
            // exception is given.
            var entry = new LogEntry()
            {
                MethodName = memberName,
                FileName = sourceFilePath?.Split('/')?.LastOrDefault(),
                LineNumber = sourceLineNumber,
                Level = LogLevel.Trace,
                Message = m??"No Trace Message",
                Properties = extras,
                Exception = e
            };

            // The entry is built before the level check, so a suppressed entry still costs the
            // work above.
            if (entry.Level >= MINIMUM_LEVEL)
            {
                Writeline(entry.FormatForConsole());
            }
        }

        /// <summary>
        /// Unlike the other levels, this overload attaches no extras or caller data to the
        /// exception and sets no Properties.
        /// </summary>
        public static void Debug(string message, Exception e, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var m = message;
            if (e != null)
            {
                m += $"\n{e.ToString()}";
            }

            var entry = new LogEntry()
            {
                MethodName = memberName,
                FileName = sourceFilePath?.Split('/')?.LastOrDefault(),
                LineNumber = sourceLineNumber,
                Level = LogLevel.Debug,
                Message = m??"No Debug Message",
                Properties = null,
                Exception = e
            };

            if (entry.Level >= MINIMUM_LEVEL)
            {
                Writeline(entry.FormatForConsole());
            }
        }

        public static void Debug(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber=0)
        {
            // Passes the caller values on explicitly so they describe the original caller rather
            // than this overload.
            Debug(message, null, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Debug(Exception e, IDictionary extras, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var exception = extras != null ? SetExceptionData(e, extras) : e;
            SetExceptionData(exception, AddCallerData(memberName, sourceFilePath, sourceLineNumber));

            var m = e.Message;
            if (e != null)
            {
                m += $"\n{e.ToString()}";
            }

            // Extras go into the exception's Data, but the entry's Properties stays null.
            var entry = new LogEntry()
            {
                MethodName = memberName,
                FileName = sourceFilePath?.Split('/')?.LastOrDefault(),
                LineNumber = sourceLineNumber,
                Level = LogLevel.Debug,
                Message = m??"No Debug Message",
                Properties = null,
                Exception = e
            };

            if (entry.Level >= MINIMUM_LEVEL)
            {
                Writeline(entry.FormatForConsole());
            }
        }

        public static void Information(string message, Exception e = null, IDictionary extras = null, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var exception = extras != null ? SetExceptionData(e, extras) : e;
            SetExceptionData(exception, AddCallerData(memberName, sourceFilePath, sourceLineNumber));

            var m = message;
            if (e != null)
            {
                m += $"\n{e.ToString()}";
            }

            var entry = new LogEntry()
            {
                MethodName = memberName,
                FileName = sourceFilePath?.Split('/')?.LastOrDefault(),
                LineNumber = sourceLineNumber,
                Level = LogLevel.Information,
                Message = m??"No Information Message",
                Properties = extras,
                Exception = e
            };

            if (entry.Level >= MINIMUM_LEVEL)
            {
                Writeline(entry.FormatForConsole());
            }
        }

        /// <summary>
        /// Shortcut for logging a warning without extra data, primarily used in targeted iOS calls.
        /// Warnings fired throughout iOS source targets are usually not the result of problems, but something informational.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        /// <param name="memberName"></param>
        /// <param name="sourceFilePath"></param>
        /// <param name="sourceLineNumber"></param>
        public static void Warn(string message, Exception ex, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Forwards at Warning level without extras, keeping the original caller values.
            Warning(message, ex, null, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Warning(string message, Exception e, IDictionary extras = null, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var exception = extras != null ? SetExceptionData(e, extras) : e;
            SetExceptionData(exception, AddCallerData(memberName, sourceFilePath, sourceLineNumber));

            var m = message;
            if (e != null)
            {
                m += $"\n{e.ToString()}";
            }

            var entry = new LogEntry()
            {
                MethodName = memberName,
                FileName = sourceFilePath?.Split('/')?.LastOrDefault(),
                LineNumber = sourceLineNumber,
                Level = LogLevel.Warning,
                Message = m??"No Warning Message",
                Properties = extras,
                Exception = e
            };

            if (entry.Level >= MINIMUM_LEVEL)
            {
                Writeline(entry.FormatForConsole());
            }
        }

        public static void Critical(string message, Exception e, IDictionary extras = null, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var exception = extras != null ? SetExceptionData(e, extras) : e;
            SetExceptionData(exception, AddCallerData(memberName, sourceFilePath, sourceLineNumber));

            var m = message;
            if (e != null)
            {
                m += $"\n{e.ToString()}";
            }

            var entry = new LogEntry()
            {
                MethodName = memberName,
                FileName = sourceFilePath?.Split('/')?.LastOrDefault(),
                LineNumber = sourceLineNumber,
                Level = LogLevel.Critical,
                Message = m??"No Critical Message",
                Properties = extras,
                Exception = e
            };

            if (entry.Level >= MINIMUM_LEVEL)
            {
                Writeline(entry.FormatForConsole());
            }
        }

        public static void Error(string message, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The synthetic exception carries only the message, so the printed text holds it
            // twice: Error("Scan failed") prints Scan failed, then System.Exception: Scan failed,
            // with no stack trace because the exception was never thrown.
            Error(message, new Exception(message), null, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Error(string message, IDictionary extras, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Error(message, new Exception(message), extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Error(Exception e, IDictionary extras, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // Uses the exception's own message as the log message.
            Error(e.Message, e, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Error(string message, Exception e, IDictionary extras = null, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            var exception = extras != null ? SetExceptionData(e, extras) : e;
            SetExceptionData(exception, AddCallerData(memberName, sourceFilePath, sourceLineNumber));

            var m = message;
            if (e != null)
            {
                m += $"\n{e.ToString()}";
            }

            var entry = new LogEntry()
            {
                MethodName = memberName,
                FileName = sourceFilePath?.Split('/')?.LastOrDefault(),
                LineNumber = sourceLineNumber,
                Level = LogLevel.Error,
                Message = m??"No Error Message",
                Properties = extras,
                Exception = e
            };

            if (entry.Level >= MINIMUM_LEVEL)
            {
                Writeline(entry.FormatForConsole());
            }
        }

        public static void Error(System.Enum messageEnumeration, IDictionary replacements=null, Exception e = null, IDictionary extras = null, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The enum's description serves as a template whose placeholder keys are replaced in
            // order.
            var m = messageEnumeration.GetEnumDescriptionValue();
            if(replacements!=null)
            {
                try
                {
                    // Copying the keys into a string array throws if any key is not a string; that
                    // failure, like an empty key rejected by Replace, is caught below.
                    var replacementKeys = new string[replacements.Keys.Count];
                    replacements.Keys.CopyTo(replacementKeys,0);

                    foreach(var k in replacementKeys)
                    {
                        // Each key is replaced everywhere it occurs, a null value becomes empty,
                        // and later keys also act on text produced by earlier ones; for a
                        // description Device {id} lost and replacement {id} to A1 the text becomes
                        // Device A1 lost.
                        m = m.Replace(k, (replacements[k]??"").ToString());
                    }
                }
                catch(Exception rex)
                {
                    // A failed replacement is logged as its own error carrying the replacement
                    // exception, and the message continues with whatever substitutions already
                    // succeeded.
                    Error(Logging.Errors.Logger.LogReplacementFailure.GetEnumDescriptionValue(), e: rex, extras: extras, memberName: memberName, sourceFilePath: sourceFilePath, sourceLineNumber: sourceLineNumber);
                }
            }

            // The enum member name prefixes the text, so for a member named DeviceLost the example
            // above logs as DeviceLost | Device A1 lost.
            Error($"{messageEnumeration.ToString()} | {m}", e, extras, memberName, sourceFilePath, sourceLineNumber);
        }

        #endregion

        #region Private Methods
        public static IDictionary AddCallerData(string memberName, string sourceFilePath, int sourceLineNumber = 0)
        {
            // The keys are fixed names, so SetExceptionData keeps the first values stored on an
            // exception; the line number is stored as text.
            return new Dictionary<string, string>{
                { "memberName", memberName },
                { "sourceFilePath", sourceFilePath },
                { "sourceLineNumber", sourceLineNumber.ToString() }
            };
        }
        #endregion

        #region Helper
        /// <summary>
        /// Every level method ends here, writing only to the console.
        /// </summary>
        public static void Writeline(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// Appends the extras below the message as key/value pairs.
        /// </summary>
        public static void Writeline(string message, IDictionary extras)
        {
            Console.WriteLine($"{message}\n{ToKeyValueString(extras)}");
        }

        static string ToKeyValueString(IDictionary d)
        {
            // For keys a and b with values 1 and null this yields {{"a","1"},\n{"b",""}}: pairs
            // are separated by a comma and newline, and null keys or values print empty.
            var result="";
            if(d.Keys!=null){
                foreach(var key in d.Keys)
                {
                    if(!string.IsNullOrWhiteSpace(result)){
                        result +=",\n";
                    }
                    var k = key?.ToString();
                    var v = d[key]?.ToString();
                    result += "{\"" + k + "\",\"" + v + "\"}";
                }
            }

            return "{" + result + "}";
        }
        #endregion
    }
}
