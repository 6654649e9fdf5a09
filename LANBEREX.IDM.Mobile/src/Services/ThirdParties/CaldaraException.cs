/*
 * Exception for the native glucose meter flow that carries an ErrorType code and, optionally, a
 * device name and id for context. Each constructor wraps a standard Exception constructor and
 * records the code.
 */
using System;
using System.Runtime.Serialization;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties
{
    public class CaldaraException : Exception
    {
        public enum ErrorType
        {
            Unknown,
            DeviceNotFound,
            BluetoothNotReady,
            LicenseValidation
        }

        /// <summary>
        /// Only the constructors and subclasses can change it.
        /// </summary>
        public ErrorType Error { get; protected set; }

        /// <summary>
        /// No constructor sets DeviceName or DeviceId; the code that throws assigns them.
        /// </summary>
        public string DeviceName { get; set; }
        public string DeviceId { get; set; }

        public CaldaraException(ErrorType error) : base()
        {
            Error = error;
        }

        public CaldaraException(ErrorType error, SerializationInfo info, StreamingContext context) : base(info, context)
        {
            Error = error;
        }

        public CaldaraException(ErrorType error, string message) : base(message)
        {
            Error = error;
        }

        public CaldaraException(ErrorType error, string message, Exception innerException) : base(message, innerException)
        {
            Error = error;
        }
    }
}
