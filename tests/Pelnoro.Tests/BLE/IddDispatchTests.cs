/*
 * Follows BLE notifications from a fake peripheral, through the IDD update channel, into the
 * report builders kept in a repository keyed by consumer type. The test class subscribes to the
 * channel itself, and for each callback it asks the repository for reports for both consumer
 * types, recording each report with its consumer. The constructor wires a pump device to the
 * peripheral, registers one builder per consumer, and subscribes last. The tests check the bytes
 * of a bolus write, how replies and status updates are decoded, how control-point response codes
 * and unknown opcodes are handled, the repository's registration rules, and how a failing observer
 * is kept apart from the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Dispatch;
using LANBEREX.BLE.Mobile.Core.Dispatch.ReportBuilders;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Devices;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
using LANBEREX.BLE.Mobile.Devices.IDD.Payload;
using LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers;
using Xunit;

namespace Pelnoro.Tests.BLE
{
    /// <summary>
    /// Receives every callback the channel publishes, including the OnError calls it sends to this
    /// observer.
    /// </summary>
    public class IddDispatchTests : IObserver<CharacteristicChangedCallback>
    {
        /// <summary>
        /// Empty types that serve only as consumer keys in the repository.
        /// </summary>
        class BolusScreen { }
        class StatusScreen { }

        readonly IddConfiguration config = new IddConfiguration();
        readonly FakePeripheral peripheral = new FakePeripheral();
        readonly IddUpdateChannel channel = new IddUpdateChannel();
        readonly IddUpdateReportBuilderRepository repository = new IddUpdateReportBuilderRepository();
        /// <summary>
        /// Each entry pairs a report with the consumer whose builder produced it. Tests clear the
        /// list between notifications.
        /// </summary>
        readonly List<(Type Consumer, IIddRequestReport Report)> reports = new List<(Type, IIddRequestReport)>();
        readonly List<Exception> errors = new List<Exception>();
        /// <summary>
        /// The control-point id as a string, parsed to a Guid where it is compared with a write's
        /// Uuid.
        /// </summary>
        string ControlPoint => config.CharacteristicOptions.IddCommandControlPointId;

        public IddDispatchTests()
        {
            // The device's insulin service publishes to this test's channel. Populating the
            // peripheral hooks its notifications, so Notify calls reach OnNext.
            var pump = new IDDDevice(null, new InsulinDeliveryService(channel), config);
            pump.PopulatePeripheralAndEvents(peripheral, new BLEAdvertisementData());
            repository.RegisterBuilder(typeof(BolusScreen), new SetBolusCallBackReportBuilder(new InsulinServiceUtil(), config));
            repository.RegisterBuilder(typeof(StatusScreen), new StatusUpdateCallBackReportBuilder(new InsulinServiceUtil()));
            // Subscribed after both builders are registered, so the first callback already finds
            // them.
            channel.Subscribe(this);
        }

        public void OnNext(CharacteristicChangedCallback value)
        {
            // Every notification goes to both consumers. A builder that has nothing for it adds no
            // report.
            foreach (var consumer in new[] { typeof(BolusScreen), typeof(StatusScreen) })
            {
                reports.AddRange(repository.BuildReportFromCallback(value, consumer).Select(r => (consumer, r)));
            }
        }

        public void OnError(Exception error) => errors.Add(error);
        public void OnCompleted() { }

        /// <summary>
        /// Single requires exactly one bolus entry. That entry's report may itself be null, as in
        /// the cancel-bolus case.
        /// </summary>
        IIddRequestReport BolusReport() => reports.Single(r => r.Consumer == typeof(BolusScreen)).Report;

        [Fact]
        public void ABolusIsWrittenAndItsReplyAndStatusUpdateReachTheBolusBuilder()
        {
            var handler = new BolusRequestHandler(peripheral, new BolusPayloadBuilder(config), config);
            // Result blocks until the write finishes.
            Assert.True(handler.SetBolus(1.5f).Result.WasSuccessful);
            // Set Bolus 0x114B, no flags, fast bolus 0x33, 1.5 U in 1/20 U steps = 30, no extended part
            Assert.Equal(new byte[] { 0x4B, 0x11, 0x00, 0x33, 0x1E, 0x00, 0x00, 0x00, 0x00, 0x00 }, peripheral.Writes.Single().Value);
            // The write goes to the command control point and nowhere else.
            Assert.Equal(Guid.Parse(ControlPoint), peripheral.Writes.Single().Uuid);

            // Set Bolus response 0x1177, bolus id 5
            peripheral.Notify(ControlPoint, 0x77, 0x11, 0x05, 0x00);
            // The reply's opcode 0x1177 reaches the bolus builder, which reads id 5 from the bytes
            // 05 00 in little-endian order.
            var bolus = Assert.IsType<IddBolusReport>(BolusReport());
            Assert.Equal(5, bolus.Id);
            Assert.Equal(IddOperationStatus.OperationOnGoing, bolus.OperationStatus);

            // Cleared so that only the reports from the status notification are counted.
            reports.Clear();
            // IDD status: therapy run, operational ready, 3000 steps (150 U) left, flags 0
            peripheral.Notify(config.CharacteristicOptions.IddStatusId, 0x55, 0x96, 0xB8, 0x0B, 0x00);
            Assert.Equal(150, Assert.IsType<ReservoirStatusReport>(BolusReport()).ReservoirRemaining);
            // The same notification also gives the status consumer its own report.
            var status = Assert.IsType<StatusUpdateReport>(reports.Single(r => r.Consumer == typeof(StatusScreen)).Report);
            Assert.Equal(IDDTherapyControlState.Run, status.StatusUpdate.TherapyState);
            // No builder failure was passed to OnError.
            Assert.Empty(errors);
        }

        [Fact]
        public void ResponseCodesAndUnknownOpcodesOnTheControlPoint()
        {
            // response code 0x0F55 for Set Bolus: parameter out of range
            peripheral.Notify(ControlPoint, 0x55, 0x0F, 0x4B, 0x11, 0x73);
            // The request opcode 4B 11 is Set Bolus, so the bolus builder turns the refusal into
            // an error status that keeps code 0x73.
            var refused = BolusReport();
            Assert.Equal(IddOperationStatus.OperationError, refused.OperationStatus);
            Assert.Equal(0x73, refused.ResponseCode.Value);

            // a response code for Cancel Bolus is left to another builder
            reports.Clear();
            // The bytes 78 11 name opcode 0x1178, which the bolus builder answers with a null
            // report.
            peripheral.Notify(ControlPoint, 0x55, 0x0F, 0x78, 0x11, 0x0F);
            Assert.Null(BolusReport());

            // an opcode nobody sent
            reports.Clear();
            // 34 12 reads as opcode 0x1234, which the bolus builder reports as an IddErrorReport
            // carrying that opcode.
            peripheral.Notify(ControlPoint, 0x34, 0x12, 0x00);
            Assert.Equal(0x1234, Assert.IsType<IddErrorReport>(BolusReport()).ControlData.OpCode);
        }

        [Fact]
        public void TheRepositoryKnowsOnlyRegisteredConsumersAndOneBuilderOfEachType()
        {
            // A callback built by hand, so the repository is exercised without the peripheral.
            var callback = new CharacteristicChangedCallback(new byte[] { 0x55, 0x96, 0, 0, 0 }, Guid.Parse(config.CharacteristicOptions.IddStatusId));
            // Registering a second status builder still leaves one report per callback, so the new
            // builder takes the place of the old one.
            repository.RegisterBuilder(typeof(StatusScreen), new StatusUpdateCallBackReportBuilder(new InsulinServiceUtil()));
            Assert.Single(repository.BuildReportFromCallback(callback, typeof(StatusScreen)));

            Assert.True(repository.DeregisterBuilder(typeof(StatusScreen)));
            // Once deregistered, the consumer is unknown and building its reports throws
            // KeyNotFoundException.
            Assert.Throws<KeyNotFoundException>(() => repository.BuildReportFromCallback(callback, typeof(StatusScreen)));
            // A null builder is refused when it is registered.
            Assert.Throws<ArgumentNullException>(() => repository.RegisterBuilder(typeof(StatusScreen), null));
        }

        [Fact]
        public void AnObserverThatFailsIsToldAndTheOthersStillReceive()
        {
            var failing = new FailingObserver();
            using var token = channel.Subscribe(failing);
            // This class subscribed in the constructor, so a second subscription returns no token.
            Assert.Null(channel.Subscribe(this));

            peripheral.Notify(config.CharacteristicOptions.IddStatusId, 0x55, 0x96, 0, 0, 0);
            // The failing observer's OnNext throws, and the channel hands that exception back to
            // the same observer's OnError.
            Assert.IsType<InvalidOperationException>(failing.Error);
            // Two reports, one per consumer. The failure did not stop delivery, and the duplicate
            // subscription did not double it.
            Assert.Equal(2, reports.Count);

            // Disposing the token unsubscribes the failing observer.
            token.Dispose();
            failing.Error = null;
            peripheral.Notify(config.CharacteristicOptions.IddStatusId, 0x55, 0x96, 0, 0, 0);
            // Stays null because the observer is no longer called.
            Assert.Null(failing.Error);
        }

        class FailingObserver : IObserver<CharacteristicChangedCallback>
        {
            /// <summary>
            /// Set by the channel through OnError.
            /// </summary>
            public Exception Error;
            public void OnNext(CharacteristicChangedCallback value) => throw new InvalidOperationException();
            public void OnError(Exception error) => Error = error;
            public void OnCompleted() { }
        }
    }
}
