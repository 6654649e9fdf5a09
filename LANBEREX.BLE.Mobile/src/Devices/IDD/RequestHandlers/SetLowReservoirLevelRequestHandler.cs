/*
 * Writes a low-reservoir-level setting, built from a unit count, to the command control point. A
 * builder exception is returned as an unsuccessful response rather than thrown.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class SetLowReservoirLevelRequestHandler : BaseIddRequestHandler, ISetLowReservoirLevelRequestHandler
    {
        private readonly ISetLowReservoirPayloadBuilder _payloadBuilder;

        public SetLowReservoirLevelRequestHandler(
            IBlePeripheralFactory peripheralFactory,
            ISetLowReservoirPayloadBuilder payloadBuilder,
            IddConfiguration iddConfiguration) : base(peripheralFactory, iddConfiguration)
        {
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddCommandControlPointId);
            this._payloadBuilder = payloadBuilder;
        }


        /// <summary>
        /// units is passed to the builder unchanged, with no range check here. The result tells
        /// only whether the write succeeded.
        /// </summary>
        public Task<IddRequestResponse> SetLowReservoirLevel(ushort units)
        {
            BleLogger.Debug($"{this} SetLowReservoirLevel:");
            byte[] payload;
            try
            {
                payload = this._payloadBuilder.BuildSetLowReservoirPayload(units);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return WritePayload(payload);
        }
    }
}
