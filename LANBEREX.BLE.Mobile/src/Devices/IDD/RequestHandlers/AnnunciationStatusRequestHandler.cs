/*
 * Reads the device status characteristic named in the IDD configuration and turns its bytes into
 * an AnnunciationStatus inside an IddRequestResponse. The constructor chooses the characteristic,
 * and GetAnnunciationStatus reads it through the base handler's ReadCharacteristic. Failures are
 * logged and returned in the response, not thrown.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    using System;
    using System.Threading.Tasks;
    using LANBEREX.BLE.Mobile.Core;
    using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
    using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
    using LANBEREX.BLE.Mobile.Internal;
    using LANBEREX.BLE.Mobile.Logging;

    /// <remarks>
    /// This handler will either be removed or work like the status update handler since we are currently
    /// Using a ModificationCounterSubscription.
    /// </remarks>
    public class AnnunciationStatusRequestHandler : BaseIddRequestHandler, IAnnunciationStatusRequestHandler
    {
        public AnnunciationStatusRequestHandler(IBlePeripheralFactory peripheralFactory, IddConfiguration iddConfiguration)
            : base(peripheralFactory, iddConfiguration)
        {
            // Guid.Parse throws on a malformed IddStatusId, so a bad configuration value fails
            // construction rather than the first read.
            characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddStatusId);
        }

        public async Task<IddRequestResponse<AnnunciationStatus>> GetAnnunciationStatus()
        {
            var returnValue = new IddRequestResponse<AnnunciationStatus>();

            try
            {
                var readEvent = await ReadCharacteristic();
                // If the read does not succeed, or the event is not a BleReadEvent, the response
                // is returned as it was constructed, with no status set.
                if (readEvent.Status == BleStatus.Success)
                {
                    if (readEvent is BleReadEvent read)
                    {
                        var status = new AnnunciationStatus(read.Data);
                        returnValue.WasSuccessful = true;
                        returnValue.ReturnValue = status;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception from the read or from parsing the data ends here; the caller gets
                // WasSuccessful false and the exception in the response.
                BleLogger.Error(Errors.Services.GetAnnunciationStatus, e: exc);
                returnValue.WasSuccessful = false;
                returnValue.Exception = exc;
                return returnValue;
            }

            return returnValue;
        }
    }
}
