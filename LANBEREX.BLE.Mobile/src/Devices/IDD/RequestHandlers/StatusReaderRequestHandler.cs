/*
 * Sends status-reader queries and status resets to the status reader control point, which is a
 * different characteristic from the command control point used by the command handlers. Each
 * method asks the injected builder for one payload and writes it with WritePayload. The returned
 * response says only whether the write succeeded; no data read back from the device is placed in
 * it here. Builder exceptions are wrapped into an unsuccessful completed task instead of being
 * thrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.Enums;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class StatusReaderRequestHandler : BaseIddRequestHandler, IStatusReaderRequestHandler
    {
        private readonly IStatusReaderPayloadBuilder _statusReaderPayloadBuilder;

        public StatusReaderRequestHandler(
            IBlePeripheralFactory peripheralFactory,
            IStatusReaderPayloadBuilder statusReaderPayloadBuilder,
            IddConfiguration iddConfiguration) : base(peripheralFactory, iddConfiguration)
        {
            // Set once here and never changed, so every write from this handler goes to the status
            // reader control point.
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddStatusReaderControlPointId);
            this._statusReaderPayloadBuilder = statusReaderPayloadBuilder;
        }

        public Task<IddRequestResponse> GetActiveBolusDelivery(int id, BolusValueSelection valueSelection)
        {
            Console.WriteLine($"{this} GetActiveBolusDelivery: Id: {id} ValueSelect: {valueSelection}");
            byte[] payload;

            try
            {
                // Both the id and the value selection go to the builder unchanged.
                payload = this._statusReaderPayloadBuilder.BuildGetActiveBolusDelivery(id, valueSelection);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return WritePayload(payload);
        }

        public Task<IddRequestResponse> GetActiveBolusIds()
        {
            Console.WriteLine($"{this} GetActiveBolusIds");
            byte[] payload;

            try
            {
                // The payload carries no arguments; it is whatever the builder produces for this
                // query.
                payload = this._statusReaderPayloadBuilder.BuildGetActiveBolusIds();
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> GetActiveBasalRateDelivery()
        {
            Console.WriteLine($"{this} GetActiveBasalRateDelivery");
            byte[] payload;

            try
            {
                // The payload carries no arguments; only the write outcome is returned.
                payload = this._statusReaderPayloadBuilder.BuildGetActiveBasalRateDelivery();
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> GetTotalDailyInsulin()
        {
            Console.WriteLine($"{this} GetTotalDailyInsulin");
            byte[] payload;

            try
            {
                // Same single-payload pattern as the other queries, using the total-daily-insulin
                // payload.
                payload = this._statusReaderPayloadBuilder.BuildGetTotalDailyInsulinStatus();
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> GetCounter(CounterType counterType, CounterValueSelection valueSelection)
        {
            Console.WriteLine($"{this} GetCounter: type {counterType} ValueSelect: {valueSelection}");
            byte[] payload;

            try
            {
                // The counter type and value selection are encoded by the builder; this method
                // adds nothing to the payload.
                payload = this._statusReaderPayloadBuilder.BuildGetCounter(counterType, valueSelection);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> GetDeliveredInsulin()
        {
            Console.WriteLine($"{this} GetDeliveredInsulin");
            byte[] payload;

            try
            {
                // The payload carries no arguments; any delivered amount is not returned in this
                // response.
                payload = this._statusReaderPayloadBuilder.BuildGetDeliveredInsulin();
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> ResetStatus(StatusChangedBit bit)
        {
            Console.WriteLine($"{this} ResetStatus");
            byte[] payload;

            try
            {
                // Clears a single status-changed bit; the overload below handles several bits in
                // one write.
                payload = this._statusReaderPayloadBuilder.BuildResetStatusPayload(bit);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> ResetStatus(System.Collections.Generic.IEnumerable<StatusChangedBit> bits)
        {
            Console.WriteLine($"{this} ResetStatus");
            byte[] payload;

            try
            {
                // Distinct removes repeated bits, so passing the same bit twice gives the builder
                // one copy. A null sequence makes Distinct throw ArgumentNullException, which the
                // catch returns as a failed response.
                payload = this._statusReaderPayloadBuilder.BuildResetStatusPayload(bits.Distinct());
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }
    }
}
