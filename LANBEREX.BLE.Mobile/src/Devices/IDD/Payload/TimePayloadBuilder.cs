/*
 * Builds an eight-byte current time payload from the given time's own local fields, without
 * converting them to UTC. The payload holds a two-byte year, then month, day, hour, minute and
 * second, and then DayOfWeek as its enum number, where Sunday is 0.
 */
using System;
using System.Text;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
    public class TimePayloadBuilder : ITimePayloadBuilder
    {
        public byte[] BuildWriteCurrentTimePayload(DateTimeOffset currentTime)
        {
            var year = BitConverter.GetBytes((UInt16)currentTime.Year);
            
            var payload = new byte[]
            {
                year[0],
                year[1],
                (byte)currentTime.Month,
                (byte)currentTime.Day,
                (byte)currentTime.Hour,
                (byte)currentTime.Minute,
                (byte)currentTime.Second,
                (byte)currentTime.DayOfWeek,
            };

            return payload;
        }
    }
}
