/*
 * Reads the IDD status characteristic directly, instead of writing a command, and parses the
 * returned bytes into an IddStatusUpdate. A read status other than Success gives an unsuccessful
 * response with no exception attached. An exception from the read or the parse is logged and
 * attached to the response.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class StatusUpdateRequestHandler : BaseIddRequestHandler, IStatusUpdateRequestHandler
    {
        public StatusUpdateRequestHandler(IBlePeripheralFactory peripheralFactory, IddConfiguration iddConfiguration) : base(peripheralFactory, iddConfiguration)
        {
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddStatusId);
        }

        public async Task<IddRequestResponse<IddStatusUpdate>> GetStatusUpdate()
        {
            // Starts as a failure, so every early return reports WasSuccessful false unless
            // parsing completes.
            var response = new IddRequestResponse<IddStatusUpdate>
            {
                WasSuccessful = false
            };

            try
            {
                // ReadCharacteristic throws when no id is set; the catch below handles that case.
                var readResult = await this.ReadCharacteristic();

                if (readResult.Status != BleStatus.Success)
                {
                    return response;
                }

                if (readResult is BleReadEvent readEvent)
                {
                    // The success flag and the parsed value are set together, and only after the
                    // constructor returns without throwing.
                    var parsed = new IddStatusUpdate(readEvent.Data);
                    response.WasSuccessful = true;
                    response.ReturnValue = parsed;
                }
            }
            catch (Exception ex)
            {
                BleLogger.Error(Logging.Errors.Services.GetStatusUpdate, null, ex);
                response.WasSuccessful = false;
                response.Exception = ex;
                return response;
            }

            return response;
        }
    }
}
