/*
 * Bridges Microsoft.Extensions.Logging calls onto the static Logging methods. Log renders the
 * message with the supplied formatter and turns the state's key-value pairs into string
 * properties. It reads caller details from the exception's Data and picks a Logging method by
 * level. Any failure inside is reported as a warning instead of propagating.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;

namespace LANBEREX.IDM.Mobile.Utils.Log
{
    public class LoggerAdapter : ILogger
    {
        private const string OriginalFormat = "{OriginalFormat}";

        public IDisposable BeginScope<TState>(TState state)
        {
            // Scopes are not supported; callers get null instead of a disposable.
            return null;
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            // Every level except None is enabled, so Log filters out nothing but None.
            return logLevel != LogLevel.None;
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            try
            {
                if (!IsEnabled(logLevel)) return;
                if (formatter == null) return;
                // Need to get around the fact the state is private
                IEnumerable<KeyValuePair<string, object>> args = state as IEnumerable<KeyValuePair<string, object>>; // This works
                Dictionary<string,object> properties = new Dictionary<string, object>();

                if (args != null)
                {
                    foreach (KeyValuePair<string, object> kvp in args)
                    {
                        // The raw template is dropped because the rendered message is passed
                        // separately.
                        if (kvp.Key != OriginalFormat)
                        {
                            properties.Add(kvp.Key, kvp.Value?.ToString());
                        }
                    }
                }

                string message = null;
                string file = null;
                int line = 0;

                message = formatter(state, exception);

                //Attempt to get caller information hidden in otherwise unused Exception object to fill the logger
                string memberName = null;
                if (exception != null)
                {
                    memberName = exception.Data["memberName"]?.ToString();
                    file = exception.Data["sourceFilePath"]?.ToString();
                    try
                    {
                        // A missing or non-numeric entry makes Parse throw, and the catch leaves
                        // line at 0.
                        line = int.Parse(exception.Data["sourceLineNumber"]?.ToString());
                    }
                    catch
                    {
                    }
                }

                switch (logLevel)
                {
                    // Trace has no method of its own and goes out as Debug; Critical likewise goes
                    // out as Error below.
                    case LogLevel.Trace:
                        Logging.Debug(message, properties, memberName, file, line);
                        break;

                    case LogLevel.Debug:
                        Logging.Debug(message, properties, memberName, file, line);
                        break;

                    case LogLevel.Information:
                        Logging.Info(message, properties, memberName, file, line);
                        break;

                    case LogLevel.Warning:
                        Logging.Warn(message, properties, memberName, file, line);
                        break;

                    case LogLevel.Error:
                        // Only the error levels pass the exception on.
                        Logging.Error(message, exception, properties, memberName, file, line);
                        break;

                    case LogLevel.Critical:
                        Logging.Error(message, exception, properties, memberName, file, line);
                        break;
                }
            }
            catch (Exception e)
            {
                // Reports the failure at Warn under this method's name instead of throwing back
                // into the caller.
                Logging.Warn("Failed to log message " + e.ToString(), memberName: nameof(Log));
            }
        }
    }
}
