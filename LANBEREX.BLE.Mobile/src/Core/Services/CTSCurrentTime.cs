/*
 * Reads, writes and subscribes to the Bluetooth Current Time characteristic (0x2A2B) through the
 * IBLEPeripheral passed in. RegisterForNotify and DeRegisterForNotify toggle
 * IsRegisteredForNotify, and each call reaches the peripheral only when the flag is in the
 * opposite state. ReadCurrentTime waits on the read and decodes the first seven bytes into a
 * DateTimeOffset. WriteCurrentTime packs a date into eight bytes with the day of week appended.
 * Timeouts for all calls come from a default BLEDeviceParameters.
 */
using LANBEREX.BLE.Mobile.Internal;
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class CTSCurrentTime : ICTSCurrentTime
    {
        public const string CTS_CURRENT_TIME = "00002A2B-0000-1000-8000-00805f9b34fb";

        private IBLEPeripheral _peripheral;
        public bool IsRegisteredForNotify { get; protected set; }
        private readonly string TAG = "CTS_CurrentTime";

        private BLEDeviceParameters _deviceParameters = new BLEDeviceParameters();

        public CTSCurrentTime(IBLEPeripheral peripheral)
        {
            _peripheral = peripheral;
        }

        /// Register for notifications/indications of CTS_CurrentTime char
        public bool RegisterForNotify()
        {
            bool isSuccess = false;
            BleLogger.Debug($"{TAG} " + "IsRegisteredForNotify ");

            // A second call while already registered returns false without contacting the
            // peripheral.
            if (IsRegisteredForNotify == false)
            {
                BleLogger.Debug($"{TAG} " + "IsRegisteredForNotify OK");
                IsRegisteredForNotify = true;

                // The result of the peripheral call is not inspected, so a true return means only
                // that the request was issued.
                _peripheral.RegisterForNotifications(Guid.Parse(CTS_CURRENT_TIME),
                    Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG), true, _deviceParameters.NotifyIndicateTimeout);
                isSuccess = true;
            }

            return isSuccess;
        }

        /// De-Register for notifications/indications of CTS_CurrentTime char
        public bool DeRegisterForNotify()
        {
            bool isSuccess = false;
            BleLogger.Debug($"{TAG} " + "DeRegisterForNotify ");

            // Mirrors RegisterForNotify: when nothing is registered it returns false and does
            // nothing.
            if (IsRegisteredForNotify)
            {
                BleLogger.Debug($"{TAG} " + "DeRegisterForNotify OK");
                IsRegisteredForNotify = false;
                _peripheral.DeregisterNotification(Guid.Parse(CTS_CURRENT_TIME),
                    Guid.Parse(BLEDescriptor.CLIENT_CHARACTERISTIC_CONFIG), _deviceParameters.NotifyIndicateTimeout);
                isSuccess = true;
            }

            return isSuccess;
        }

        /// <summary>
        /// Reads the time the device shows, waiting for the read; MinValue when the read fails.
        /// </summary>
        public DateTimeOffset ReadCurrentTime()
        {
            BleLogger.Debug($"{TAG} ReadCurrentTime");
            // Reading .Result blocks the calling thread until the read task completes.
            var result = _peripheral.ReadCharacteristic(Guid.Parse(CTS_CURRENT_TIME), _deviceParameters.CommandResponseTimeout).Result;
            // Any result other than a successful read of at least seven bytes, including a null
            // payload, yields DateTimeOffset.MinValue.
            if (result is BleReadEvent readEvent && readEvent.Status == BleStatus.Success && readEvent.Data?.Length >= 7)
            {
                var data = readEvent.Data;
                // Bytes 0-1 are the year in machine byte order, followed by month, day, hour,
                // minute and second; any further byte is ignored. The DateTime has Unspecified
                // kind, so the offset is taken from the local time zone.
                return new DateTimeOffset(new DateTime(BitConverter.ToUInt16(data, 0), data[2], data[3], data[4], data[5], data[6]));
            }
            return DateTimeOffset.MinValue;
        }

        public bool WriteCurrentTime(DateTimeOffset dateTime)
        {
            bool isSuccess = false;
            BleLogger.Debug($"WriteCurrentTime | time: {dateTime}");

            // MinValue is treated as no time and returns false without writing, which matches what
            // ReadCurrentTime returns on failure.
            if (dateTime != DateTimeOffset.MinValue)
            {
                var yearArray = BitConverter.GetBytes((UInt16)dateTime.Year);

                // The eighth byte maps .NET's Sunday = 0 to 7, so Monday through Saturday stay 1
                // to 6 and Sunday becomes 7. Fractions of a second are not sent.
                var dataPacket = new byte[]
                {
                    yearArray[0],
                    yearArray[1],
                    (byte)dateTime.Month,
                    (byte)dateTime.Day,
                    (byte)dateTime.Hour,
                    (byte)dateTime.Minute,
                    (byte)dateTime.Second,
                    (byte)(dateTime.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)dateTime.DayOfWeek) //CTS: 0 == Unknown, MONDAY(1) .. SUNDAY(7)
                };

                //Plugin Write
                BleLogger.Debug($"WriteCurrentTime | WriteCharacteristic:");
                _peripheral.WriteCharacteristic(
                    Guid.Parse(CTS_CURRENT_TIME),
                    dataPacket, _deviceParameters.CommandResponseTimeout);
                // A true return means the write was issued; the peripheral's response is not
                // examined.
                isSuccess = true;
            }

            return isSuccess;
        }
    }
}
