/*
 * A custom exception that adds no members of its own; each constructor passes its message and
 * inner exception straight to Exception.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BLEDataTimeoutException : Exception
    {
        public BLEDataTimeoutException()
        {
        }

        public BLEDataTimeoutException(string message) : base(message)
        {
        }

        public BLEDataTimeoutException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
