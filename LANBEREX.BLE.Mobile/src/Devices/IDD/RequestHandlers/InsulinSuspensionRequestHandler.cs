/*
 * Builds suspend-insulin and resume-insulin commands and writes each one as a single payload to
 * the command control point. A builder exception is returned as an unsuccessful response;
 * connection and write failures are reported through WritePayload's response.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class InsulinSuspensionRequestHandler : BaseIddRequestHandler, IInsulinSuspensionRequestHandler
    {
        private readonly IInsulinSuspensionPayloadBuilder _payloadBuilder;

        public InsulinSuspensionRequestHandler(
            IBlePeripheralFactory peripheralFactory,
            IInsulinSuspensionPayloadBuilder payloadBuilder,
            IddConfiguration iddConfiguration) : base(peripheralFactory, iddConfiguration)
        {
            // Parsed once here; every write from this handler goes to the command control point.
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddCommandControlPointId);
            this._payloadBuilder = payloadBuilder;
        }

        /// <summary>
        /// duration is a byte, so callers can pass only 0 to 255. It reaches the builder unchanged.
        /// </summary>
        public Task<IddRequestResponse> SuspendInsulin(byte duration)
        {
            BleLogger.Debug($"{this} SuspendInsulin:");
            byte[] payload;
            try
            {
                payload = this._payloadBuilder.BuildSuspendInsulinPayload(duration);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }

        /// <summary>
        /// Takes no arguments, so the resume payload is decided entirely by the builder.
        /// </summary>
        public Task<IddRequestResponse> ResumeSuspendedInsulin()
        {
            BleLogger.Debug($"{this} ResumeInsulin:");
            byte[] payload;
            try
            {
                payload = this._payloadBuilder.BuildResumeInsulinPayload();
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }
    }
}
