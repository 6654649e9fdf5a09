using System;
using System.Collections;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Reporting;
using Microsoft.Extensions.Logging;

// ReSharper disable ConstantConditionalAccessQualifier

namespace LANBEREX.IDM.Mobile.Utils.Log
{
    public class RaygunSink : BaseLogSink
    {
        /// <summary>
        /// The leading space is part of the key and must match the property name exactly to remove
        /// and detect it.
        /// </summary>
        public static string ToRaygunKey = " SendToRG";

        public static string ToRaygunValue = "ToRG";

        private const string Tags = "Tags";

        private const char Delimeter = ',';

        public readonly IRaygunService _raygun;

        public RaygunSink(IRaygunService raygun)
        {
            _raygun = raygun;
            MinLevel = LogLevel.Error;
        }

        public override void WriteOut(LogEntry entry)
        {
            //Strip out the tag text
            string cleanedMsg = RaygunSink.RemoveToRGParam(entry.Message);

            //Protect against null properties
            Dictionary<string, object> copyProps = new Dictionary<string, object>(entry.Properties?.AsObjectDictionary() ?? new Dictionary<string, object>());
            //Somehow it is possible to add NULL to the list
            bool? removeResult = copyProps?.Remove(ToRaygunKey);

            List<String> raygunTags = new List<string>() { entry.LogLeveLString() };
            if (entry.Level >= MinLevel || removeResult.GetValueOrDefault(false))
            {
                // Raygun reports need an exception, so plain messages get a synthetic one carrying
                // the cleaned text.
                if (entry.Exception == null)
                    entry.Exception = new Exception(cleanedMsg);

                if (entry.Properties != null && copyProps.ContainsKey(Tags))
                {
                    var tags = (entry.Properties[Tags] as string);
                    // Tags is a comma-separated string, e.g. "sync,ui" adds two tags after the
                    // level tag.
                    if (tags != null)
                        raygunTags.AddRange(tags.Split(Delimeter));
                }

                _raygun.SendInBackground(entry.Exception, raygunTags, copyProps);
            }
        }

        public static string RemoveToRGParam(string message)
        {
            return message?.Replace(ToRaygunKey, "")?.Replace(ToRaygunValue, "");
        }
    }

  public static class RaygunSinkILoggerExtensions
    {
        /// <summary>
        /// Formats and writes a log message at the specified log level and ensures that it is sent to the Raygun SinkS
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="logLevel"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void LogRG(this ILogger logger, LogLevel logLevel, string message, params object[] args)
        {
            logger.GenericForceToSink(logLevel, 0, null, message, RaygunSink.ToRaygunKey, RaygunSink.ToRaygunValue, args);
        }

        /// <summary>
        /// Formats and writes a log message at the specified log level, EventID and ensures that it is sent to the Raygun SinkS
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="logLevel"></param>
        /// <param name="eventId"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void LogRG(this ILogger logger, LogLevel logLevel, EventId eventId,string message, params object[] args)
        {
            logger.GenericForceToSink(logLevel, eventId, null, message, RaygunSink.ToRaygunKey, RaygunSink.ToRaygunValue, args);
        }

        /// <summary>
        /// Formats and writes a log message at the specified log level, exception and ensures that it is sent to the Raygun SinkS
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="logLevel"></param>
        /// <param name="exception"></param>
        /// <param name="message"></param>
        /// <param name="args"></param>
        public static void LogRG(this ILogger logger, LogLevel logLevel, Exception exception, string message, params object[] args)
        {
            logger.GenericForceToSink(logLevel, 0, exception, message, RaygunSink.ToRaygunKey, RaygunSink.ToRaygunValue, args);
        }
    }

}
