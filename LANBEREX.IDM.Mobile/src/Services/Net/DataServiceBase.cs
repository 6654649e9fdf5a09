/*
 * Gives derived network services shared helpers for reporting failed requests, timing requests,
 * converting to and from JSON, building query strings and building a user-agent string. Both
 * failure reporters build a message framed by banner lines and end by calling the abstract
 * OnServiceFailure, so each subclass decides how to react. Timing needs StartRequestTimer to be
 * called before EndRequestTimer. The stopwatch is a single instance field, so overlapping requests
 * on one instance share it. JSON read failures are logged and return default(T) instead of
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using Newtonsoft.Json;
using System.Linq;
using LANBEREX.Docstore.Auth;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Services.Net
{
    public abstract class DataServiceBase : ServiceBase
    {

        private static readonly string SERVICES_FAILURE_HEADLINE = "************************** SERVICES FAILURE ******************************";

        private static readonly string REQUEST_GENERAL_ERROR = "********************* COULD NOT COMPLETE REQUEST *************************";

        private static readonly string ERROR_STREAM_FOOTER = "**************************************************************************";

        /// <summary>
        /// Holds the timer from the most recent StartRequestTimer; each start replaces it, so a
        /// second start before an end discards the first measurement.
        /// </summary>
        private Stopwatch ActiveStopwatch { get; set; }

        /// <summary>
        /// Read from the app configuration on every access, not cached; GetUserAgent reads it with
        /// ?. so a null result yields an empty environment part.
        /// </summary>
        protected ServiceOptions Options => ConfigBuilder.GetAppConfiguration().GetJson<ServiceOptions>("appconfiguration-service-options");

        private readonly Lazy<StringBuilder> _BufferedStringBuilder = new Lazy<StringBuilder>();
        private StringBuilder BufferedStringBuilder => _BufferedStringBuilder.Value;

        /// <summary>
        /// Invoked as the last step of both failure reporters, with the exception they received,
        /// which may be null.
        /// </summary>
        protected abstract void OnServiceFailure(Exception e);

        /// <summary>
        /// Used by Serialize and by the string overload of Deserialize; the stream overload calls
        /// JsonConvert directly and never goes through this property.
        /// </summary>
        protected virtual JsonSerializer Serializer => serializer;

        private static JsonSerializer serializer;

        public DataServiceBase() : base()
        {
            // The serializer is static, so every new instance replaces the one shared by all
            // instances.
            serializer = new JsonSerializer();
        }

        protected void OnOperationCancelled(string action, string target, Type expectedType = null, Exception e = null)
        {
            // Only logs at info level and does not call OnServiceFailure, so a cancelled request
            // is not reported as a failure.
            Logging.Info("REQUEST WAS CANCELLED : " + action + " request to [" + target + "]");
        }

        protected void OnServiceRequestFailure(string action, string target, Type expectedType = null, Exception e = null, 
            int retryCount = 0, object request = null, object response = null)
        {

            // Layout: headline, action and target line, expected type line, exception text (a
            // blank line when there is no exception), footer.
            var b = new StringBuilder();
            b.AppendLine(SERVICES_FAILURE_HEADLINE)
                .AppendLine("Could not complete " + action + " request to [" + target + "]")
                .AppendLine(ExpectedResponseTypeToString(expectedType))
                .AppendLine(this.ExceptionToString(e))
                .AppendLine(ERROR_STREAM_FOOTER);

            // With no error handler the ?. call skips logging, but OnServiceFailure still runs;
            // retry count, request and response go to the handler as they are.
            errorHandler?.LogServiceError(this, b.ToString(), e, retryCount, request, response);

            OnServiceFailure(e);
        }

        private string ExpectedResponseTypeToString(Type expectedType)
        {
            // Uses Type.Name, without namespace; for example typeof(List<int>) gives "Expected
            // JSON Response Type: List`1".
            return expectedType == null
                ? "No expected JSON response"
                : "Expected JSON Response Type: " + expectedType.Name;
        }

        protected string ExceptionToString(Exception e)
        {
            if (e == null)
            {
                // Empty rather than null, so the caller's AppendLine still adds just a blank line.
                return string.Empty;
            }

            // Exception.ToString includes the type, the message, inner exceptions and the stack
            // trace.
            return string.Format("Exception:\r\n{0}", e);
        }

        protected void OnGeneralServicesError(string action, string target, Type expectedType = null, Exception e = null)
        {
            var b = new StringBuilder();
            b.AppendLine(REQUEST_GENERAL_ERROR)
                .AppendLine("Encountered a problem while performing " + action + " against [" + target + "]")
                .AppendLine("This is most likely caused by a lack of internet connection, an error in the microservices, or an out of date configuration on the mobile application.")
                .AppendLine(ExpectedResponseTypeToString(expectedType))
                .AppendLine(ExceptionToString(e))
                .AppendLine(ERROR_STREAM_FOOTER);

            // Like OnServiceRequestFailure, ends by handing the exception to the subclass.
            OnServiceFailure(e);
        }

        protected virtual void StartRequestTimer(string action, string target, object data = null)
        {
            // The arguments are not read here; overrides receive them.
            this.ActiveStopwatch = Stopwatch.StartNew();
        }

        protected virtual void EndRequestTimer(string action, string target)
        {
            // Ending without a start logs a hint and returns rather than throwing.
            if (ActiveStopwatch == null)
            {
                Logging.Info("StartRequestTimer() must be called before EndRequestTimer()");
                return;
            }

            this.ActiveStopwatch.Stop();
            // Contains is case-sensitive; targets with "amplitude" are still timed but not logged.
            // Otherwise action "get", 120 ms gives "GET request against <target> took 120ms".
            if(target.Contains("amplitude") is false)
            {
                Logging.Info(string.Format("{0} request against {1} took {2}ms", action.ToUpperInvariant(), target, ActiveStopwatch.ElapsedMilliseconds));
            }
        }

        protected virtual string Serialize(object data)
        {
            if (data == null)
            {
                // Null becomes the JSON literal "null", not an empty string.
                return "null";
            }

            var builder = new StringBuilder();
            // The JsonTextWriter writes through a StringWriter into builder, so the text is read
            // from builder.
            using (var json = new JsonTextWriter(new StringWriter(builder)))
            {
                Serializer.Serialize(json, data);
                return builder.ToString();
            }
        }

        protected virtual string GetHost(string url)
        {
            if (!string.IsNullOrWhiteSpace(url))
            {
                return String.Format("{0}://{1}", new Uri(url).Scheme, new Uri(url).Host);
            }
            return string.Empty;
        }

        protected virtual T Deserialize<T>(Stream stream)
        {
            if (stream == null || !stream.CanRead)
            {
                // A null or unreadable stream is only logged; the caller gets null for reference
                // types or zero for numeric ones.
                errorHandler?.LogError(this, "Cannot deserialize to type [" + typeof(T).Name + "]: Invalid stream");
                return default(T);
            }

            try
            {
                // The whole body is read into a string, then parsed with JsonConvert's default
                // settings; disposing the StreamReader also closes the stream.
                using (var reader = new StreamReader(stream))
                {
                    var data = reader.ReadToEnd();
                    return JsonConvert.DeserializeObject<T>(data);
                }
            }
            catch (JsonSerializationException e)
            {
                var message = "Failure To Deserialize to type " + typeof(T).Name;
                errorHandler?.LogError(this, message, new JsonSerializationException(message, e));

                // Tries to read the stream again only to log its text; any failure in that step is
                // logged and swallowed.
                try
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var contents = reader.ReadToEnd();
                        errorHandler?.LogError(this, "Attempted to parse the following JSON to " + typeof(T).Name);
                        errorHandler?.LogError(this, contents);
                    }
                }
                catch (Exception inner)
                {
                    message = "Could not determine string contents of stream of type [" + typeof(T).Name + "]";
                    errorHandler?.LogError(this, message, new Exception(message, inner));
                }

            }
            catch (JsonReaderException e)
            {
                // Raised when the text is not well-formed JSON, as opposed to the previous catch,
                // which handles valid JSON that cannot be mapped onto T.
                var message = "Attempting to deserialize to type [" + typeof(T).Name + "], but stream could not be converted to valid JSON";
                errorHandler?.LogError(this, message, new JsonReaderException(message, e));

                try
                {
                    using (var reader = new StreamReader(stream))
                    {
                        var contents = reader.ReadToEnd();
                        errorHandler?.LogError(this, "Invalid Json: " + contents);
                    }
                }
                catch (Exception inner)
                {
                    message = "Could not determine string contents of stream of type [" + typeof(T).Name + "]";
                    errorHandler?.LogError(this, message, new Exception(message, inner));
                }
            }

            // Both catch paths fall through to here; other exception types reach the caller.
            return default(T);
        }


        protected virtual T Deserialize<T>(string json)
        {
            try
            {
                using (var reader = new StringReader(json))
                using (var jsonReader = new JsonTextReader(reader))
                {

                    // Goes through the overridable Serializer. Only JsonSerializationException is
                    // caught below, so malformed text or a null string throws to the caller.
                    return Serializer.Deserialize<T>(jsonReader);

                }
            }
            catch (JsonSerializationException e)
            {

                // The full input text is embedded in the logged message.
                var message = "Failure To Deserialize to type " + typeof(T).Name + " Invalid Json: " + json;
                errorHandler?.LogError(this, message, new JsonSerializationException(message, e));
                
            }

            return default(T);
        }



        protected virtual string BuildQueryString(IDictionary<string, string> queryParams, bool isPost)
        {
            // Keys and values are joined as given, in dictionary order: {a:1, b:2} gives "a=1&b=2"
            // for a POST body, else "?a=1&b=2"; an empty dictionary gives "" or "?".
            var segments = queryParams.Keys.Select(key => key + "=" + queryParams[key]);
            return isPost ? string.Join("&", segments) : "?" + string.Join("&", segments);
        }

        protected string GetUserAgent()
        {
            // With no SystemInfoService every device part is null, and null concatenates as empty
            // text.
            string deviceUUID = SystemInfoService?.GetDeviceId();
            string deviceModel = SystemInfoService?.GetDeviceModel();
            string deviceOS = SystemInfoService?.GetOsVersion();
            string appVersion = SystemInfoService?.GetApplicationVersion(false);
            string env = Options?.AppEnvironment;

            StringBuilder userAgent = new StringBuilder();
            // Example: "Ralrenor App -
            // AppVersion=1.2/Environment=prod/OSVersion=14/DeviceModel=X/DeviceID=abc".
            userAgent.Append("Ralrenor App - AppVersion=" + appVersion + "/Environment=" + env + "/OSVersion=" + deviceOS
                      + "/DeviceModel=" + deviceModel + "/DeviceID=" + deviceUUID);
            return userAgent.ToString();
        }
    }
}
