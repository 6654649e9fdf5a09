/*
 * Declares logging at info, warning and error levels, and service-error logging with a retry count
 * and request and response objects. It also declares a bool-returning assertion, a
 * service-unavailable callback, and a verbose-mode toggle.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services.SystemService
{
    public interface IErrorHandler
    {
        void LogInfo(object caller, string message, Exception e = null);
        void LogError(object caller, string message, Exception e = null, List<string> tags = null);
        void LogServiceError(object caller, string message, Exception e = null, int retryCount = 0, object request = null, object response = null);
        void LogWarning(object caller, string message, Exception e = null);
        bool Assert(bool condition, string msg);

        void OnServiceUnavailable(Exception e);

        bool IsVerboseMode();

        void SetVerboseMode(bool isVerbose);
    }
}
