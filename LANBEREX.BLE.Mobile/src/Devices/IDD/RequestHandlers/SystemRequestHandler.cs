/*
 * Sends device-level commands to the IDD command control point: confirming or snoozing an
 * annunciation, and deactivating the device. Each method asks the payload builder for bytes and
 * then passes them to the base class's WritePayload, which writes to the characteristic chosen in
 * the constructor. If the builder throws, the method returns a completed failed response that
 * carries the exception. Nothing is written in that case.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;
using LANBEREX.BLE.Mobile.Internal;
using System;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    /// <inheritdoc/>
    public class SystemRequestHandler : BaseIddRequestHandler, ISystemRequestHandler
    {
        private readonly ISystemPayloadBuilder _systemPayloadBuilder;

        public SystemRequestHandler(IBlePeripheralFactory peripheralFactory, ISystemPayloadBuilder systemPayloadBuilder, IddConfiguration iddConfiguration)
            : base(peripheralFactory, iddConfiguration)
        {
            // Every write from this handler goes to the command control point characteristic.
            // Guid.Parse throws here if the configured id is not a valid GUID.
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddCommandControlPointId);
            _systemPayloadBuilder = systemPayloadBuilder;
        }

        /// <inheritdoc/>
        public Task<IddRequestResponse> AcknowledgeAdvisory(int instanceId)
        {
            BleLogger.Debug($"{this} AcknowledgeAdvisory:");

            byte[] payload = null;

            // Builder exceptions become a failed response rather than a faulted task, so callers
            // check WasSuccessful and Exception.
            try
            {
                // The instance id is cast to ushort, so only its low 16 bits reach the builder.
                payload = _systemPayloadBuilder.BuildConfirmAnnunciationPayload((ushort)instanceId);
            }
            catch (Exception e)
            {
                return Task.FromResult(new IddRequestResponse
                {
                    Exception = e,
                    WasSuccessful = false,
                });
            }

            return WritePayload(payload);
        }

        /// <inheritdoc/>
        public Task<IddRequestResponse> SnoozeAdvisory(int instanceId)
        {
            BleLogger.Debug($"{this} SnoozeAdvisory:");

            byte[] payload = null;

            try
            {
                payload = _systemPayloadBuilder.BuildSnoozeAnnunciationPayload((ushort)instanceId);
            }
            catch (Exception e)
            {
                return Task.FromResult(new IddRequestResponse
                {
                    Exception = e,
                    WasSuccessful = false,
                });
            }

            return WritePayload(payload);
        }

        /// <inheritdoc/>
        public Task<IddRequestResponse> DeactivateDevice()
        {
            BleLogger.Debug($"{this} DeactivateDevice:");

            byte[] payload = null;

            try
            {
                payload = _systemPayloadBuilder.BuildDeactivateDevicePayload();
            }
            catch (Exception e)
            {
                return Task.FromResult(new IddRequestResponse
                {
                    Exception = e,
                    WasSuccessful = false,
                });
            }

            return WritePayload(payload);
        }
    }
}
