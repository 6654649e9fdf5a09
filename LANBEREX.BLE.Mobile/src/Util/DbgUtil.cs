using System;

namespace LANBEREX.BLE.Mobile.Util
{
    /// <summary>
    /// Helpers for debug log lines.
    /// </summary>
    public static class DbgUtil
    {
        /// <summary>
        /// The current local time with milliseconds; withDate puts the date in front.
        /// </summary>
        public static string Now(bool withDate = false)
        {
            return DateTime.Now.ToString(withDate ? "yyyy-MM-dd HH:mm:ss.fff" : "HH:mm:ss.fff");
        }

        /// <summary>
        /// Describes an object for a log line, a peripheral by its identifier and status.
        /// </summary>
        public static string Report(object value)
        {
            if (value is Core.IBLEPeripheral peripheral)
            {
                return $"{peripheral.Identifier} ({peripheral.CurrentStatus})";
            }
            return value?.ToString() ?? "null";
        }
    }
}
