/*
 * Writes a fill-reservoir command, built from a unit count, to the command control point; a
 * builder exception is returned as an unsuccessful response.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class FillReservoirRequestHandler : BaseIddRequestHandler, IFillReservoirRequestHandler
    {
        private readonly IFillReservoirPayloadBuilder _payloadBuilder;


        public FillReservoirRequestHandler(
            IBlePeripheralFactory peripheralFactory,
            IFillReservoirPayloadBuilder payloadBuilder,
            IddConfiguration iddConfiguration) : base(peripheralFactory, iddConfiguration)
        {
            // Parsed once at construction; a malformed configured id throws FormatException here.
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddCommandControlPointId);
            this._payloadBuilder = payloadBuilder;
        }


        public Task<IddRequestResponse> FillReservoir(ushort units)
        {
            BleLogger.Debug($"{this} FillReservoir:");
            // The null initial value is never written: if the builder throws, the catch returns
            // first.
            byte[] payload = null;
            try
            {
                payload = this._payloadBuilder.BuildFillDevicePayload(units);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            // Write failures, including having no connected device, come back inside the response
            // rather than as an exception.
            return WritePayload(payload);
        }
    }
}
