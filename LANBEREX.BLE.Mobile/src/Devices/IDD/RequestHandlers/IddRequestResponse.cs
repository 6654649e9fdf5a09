/*
 * Result holders for IDD requests: a success flag, any captured exception and a retry hint that
 * defaults to true. The generic form also carries a returned value.
 */
using System;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class IddRequestResponse
    {
        public bool WasSuccessful { get; set; }
        public Exception Exception { get; set; }
        public bool CanRetry { get; set; } = true;
    }

    public class IddRequestResponse<T>
    {
        public T ReturnValue { get; set; }
        public bool WasSuccessful { get; set; }
        public Exception Exception { get; set; }
        public bool CanRetry { get; set; } = true;
    }
}
