/*
 * An exception carrying a BleStatus and, through the second constructor, a BleGattStatus. The
 * first constructor leaves GattError at the enum's default value.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BLEException : Exception
    {
        /// <summary>
        /// Type of error occured
        /// </summary>
        public BleStatus Type { get; set; }

        /// <summary>
        /// Left at its default value unless the second constructor is used.
        /// </summary>
        public BleGattStatus GattError { get; set; }

        public BLEException(BleStatus type, string message) : base(message)
        {
            Type = type;
        }

        public BLEException(BleStatus type, BleGattStatus gattType, string message) : base(message)
        {
            Type = type;
            GattError = gattType;
        }

    }

}
