using System;
using Microsoft.Extensions.Logging;

namespace LANBEREX.IDM.Mobile.Utils.Log
{
    public static class CouchbaseILoggerExtensions
    {
        /// <summary>
        /// Formats and writes a log message at the specified log level and ensures that it is sent to the Couchbase SinkS
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="logLevel"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void LogCB(this ILogger logger, LogLevel logLevel, string message, params object[] args)
        {
            // The marker key and value are appended to the template so CouchbaseSink sees the key
            // and stores the entry at any level.
            logger.GenericForceToSink(logLevel, 0, null, message, CouchbaseSink.ToCouchbaseKey, CouchbaseSink.ToCouchbaseValue, args);
        }
         
        /// <summary>
        /// Formats and writes a log message at the specified log level, EventID and ensures that it is sent to the Couchbase SinkS
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="logLevel"></param>
        /// <param name="eventId"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void LogCB(this ILogger logger, LogLevel logLevel, EventId eventId,string message, params object[] args)
        {
            logger.GenericForceToSink(logLevel, eventId, null, message, CouchbaseSink.ToCouchbaseKey, CouchbaseSink.ToCouchbaseValue, args);
        }

        /// <summary>
        /// Formats and writes a log message at the specified log level, exception and ensures that it is sent to the Couchbase SinkS
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="logLevel"></param>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void LogCB(this ILogger logger, LogLevel logLevel, Exception exception, string message, params object[] args)
        {
            logger.GenericForceToSink(logLevel, 0, exception, message, CouchbaseSink.ToCouchbaseKey, CouchbaseSink.ToCouchbaseValue, args);
        }


        /// <summary>
        /// Appends magicValue as one extra argument and a matching {magicKey} placeholder, e.g.
        /// "Saved {Id}" with ["42"] becomes "Saved {Id} {SendToCB}" with ["42", "ToCB"].
        /// </summary>
        public static void GenericForceToSink(this ILogger logger, LogLevel logLevel, EventId eventId, Exception exception, string message, string magicKey, string magicValue, params object[] args)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            //args
            if (args == null)
            {
                // A null args array still gets the single marker value, matching the placeholder
                // added below.
                args = new object[] { magicValue };
            }
            else
            {
                object[] newArgs = new object[args.Length+1];
                args.CopyTo(newArgs, 0);
                newArgs[args.Length] = magicValue;
                args = newArgs;
            }

            //message
            message = AddToCBParam(message, magicKey);

            logger.Log(logLevel, eventId, exception, message, args);

        }

        public static string AddToCBParam(string message, string magicKey)
        {
            // A null message becomes just the bare key, with no placeholder.
            if (message == null)
                return magicKey;

            return message + " {"+ magicKey + "}";
        }



    }
}
