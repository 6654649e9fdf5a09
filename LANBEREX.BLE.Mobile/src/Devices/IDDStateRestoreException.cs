using System;

namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    /// Exception returned when restoring a device from saved state.
    /// </summary>
    public class IDDStateRestoreException : Exception
    {
        /// <inheritdoc />
        public IDDStateRestoreException()
        {
        }
        
        /// <inheritdoc />
        public IDDStateRestoreException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Exception returned when an exception has been encountered when restoring a device.
    /// </summary>
    public class InvalidStateRestoreTokenException : IDDStateRestoreException
    {
        /// <inheritdoc />
        public IDDStateRestoreToken InvalidToken { get; set; }
        
        /// <inheritdoc />
        public InvalidStateRestoreTokenException()
        {
        }
        
        /// <inheritdoc />
        public InvalidStateRestoreTokenException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
