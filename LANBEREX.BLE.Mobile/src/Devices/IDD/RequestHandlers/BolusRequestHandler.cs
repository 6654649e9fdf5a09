/*
 * Builds bolus commands with the bolus payload builder and writes each one as a single payload to
 * the command control point. A builder exception comes back as an unsuccessful completed response
 * instead of being thrown; the outcome of the write comes from WritePayload.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    public class BolusRequestHandler : BaseIddRequestHandler, IBolusRequestHandler
    {
        private readonly IBolusPayloadBuilder _bolusPayloadBuilder;

        public BolusRequestHandler(
            IBlePeripheralFactory peripheralFactory,
            IBolusPayloadBuilder bolusPayloadBuilder,
            IddConfiguration iddConfiguration)
            : base(
                peripheralFactory,
                iddConfiguration)
        {
            // Bolus commands share the command control point with the basal, priming and other
            // command handlers.
            this.characteristicId = Guid.Parse(iddConfiguration.CharacteristicOptions.IddCommandControlPointId);
            this._bolusPayloadBuilder = bolusPayloadBuilder;
        }

        public Task<IddRequestResponse> CancelBolusInProgress(int bolusInProgressId)
        {
            Console.WriteLine($"{this} CancelBolusInProgress: {bolusInProgressId}");
            byte[] payload;

            try
            {
                // The id is passed to the builder unchanged, with no check made on it here.
                payload = this._bolusPayloadBuilder.BuildCancelBolusPayload(bolusInProgressId);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }

        public Task<IddRequestResponse> SetBolus(float unitsToDeliver)
        {
            Console.WriteLine($"{this} SetBolus: {unitsToDeliver}");
            byte[] payload;

            try
            {
                // The float unit count is passed to the builder as given; this method does no
                // rounding or range check.
                payload = this._bolusPayloadBuilder.BuildSetBolusPayload(unitsToDeliver);
            }
            catch (Exception ex)
            {
                return Task.FromResult(new IddRequestResponse() { Exception = ex, WasSuccessful = false });
            }

            return this.WritePayload(payload);
        }
    }
}
