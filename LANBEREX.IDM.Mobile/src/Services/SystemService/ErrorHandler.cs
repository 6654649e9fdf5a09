/*
 * Builds log text prefixed with the caller's runtime type name and passes it to Logging at error,
 * info or warning level. Service errors also attach the retry count and the request and response
 * text to the exception's Data. Assert logs a warning tagged with the device id when its condition
 * is false. OnServiceUnavailable first offers a fatal error message to the message queue and only
 * navigates itself when no queue takes it. The verbose flag is per instance.
 */
using System;
using System.Collections.Generic;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Model.System;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Analytics;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using GalaSoft.MvvmLight.Ioc;
using IdentityModel;

namespace LANBEREX.IDM.Mobile.Services.SystemService
{
    /// <summary>
    /// Formats log messages with the caller's type name and forwards them to Logging.
    /// </summary>
    public class ErrorHandler : IErrorHandler
    {
        /// <summary>
        /// Read and written only through IsVerboseMode and SetVerboseMode; it starts false for each
        /// new instance.
        /// </summary>
        private bool _isVerboseMode = false;

        public void LogError(object caller, string message, Exception e = null, List<string> tags = null)
        {
            // Example: a caller of type Foo, tags ["net","auth"] and message "timeout" with no
            // exception give "[Foo] (net,auth) - timeout".
            var sendEvent = "";
            // caller must not be null here, unlike in LogServiceError, where null becomes "none".
            sendEvent += "[" + caller.GetType().Name + "]";
            if (tags != null)
            {
                // An empty but non-null tag list still adds " ()" to the text.
                var tagString = string.Join(",", tags);
                sendEvent += " (" + tagString + ")";
            }

            sendEvent += " - " + message;

            // The exception text follows the message directly, with no separator; it is empty when
            // e is null.
            sendEvent += GetExceptionString(e);

            // A synthetic exception is created when none is given, so Logging.Error always
            // receives one.
            if (e == null)
            {
                e = new Exception("[" + caller.GetType().Name + "] - " + message);
            }

            Logging.Error(sendEvent, e);
        }

        public void LogServiceError(object caller, string message, Exception e = null, int retryCount = 0,
                                    object request = null, object response = null)
        {
            PrintException(e);

            // Request and response are stored as their ToString text, and null becomes "none", so
            // the Data entries always have a value.
            var parsedRequest = (request != null) ? request.ToString() : "none";
            var parsedResponse = (response != null) ? response.ToString() : "none";
            var callerName = (caller != null) ? caller.GetType().Name : "none";

            if (e == null)
            {
                e = new Exception("[" + callerName + "] - " + message);
            }

            // The indexer overwrites keys that already exist, so the same exception may be passed in
            // more than once.
            e.Data["RetryCount"] = retryCount;
            e.Data["Request"] = parsedRequest;
            e.Data["Response"] = parsedResponse;

            // Unlike LogError, the logged text omits the exception details and the retry, request
            // and response values, which travel only in e.Data.
            Logging.Error("[" + callerName + "] - " + message, e);
        }

        public void LogInfo(object caller, string message, Exception e = null)
        {
            Logging.Info("[" + caller.GetType().Name + "] - " + message);
            PrintException(e);
        }

        public void LogWarning(object caller, string message, Exception e = null)
        {
            Logging.Warn("[" + caller.GetType().Name + "] - " + message);
            PrintException(e);
        }

        public bool Assert(bool condition, string msg)
        {
            if (!condition)
            {
                // The lookup is best effort, so systemInfo may be null; the device id is then
                // empty, giving "[DEVICEID = ] ASSERT FAILED: ...".
                var systemInfo = IoCRegistry.Locate<ISystemInfoService>(bestEffort:true);
                msg = "[DEVICEID = " + (systemInfo?.GetDeviceId() ?? string.Empty) + "] ASSERT FAILED: " + msg;
                Logging.Warn(msg);

                // Attach a debugger if this happens
                System.Diagnostics.Debugger.Break();
            }

            // Returning the condition unchanged lets callers test and assert in one expression.
            return condition;
        }

        public void OnServiceUnavailable(Exception e)
        {
            var message = new FatalErrorMessage();
            message.Error = new FatalError
            {
                Exception = e
            };
            // A queue that cannot be located counts the same as one that did not take the message.
            var messageQueue = IoCRegistry.Locate<IMessageQueue>(bestEffort:true);
            // If no message queue subscriber takes the fatal error, the handler navigates straight
            // to the fatal error page.
            var sent = messageQueue?.Send(message) ?? false;
            if (!sent)
            {
                var navigationService = IoCRegistry.Locate<IBDNavigationService>(bestEffort:true);
                navigationService?.NavigateTo<ViewModel.FatalErrorViewModel>();
            }
        }

        private void PrintException(Exception e)
        {
            if (e == null)
            {
                return;
            }

            var exceptionType = e.GetType().FullName;
        }

        private string GetExceptionString(Exception e)
        {
            string exceptionMessage = "";
            if (e == null)
            {
                return exceptionMessage;
            }

            var exceptionType = e.GetType().FullName;
            // Produces "Caught Exception: " followed by the full type name, a space and a newline,
            // then the exception's ToString text.
            exceptionMessage += "Caught Exception: " + exceptionType + " " + "\n";
            exceptionMessage += e.ToString();
            return exceptionMessage;
        }

        public bool IsVerboseMode()
        {
            return _isVerboseMode;
        }

        public void SetVerboseMode(bool isVerbose)
        {
            _isVerboseMode = isVerbose;
        }
    }
}
