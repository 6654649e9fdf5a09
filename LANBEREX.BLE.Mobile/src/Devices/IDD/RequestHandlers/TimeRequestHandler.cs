/*
 * Reads and writes the device's current time characteristic. The constructor points the base
 * handler at that characteristic. ReadCurrentTime decodes the bytes returned by the base class's
 * ReadCharacteristic into a DateTimeOffset. WriteCurrentTime gets eight bytes from the time
 * payload builder and passes them to WritePayload. Failures in reading or in building the payload
 * are logged and returned in the response, not thrown.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class TimeRequestHandler : BaseIddRequestHandler, ITimeRequestHandler
    {
        private readonly ITimePayloadBuilder _payloadBuilder;

        public TimeRequestHandler(IBlePeripheralFactory peripheralFactory, ITimePayloadBuilder payloadBuilder, IddConfiguration iddConfiguration)
            : base(peripheralFactory, iddConfiguration)
        {
            // Both reads and writes from this handler target the current time characteristic id
            // from the configuration.
            characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.CtsCurrentTime);
            _payloadBuilder = payloadBuilder;
        }

        public async Task<IddRequestResponse<DateTimeOffset>> ReadCurrentTime()
        {
            var response = new IddRequestResponse<DateTimeOffset>
            {
                WasSuccessful = false,
            };

            IBleEvent result;

            try
            {
                // Only exceptions from the read itself are caught here. They are logged, and the
                // response returns with WasSuccessful false and the exception attached.
                result = await ReadCharacteristic();
            }
            catch (Exception e)
            {
                BleLogger.Error(Errors.Services.GetDeviceCurrentTime, e: e);
                response.WasSuccessful = false;
                response.Exception = e;
                return response;
            }

            // A non-success status, or a result that is not a BleReadEvent, leaves WasSuccessful
            // false and Exception null.
            if (result.Status == BleStatus.Success)
            {
                if (result is BleReadEvent readEvent)
                {
                    var byteArray = readEvent.Data;

                    // Decodes bytes 0-1 as the year and bytes 2-6 as month, day, hour, minute and
                    // second. Any later bytes, such as day of week, are ignored. The DateTime has
                    // an unspecified kind, so the DateTimeOffset constructor applies the local
                    // time zone offset.
                    var currentTime = new DateTimeOffset(new DateTime(
                        BitConverter.ToInt16(byteArray, 0),
                        byteArray[2],
                        byteArray[3],
                        byteArray[4],
                        byteArray[5],
                        byteArray[6]));

                    response.WasSuccessful = true;
                    response.ReturnValue = currentTime;
                }
            }

            return response;
        }

        public Task<IddRequestResponse> WriteCurrentTime(DateTimeOffset dateTime)
        {
            var response = new IddRequestResponse();

            byte[] payload;

            // The response created above is used only on this failure path. A successful build
            // returns the task from WritePayload directly.
            try
            {
                payload = _payloadBuilder.BuildWriteCurrentTimePayload(dateTime);
            }
            catch (Exception e)
            {
                BleLogger.Error(
                    Errors.Services.WriteDeviceCurrentTime,
                    new Dictionary<string, string>
                    {
                        { "{exception stack}", e.StackTrace },
                    },
                    e: e);

                response.Exception = e;
                response.WasSuccessful = false;

                return Task.FromResult(response);
            }

            return WritePayload(payload);
        }
    }
}
