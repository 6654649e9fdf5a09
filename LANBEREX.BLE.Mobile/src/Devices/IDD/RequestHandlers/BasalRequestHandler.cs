/*
 * Turns basal-rate requests into byte payloads using the injected basal builder, then writes them
 * to the command control point through the base class's WritePayload. Single-command methods write
 * one payload and return one response. The template methods may get several chunks from the
 * builder; they write these in order and return one response per chunk. A builder exception never
 * reaches the caller as an exception. It is wrapped into an unsuccessful response with the
 * exception attached, and the template methods also log it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class BasalRequestHandler : BaseIddRequestHandler, IBasalRequestHandler
    {
        /// <summary>
        /// Source of every payload this handler sends; each public method calls one of its Build
        /// methods.
        /// </summary>
        private readonly IBasalPayloadBuilder _basalPayloadBuilder;

        public BasalRequestHandler(
            IBlePeripheralFactory peripheralFactory,
            IBasalPayloadBuilder basalPayloadBuilder,
            IddConfiguration iddConfiguration)
            : base(
                peripheralFactory,
                iddConfiguration)
        {
            // All basal commands go to the command control point. Guid.Parse throws
            // FormatException on a malformed configured id, so a bad configuration fails at
            // construction rather than at the first write.
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddCommandControlPointId);
            this._basalPayloadBuilder = basalPayloadBuilder;
        }

        public Task<IddRequestResponse> CancelTemporaryBasalRate()
        {
            Console.WriteLine($"{this} CancelTemporaryBasalRate");
            byte[] payload;
            try
            {
                payload = this._basalPayloadBuilder.BuildCancelTemporaryBasalPayload();
            }
            catch (Exception ex)
            {
                // Returning a completed task keeps the builder failure inside the response, so a
                // caller awaiting this method gets a result instead of an exception.
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            // Connection and write failures are reported by WritePayload through its own response,
            // so this call is left outside the try.
            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> DeactivateActiveBasal()
        {
            Console.WriteLine($"{this} CancelTemporaryBasalRate");
            IEnumerable<byte[]> payload;

            try
            {
                payload = this._basalPayloadBuilder.BuildDeactivateActiveBasalPayload();
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            // Only the first payload in the sequence is written; any further chunks from the
            // builder are not sent by this method.
            return this.WritePayload(payload.First());
        }

        public async Task<List<IddRequestResponse>> SetActiveBasal(IDDTemplate template)
        {
            Console.WriteLine($"{this} SetActiveBasal: {template.NumberOfBlocks}");
            var responseList = new List<IddRequestResponse>();
            // Starts as an empty list so the variable is assigned on every path; it is replaced
            // when the builder succeeds.
            IEnumerable<byte[]> payload = new List<byte[]>();

            try
            {
                payload = this._basalPayloadBuilder.BuildSetActiveBasalPayload(template);
            }
            catch (Exception e)
            {
                // Logs the template id (read null-safely) and the builder's message, then returns
                // a one-element list holding the failure.
                BleLogger.Error(
                    Logging.Errors.Services.BuildBasalPayloadFailure,
                    new Dictionary<string, string> { { "{template id}", $"{template?.Id}" }, { "{exception message}", e.Message } },
                    e);

                var errorResponse = new IddRequestResponse();
                errorResponse.Exception = e;
                errorResponse.WasSuccessful = false;
                return new List<IddRequestResponse> { errorResponse };
            }

            // Each chunk is awaited before the next is written. A failed write does not stop the
            // loop, so three chunks give three responses, and an empty payload gives an empty
            // list.
            foreach (var byteChunk in payload)
            {
                var response = await this.WritePayload(byteChunk);
                responseList.Add(response);
            }

            return responseList;
        }

        public async Task<IddRequestResponse> ActivateBasalTemplate()
        {
            BleLogger.Debug($"{this} ActivateBasalTemplate");
            // This method awaits inside the try, unlike the Task-returning methods, so an
            // exception from either the builder or the write becomes an unsuccessful response.
            try
            {
                var payload = this._basalPayloadBuilder.BuildActivateBasalPayload();
                return await this.WritePayload(payload);
            }
            catch (Exception ex)
            {
                return new IddRequestResponse() { Exception = ex, WasSuccessful = false };
            }
        }

        public async Task<IddRequestResponse> ResetBasalTemplate()
        {
            BleLogger.Debug($"{this} ResetBasalTemplate");
            try
            {
                // Same pattern as ActivateBasalTemplate, using the reset payload instead.
                var payload = this._basalPayloadBuilder.BuildResetBasalPayload();
                return await this.WritePayload(payload);
            }
            catch (Exception ex)
            {
                return new IddRequestResponse() { Exception = ex, WasSuccessful = false };
            }
        }

        public async Task<List<IddRequestResponse>> WriteBasalTemplate(IDDTemplate template)
        {
            BleLogger.Debug($"{this} SetActiveBasal: {template.NumberOfBlocks}");
            var responseList = new List<IddRequestResponse>();
            IEnumerable<byte[]> payload = new List<byte[]>();

            try
            {
                // Uses the same builder call and the same in-order chunk loop as SetActiveBasal,
                // so both methods send identical writes for the same template.
                payload = this._basalPayloadBuilder.BuildSetActiveBasalPayload(template);
            }
            catch (Exception e)
            {
                BleLogger.Error(
                    Logging.Errors.Services.BuildBasalPayloadFailure,
                    new Dictionary<string, string>
                    {
                        { "{template id}", $"{template?.Id}" },
                        { "{exception message}", e.Message }
                    },
                    e);

                var errorResponse = new IddRequestResponse();
                errorResponse.Exception = e;
                errorResponse.WasSuccessful = false;
                return new List<IddRequestResponse> { errorResponse };
            }

            foreach (var byteChunk in payload)
            {
                var response = await this.WritePayload(byteChunk);
                responseList.Add(response);
            }

            return responseList;
        }

        public Task<IddRequestResponse> SetTemporaryBasalRate(IIDDTemporaryBasalConfig config)
        {
            Console.WriteLine(
                $"{this} SetTemporaryBasalRate: Duration {config.Duration} Rate: {config.Value} Type: {config.ValueType}");
            try
            {
                // The try guards the builder call; failures of the write itself come back in
                // WritePayload's response.
                var payload = this._basalPayloadBuilder.BuildSetTemporaryBasalPayload(config);
                return this.WritePayload(payload);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }
        }
    }
}
