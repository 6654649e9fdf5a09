/*
 * Decodes a six-byte counter payload into a type byte, a value-selection byte and a four-byte
 * signed counter in machine byte order. Any other length leaves all three at their defaults.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.Enums;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice
{
    public class CounterResponse
    {
        public readonly int ByteSize = 6;
        public CounterType Type { get; set; }
        public CounterValueSelection ValueSelection { get; set; }
        public int CounterValue { get; set; }
        public byte[] RawBytes { get; set; }

        public CounterResponse(byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data argument cannot be null");

            RawBytes = data;
            if (data.Length == ByteSize)
            {
                Type = (CounterType)data[0];
                ValueSelection = (CounterValueSelection)data[1];
                CounterValue = BitConverter.ToInt32(data, 2);
            }
        }
    }
}
