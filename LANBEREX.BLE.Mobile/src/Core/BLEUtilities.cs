/*
 * Static helpers for Bluetooth data fields: a seven-byte date and time record, a 16-bit CRC over a
 * byte prefix, a 16-bit SFLOAT number, and UTF-8 string bytes. The only state they share is the
 * reserved-value bound that ReadSFLOAT reads.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BLEUtilities
    {
        public enum SFLOATReserved
        {
            MDER_S_POSITIVE_INFINITY = 0x07FE,
            MDER_S_NaN = 0x07FF,  /* Not A Number. */
            MDER_S_NRes = 0x0800,  /* Not at this Resolution. */
            MDER_S_RESERVED_VALUE = 0x0801,  /* Reserved Value. */
            MDER_S_NEGATIVE_INFINITY = 0x0802
        }

        /// <summary>
        /// This field is not readonly, and ReadSFLOAT uses it as the lower bound of the reserved
        /// mantissa range, so reassigning it changes which raw values decode as special values.
        /// </summary>
        static public SFLOATReserved FIRST_S_RESERVED_VALUE = SFLOATReserved.MDER_S_POSITIVE_INFINITY;

        public struct BluetoothDateTime
        {
            public ushort year;    // 1582-9999 - 0 means not known
            public uint month;     // 1-12 - 0 means not known
            public uint day;       // 1-31 - 0 means not known
            public uint hours;     // 0-23
            public uint minutes;   // 0-59
            public uint seconds;   // 0-59
        }

        /// <summary>
        /// Reads seven bytes from offset: the year as two bytes in BitConverter's platform byte
        /// order, then month, day, hours, minutes and seconds as one byte each. A year, month or
        /// day of 0 makes the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime ParseDateTimeFromBluetoothDateTime(byte[] data, int offset, DateTimeKind kind)
        {
            BluetoothDateTime dateTime;
            dateTime.year = BitConverter.ToUInt16(data, offset);
            dateTime.month = data[offset + 2];
            dateTime.day = data[offset + 3];
            dateTime.hours = data[offset + 4];
            dateTime.minutes = data[offset + 5];
            dateTime.seconds = data[offset + 6];

            return new DateTime((int)dateTime.year, (int)dateTime.month, (int)dateTime.day, (int)dateTime.hours, (int)dateTime.minutes, (int)dateTime.seconds, kind);
        }

        public static byte[] PackDateTimeIntoBluetoothDateTime(DateTime t)
        {
            byte[] data = new byte[7];
            data[2] = (byte)t.Month;
            data[3] = (byte)t.Day;
            data[4] = (byte)t.Hour;
            data[5] = (byte)t.Minute;
            data[6] = (byte)t.Second;

            // GetBytes yields four bytes for the int year. On a little-endian platform the first
            // two hold its low half, which is what the parser reads back.
            byte[] time = BitConverter.GetBytes(t.Year);
            data[0] = time[0];
            data[1] = time[1];

            return data;
        }

        public static ushort ComputeCRC16(byte[] data, int length)
        {
            // Starts at 0xFFFF and folds in the first length bytes one at a time. A length of 0
            // returns 0xFFFF, and a length beyond the array end throws.
            ushort crc = 0xffff;

            for (uint i = 0; i < length; ++i)
            {
                crc = (ushort)((crc >> 8) | (crc << 8));

                crc ^= data[i];
                crc ^= (ushort)((crc & 0xff) >> 4);
                crc ^= (ushort)(crc << 8 << 4);
                crc ^= (ushort)(((crc & 0xff) << 4) << 1);
            }

            return (crc);
        }

        public static double ReadSFLOAT(byte[] data, int offset)
        {
            // For example, bytes 0x72, 0xF0 give 0xF072: the mantissa is 0x072 = 114, and because
            // val is signed the shift gives exponent -1, so the result is 11.4.
            short val = BitConverter.ToInt16(data, offset);
            int mantissa = val & 0x0FFF;
            int exponent = val >> 12;

            if (exponent >= 0x0008)
            {
                exponent = -((0x000F + 1) - exponent);
            }

            double output = 0;
            // With exponent 0, mantissas 0x07FE through 0x0802 are reserved. 0x07FE and 0x0802 map
            // to the infinities, and every other value in the range returns NaN.
            if (exponent == 0 && mantissa >= (ushort)FIRST_S_RESERVED_VALUE && mantissa <= 0x0802)
            {
                switch (mantissa)
                {
                    case 0x07FF: return double.NaN; // NaN
                    case 0x0802: return double.NegativeInfinity; // -INFINITY
                    case 0x07FE: return double.PositiveInfinity; // PositiveInfinity
                    default: return double.NaN;
                }
            }

            // The 12-bit mantissa is two's complement, so 0xFFF becomes -1 and 0x800 becomes
            // -2048.
            if (mantissa >= 0x0800)
            {
                mantissa = -(0x0FFF + 0x0001 - mantissa);
            }

            double magnitude = Math.Pow(10f, exponent);
            output = (mantissa * magnitude);

            return output;
        }

        /// <summary>
        /// A null string makes GetBytes throw ArgumentNullException.
        /// </summary>
        public static byte[] ConvertString(string value)
        {
            return System.Text.Encoding.UTF8.GetBytes(value);
        }

    }
}
