/*
 * Starts and stops priming by writing builder-made commands to the command control point. Start
 * always asks for one default unit multiplied by the configured UnitMultiplier, while stop takes
 * its payload from the builder with no arguments. An exception while building comes back as an
 * unsuccessful response.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class PrimingRequestHandler : BaseIddRequestHandler, IPrimingRequestHandler
    {
        private readonly IPrimingPayloadBuilder _payloadBuilder;
        /// <summary>
        /// Kept so that UnitMultiplier is read on every StartPriming call.
        /// </summary>
        private IddConfiguration _config;
        /// <summary>
        /// The base priming amount, before it is multiplied by UnitMultiplier.
        /// </summary>
        private readonly ushort _primingDefaultUinits = 1;

        public PrimingRequestHandler(
            IBlePeripheralFactory peripheralFactory,
            IPrimingPayloadBuilder payloadBuilder,
            IddConfiguration iddConfiguration) : base(peripheralFactory, iddConfiguration)
        {
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddCommandControlPointId);
            this._config = iddConfiguration;
            this._payloadBuilder = payloadBuilder;
        }

        public Task<IddRequestResponse> StartPriming()
        {
            Console.WriteLine($"{this} StartPriming:");
            byte[] payload  = null;
            try
            {
                // For example, a UnitMultiplier of 100 gives the builder 100. The product is cast
                // to ushort, so in an unchecked context values above 65535 wrap around.
                payload = this._payloadBuilder.BuildStartPrimingPayload(
                  (ushort)(_primingDefaultUinits * this._config.UnitMultiplier));
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }
            
            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> StopPriming()
        {
            Console.WriteLine($"{this} StopPriming:");
            byte[] payload = null;
            try
            {
                payload = this._payloadBuilder.BuildStopPrimingPayload();
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }
    }
}
