/*
 * Drives a BGMDevice over a FakePeripheral, with a FakeBgmService in place of storage. The tests
 * write Record Access Control Point requests and feed back Glucose Measurement, context and
 * response notifications as raw bytes. They then check the decoded records handed to
 * SaveGlucoseEventsAsync and the SynchronizationCompleted events. xUnit builds a new instance for
 * each test, so every test starts with an empty write log, no saved records and a fresh meter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Devices;
using LANBEREX.BLE.Mobile.Devices.BGM;
using Xunit;

namespace Pelnoro.Tests.BLE
{
    public class BgmTests
    {
        /// <summary>
        /// Keeps every measurement list handed to SaveGlucoseEventsAsync in Saved and reports
        /// success; the device document lookup answers null and saving a document answers true.
        /// </summary>
        class FakeBgmService : IBGMService
        {
            public List<BGMeasurement> Saved = new List<BGMeasurement>();

            public Task<bool> SaveGlucoseEventsAsync(IEnumerable<BGMeasurement> measures, string bleAddress, BGMDeviceDocument source)
            {
                Saved.AddRange(measures);
                return Task.FromResult(true);
            }

            public Task<BGMDeviceDocument> GetBGMDeviceDoc(string bleAddress) => Task.FromResult<BGMDeviceDocument>(null);
            public Task<bool> Save(BGMDeviceDocument doc, string bleAddress) => Task.FromResult(true);
        }

        readonly FakePeripheral peripheral = new FakePeripheral();
        readonly FakeBgmService service = new FakeBgmService();
        readonly BGMDevice meter;
        readonly List<SynchronizationCompletedEventArgs> completed = new List<SynchronizationCompletedEventArgs>();

        public BgmTests()
        {
            meter = new BGMDevice(peripheral, new BLEAdvertisementData(), new BGMDeviceDocument(), service);
            // Each completed synchronization is collected here, so a test can tell an open sync
            // (empty list) from one that ended, and can read its Success and Saved flags.
            meter.SynchronizationCompleted += (s, e) => completed.Add(e);
        }

        [Fact]
        public async Task ANotificationRegistrationThatTimesOutFailsAndLeavesTheMeterUnregistered()
        {
            peripheral.RegistrationFailure = new TimeoutException();

            // The TimeoutException from the fake registration surfaces as a BLEException of type
            // NotifyIndicateEnableFailure, not as the raw timeout.
            var failure = await Assert.ThrowsAsync<BLEException>(() => meter.RegisterForAllNotifications());

            Assert.Equal(BleStatus.NotifyIndicateEnableFailure, failure.Type);
            Assert.False(meter.RegisteredForAllUpdates);
        }

        [Fact]
        public void StoredRecordsAreRequestedDecodedWithTheirContextAndSaved()
        {
            // 300 is 0x012C, written little-endian as 0x2C, 0x01 after opcode 1, operator 3 and
            // filter type 1.
            Assert.True(meter.ReadRecordsGreaterThanOrEqual(300));
            // report stored records, greater than or equal, by sequence number 300
            Assert.Equal(new byte[] { 0x01, 0x03, 0x01, 0x2C, 0x01 }, peripheral.Writes.Single().Value);
            Assert.Equal(Guid.Parse(BGMDevice.RECORD_ACCESS_CONTROL), peripheral.Writes.Single().Uuid);
            // A second request is refused while the first is still unanswered.
            Assert.False(meter.ReadRecordsGreaterThanOrEqual(300));

            // record 5: 2024-03-15 10:30:00, 0.00120 kg/L (SFLOAT 0xB078), capillary blood from a finger
            peripheral.Notify(BGMDevice.GLUCOSE_MEASUREMENT, 0x12, 0x05, 0x00, 0xE8, 0x07, 0x03, 0x0F, 0x0A, 0x1E, 0x00, 0x78, 0xB0, 0x11);
            // its context: meal 1 (before the meal)
            peripheral.Notify(BGMDevice.GLUCOSE_MEASUREMENT_CONTEXT, 0x02, 0x05, 0x00, 0x01);
            // The measurement and its context alone don't end the sync; only the control point's
            // response does.
            Assert.Empty(completed);
            // Response opcode 6 for request opcode 1, with value 1 (success), closes the sync and
            // saves what arrived; the context joined record 5 through its matching sequence number
            // 0x0005.
            peripheral.Notify(BGMDevice.RECORD_ACCESS_CONTROL, 0x06, 0x00, 0x01, 0x01);

            var record = service.Saved.Single();
            Assert.Equal(5, record.SequenceNumber);
            Assert.Equal(new DateTime(2024, 3, 15, 10, 30, 0), record.EventTime);
            // SFLOAT 0xB078 is mantissa 120 with exponent -5, so 0.00120 kg/L, which is 120 mg/dL.
            Assert.Equal(120, record.GetConcentrationInMilligramsPerDeciliter().Value, 6);
            Assert.Equal(1, record.Context.Meal);
            Assert.True(completed.Single().Saved);
            // Once the sync has ended, a new request is accepted again.
            Assert.True(meter.ReadRecordsGreaterThanOrEqual(301));
        }

        [Fact]
        public void ARefusedRequestEndsTheSyncWithoutSavingAndAnUnknownReplyKeepsItOpen()
        {
            meter.ReadRecordsCreatedAfterUserFacingDateTime(new DateTime(2024, 3, 15, 10, 30, 0));
            // Filter type 2 is followed by the seven-byte time: year 2024 as 0xE8, 0x07, then
            // month, day, hour, minute and second.
            Assert.Equal(new byte[] { 0x01, 0x03, 0x02, 0xE8, 0x07, 0x03, 0x0F, 0x0A, 0x1E, 0x00 }, peripheral.Writes.Single().Value);

            // This reply neither ends the sync nor frees the meter: another request is still
            // refused and no completion is reported.
            peripheral.Notify(BGMDevice.RECORD_ACCESS_CONTROL, 0x06, 0x00, 0x01, 0x07, 0x00);
            Assert.False(meter.ReadRecordsGreaterThanOrEqual(1));
            Assert.Empty(completed);

            // invalid operand: the sync ends, reported as failed
            peripheral.Notify(BGMDevice.RECORD_ACCESS_CONTROL, 0x06, 0x00, 0x01, 0x05);
            var ended = Assert.Single(completed);
            Assert.False(ended.Success);
            Assert.False(ended.Saved);
            Assert.Empty(service.Saved);
            // A failed sync also frees the meter for a new request.
            Assert.True(meter.ReadRecordsGreaterThanOrEqual(1));
        }

        [Fact]
        public void ANewMeterWithNoRecordsEndsTheSyncAsSuccessful()
        {
            Assert.True(meter.ReadRecordsGreaterThanOrEqual(1));
            // no records found
            peripheral.Notify(BGMDevice.RECORD_ACCESS_CONTROL, 0x06, 0x00, 0x01, 0x06);

            // No records found counts as a successful sync, with nothing saved.
            Assert.True(completed.Single().Success);
            Assert.Empty(service.Saved);
        }

        [Fact]
        public void AMeasurementWithATimeOffsetInMolPerLitreIsConverted()
        {
            // time offset -30 min, 0.0055 mol/L (SFLOAT mantissa 55, exponent -4), status word 0x0001
            var measurement = BGMeasurement.Parse(new byte[] { 0x0F, 0x01, 0x00, 0xE8, 0x07, 0x03, 0x0F, 0x0A, 0x1E, 0x00, 0xE2, 0xFF, 0x37, 0xC0, 0x11, 0x01, 0x00 });

            // Flags 0x0F add a time offset, mol/L units and a status word; 0xFFE2 is -30 minutes,
            // so 10:30 becomes 10:00.
            Assert.Equal(new DateTime(2024, 3, 15, 10, 0, 0), measurement.EventTime);
            // 0.0055 mol/L is 5.5 mmol/L, and the expected 99 mg/dL is that value times 18.
            Assert.Equal(99, measurement.GetConcentrationInMilligramsPerDeciliter().Value, 6);
            Assert.Equal(1, measurement.Status);
        }
    }
}
