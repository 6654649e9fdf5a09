/*
 * Drives a Bluetooth glucose meter through its record access control point and collects the
 * records it sends back. A caller starts a download with one of the two read methods. Each one
 * writes a report-stored-records request and sets the in-progress flag. Measurement and context
 * notifications then arrive in the characteristic handler and are buffered in the device document.
 * The control point's final response clears the flag and finalizes the sync, which hands the
 * buffered records to the data service, clears the buffers and raises SynchronizationCompleted. A
 * disconnect only clears the flag, and while the flag is set no second request is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices.BGM
{
    /// <remarks>Based on:
    /// https://github.com/androidthings/sample-bluetooth-le-glucose
    /// <para></para>
    /// See Also:
    /// https://developer.bluetooth.org/TechnologyOverview/Pages/GLP.aspx
    /// https://developer.bluetooth.org/gatt/services/Pages/ServiceViewer.aspx?u=org.bluetooth.service.glucose.xml
    /// https://developer.bluetooth.org/gatt/services/Pages/ServiceViewer.aspx?u=org.bluetooth.service.blood_pressure.xml
    /// http://git.bluez.org/?p=bluez.git;a=blob_plain;f=test/cgmblemon:#l34
    /// http://developer.bluetooth.org/gatt/characteristics/Pages/CharacteristicViewer.aspx?u=org.bluetooth.characteristic.glucose_measurement.xml
    /// http://developer.bluetooth.org/gatt/characteristics/Pages/CharacteristicViewer.aspx?u=org.bluetooth.characteristic.glucose_feature.xml
    /// http://developer.bluetooth.org/gatt/characteristics/Pages/CharacteristicViewer.aspx?u=org.bluetooth.characteristic.glucose_measurement_context.xml
    /// </remarks>
    public class BGMDevice : BLEDevice, IBGMDevice
    {
        #region Constants
        /// <summary>
        /// Key passed to the configuration template that BuildTemplate creates.
        /// </summary>
        public static string BGM_DEVICE_KEY = "bgm";

        /// <summary>
        /// Standard 16-bit Bluetooth UUIDs expanded into the base UUID. BuildTemplate and the
        /// characteristic handler turn these strings into Guids with Guid.Parse, which ignores hex
        /// case.
        /// </summary>
        public const string SERVICE_BGM = "00001808-0000-1000-8000-00805f9b34fb";
        // Characteristic UUIDs
        public const string GLUCOSE_MEASUREMENT = "00002A18-0000-1000-8000-00805f9b34fb";
        public const string GLUCOSE_MEASUREMENT_CONTEXT = "00002A34-0000-1000-8000-00805f9b34fb";
        public const string GLUCOSE_FEATURE = "00002A51-0000-1000-8000-00805f9b34fb";
        public const string RECORD_ACCESS_CONTROL = "00002A52-0000-1000-8000-00805f9b34fb";

        #endregion

        #region DataMembers
        /// <summary>
        /// These four fields are static, so all instances share them. BuildTemplate runs in the
        /// constructor, so each new instance overwrites them with its own characteristics.
        /// </summary>
        protected static BLECharacteristic _glucoseMeasurement = null;
        protected static BLECharacteristic _glucoseMeasurementContext = null;
        protected static BLECharacteristic _glucoseFeature = null;
        protected static BLECharacteristic _racp = null;
        public event EventHandler<SynchronizationCompletedEventArgs> SynchronizationCompleted;
        private readonly IBGMService _bgmDataService;
        private readonly string TAG = nameof(BGMDevice);

        /// <summary>
        /// Set after a request is written. It is cleared by a handled control-point response code
        /// or by a disconnect. While it is set, both read methods refuse to write another request
        /// and return false.
        /// </summary>
        private bool _synchroInProgress = false;

        // Stored Data
        private BGMDeviceDocument _deviceDocument;
        #endregion

        #region Construction
        public BGMDevice(IBLEPeripheral peripheral,
            BLEAdvertisementData data, BGMDeviceDocument deviceDoc, IBGMService bgmDataService) 
            : base(peripheral, data)
        {
            _deviceDocument = deviceDoc;
            _bgmDataService = bgmDataService;
            // These subscriptions are removed in Dispose, so a disposed instance no longer
            // receives the peripheral's events.
            Peripheral.CharacteristicChanged += PeripheralOnCharacteristicChanged;
            Peripheral.ConnectionStateChanged += Peripheral_ConnectionStateChanged;
            BuildTemplate();
        }

        public override void Dispose()
        {
            if (Peripheral != null)
            {
                Peripheral.CharacteristicChanged -= PeripheralOnCharacteristicChanged;
                Peripheral.ConnectionStateChanged -= Peripheral_ConnectionStateChanged;

            }
            base.Dispose();
        }
        #endregion

        #region Public Methods

        private void Reset()
        {
            _synchroInProgress = false;
        }

        /// <summary>
        /// This is an async void event handler, so every exception has to be caught in this method;
        /// otherwise it would escape onto the event's thread. Errors are logged at debug level; if
        /// the error ended a running sync (a refused request, or a failed save), the buffers are
        /// cleared and the sync is reported as failed. An error that leaves the sync open is only
        /// logged.
        /// </summary>
        private async void PeripheralOnCharacteristicChanged(Object sender,
            OnCharacteristicChangedEventArgs onCharacteristicChangedEventArgs)
        {
            // Captured before dispatch so the catch block can tell whether this notification ended
            // a sync. For example, response code 0x05 clears the flag and then throws, which
            // leaves wasSyncing true and the flag false, so the failure is reported.
            var wasSyncing = _synchroInProgress;
            try
            {
                // Guid.Parse runs on every notification. The three UUIDs are compared in turn, and
                // anything else is logged.
                if (onCharacteristicChangedEventArgs.Uuid.Equals(Guid.Parse(BGMDevice.GLUCOSE_MEASUREMENT)))
                {
                    // Measurements and contexts are only buffered here; they are matched by
                    // sequence number when the sync finalizes.
                    var measurement =
                        BGMeasurement.Parse(onCharacteristicChangedEventArgs.Value);
                    _deviceDocument.AddEvent(measurement);
                }
                else if (onCharacteristicChangedEventArgs.Uuid.Equals(Guid.Parse(
                    BGMDevice.GLUCOSE_MEASUREMENT_CONTEXT)))
                {
                    var context = BGMeasurementContext.Parse(
                        onCharacteristicChangedEventArgs.Value);
                    _deviceDocument.AddEventContext(context);
                }
                else if (onCharacteristicChangedEventArgs.Uuid.Equals(Guid.Parse(BGMDevice.RECORD_ACCESS_CONTROL)))
                {
                    // Only indicating
                    await ParseRACPResponse(onCharacteristicChangedEventArgs.Value);
                }
                else
                {
                    BleLogger.Debug("Unknown.Char.BGM", onCharacteristicChangedEventArgs.ToString());
                }
            }
            catch (Exception ex)
            {
                var mbluetoothPeripheral = sender as IBLEPeripheral;

                var errorDetails = new Dictionary<string, string>
                {
                    { LANBEREX.BLE.Mobile.Internal.BleLogger.ErrorContextKey, "Error in BGMDevice.PeripheralOnCharacteristicChanged" },
                    { "IBluetoothPeripheral", mbluetoothPeripheral?.ToString() ?? "null" },
                    { "IBluetoothPeripheral.CurrentStatus", mbluetoothPeripheral?.CurrentStatus.ToString() },
                    { "onCharacteristicChangedEventArgs", onCharacteristicChangedEventArgs?.ToString() ?? "null" },
                    { "onCharacteristicChangedEventArgs.Peripheral", onCharacteristicChangedEventArgs?.Peripheral?.ToString() },
                    { "onCharacteristicChangedEventArgs.Characteristic.UUID", onCharacteristicChangedEventArgs?.Uuid.ToString() },
                    { "_deviceDocument", _deviceDocument?.ToString() ?? "null" }
                };

                BleLogger.Debug(ex, errorDetails);

                // A failure during a notification that did not change the flag, such as a
                // malformed measurement, falls outside this branch, and the sync keeps waiting for
                // the control point's final response.
                if (wasSyncing && !_synchroInProgress)
                {
                    try
                    {
                        // Clean-up failures are logged with the same details so that the failure
                        // event below is still raised.
                        _deviceDocument?.CleanUp();
                    }
                    catch (Exception cleanupEx)
                    {
                        BleLogger.Debug(cleanupEx, errorDetails);
                    }

                    SynchronizationCompleted?.Invoke(this, new SynchronizationCompletedEventArgs()
                    {
                        Success = false,
                        Saved = false
                    });
                }
            }
        }

        /// <summary>
        /// Asks the meter for every record whose sequence number is at or above recordNumber. It
        /// returns false without writing while a sync is running, and true once the request is
        /// written.
        /// </summary>
        public bool ReadRecordsGreaterThanOrEqual(UInt16 recordNumber)
        {
            if (_synchroInProgress)
                return false;

            // BitConverter uses host byte order. On a little-endian device, record 300 (0x012C)
            // gives 0x2C then 0x01.
            var recordBytes = BitConverter.GetBytes(recordNumber);

            Peripheral.WriteCharacteristic(Guid.Parse(RECORD_ACCESS_CONTROL),
                new byte[]
                {
                        0x01, // REPORT STORED RECORDS
                        0x03, // OPERATOR GREATER THAN OR EQUAL TO
                        0x01, // OPERAND FILTER: SEQUENCE NUMBER
                        recordBytes[0], // FILTER DATA: MIN 2 BYTES: UINT16 SEQ NUM
                        recordBytes[1], 
                }, Parameters.CommandResponseTimeout);

            // The flag is set only after the write returns, so a write that throws leaves the
            // device free for another request.
            _synchroInProgress = true;

            return true;

        }

        private void Peripheral_ConnectionStateChanged(object sender, OnConnectionStateChangedEventArgs e)
        {
            // Any status other than Connected counts as a disconnect. Buffered records are kept
            // and only the flag is cleared, so a new request can be written after reconnecting.
            if (Peripheral.CurrentStatus != PeripheralStatus.Connected)
            {
                Reset();
            }
        }

        /// <summary>
        /// Builds the same request shape as the sequence-number read, but the operand selects
        /// user-facing time and the filter is the packed date-time bytes from BLEUtilities.
        /// </summary>
        public bool ReadRecordsCreatedAfterUserFacingDateTime(DateTime date)
        {
            if (_synchroInProgress)
                return false;

            var dateTimeBytes = BLEUtilities.PackDateTimeIntoBluetoothDateTime(date);

            var cmdValue = new byte[] {
                        0x01, // REPORT STORED RECORDS
                        0x03, // OPERATOR GREATER THAN OR EQUAL TO
                        0x02, // OPERAND FILTER: USER FACING TIME
            }
            .Concat(dateTimeBytes);

            // ToArray materializes the Concat so the three command bytes come before the packed
            // date.
            Peripheral.WriteCharacteristic(Guid.Parse(RECORD_ACCESS_CONTROL), cmdValue.ToArray(), Parameters.CommandResponseTimeout);

            _synchroInProgress = true;

            return true;
        }

        /// <summary>
        /// Runs once per sync, after the flag is cleared. The measurements come from the live
        /// Values view of the document's recent-measurement dictionary, so CleanUp must run after
        /// the awaited save; clearing first would hand the service an empty sequence.
        /// </summary>
        private async Task FinalizeSynchronization()
        {
            var saved = false;

            // Without a data service nothing is saved, but the sync still reports Success with
            // Saved false.
            if (_bgmDataService != null)
            {
                // When all records are read, save to database
                saved = await _bgmDataService.SaveGlucoseEventsAsync(_deviceDocument.FinalizeMeasurementGeneration(), OSIdentifier, _deviceDocument);

            }

            // Reset all data bins
            _deviceDocument.CleanUp();

            // If the save throws, neither CleanUp nor this event runs here. The exception reaches
            // the characteristic handler, which sees the flag already cleared and reports failure
            // instead.
            SynchronizationCompleted?.Invoke(this, new SynchronizationCompletedEventArgs()
            {
                Success = true,
                Saved = saved
            });

        }

        #endregion

        #region private Methods

        /// <summary>
        /// Control-point responses are four bytes: response op code, operator, then two operand
        /// bytes. Any other length or op code throws, and the characteristic handler catches it.
        /// </summary>
        private async Task ParseRACPResponse(byte[] value)
        {
            if (value.Length != 4)
            {
                throw new Exception("Unexpected Response Code Length: " + value);
            }

            if (value[0] == 0x05) // RESPONSE NUMBER OF RECORDS
            {
                // The count is little-endian: bytes 0x0A 0x00 give 10.
                NumberOfRecordsReportedFromDevice((UInt16)(value[2] | value[3] << 8));
            }
            else if (value[0] == 0x06) // RESPONSE RESPONSE CODE
            {
                // For a response code, byte 2 is the request op code being answered and byte 3 is
                // the result.
                await RACPResponseCodeReceived(value[2], value[3]);
            }
            else
            {
                throw new Exception("Unexpected Response Code: " + value);
            }
        }

        private void NumberOfRecordsReportedFromDevice(ushort recordCount)
        {
            // Both read methods send only report-stored-records requests, so a record-count
            // response is treated as an error.
            throw new Exception("No request for number of records.  Should not call this");
        }

        /// <summary>
        /// Every handled response code clears the in-progress flag. Success, no records found and
        /// procedure not completed all finalize the sync. The error codes throw, and the
        /// characteristic handler logs the exception and reports the sync failed. Unlisted codes
        /// leave the flag set.
        /// </summary>
        private async Task RACPResponseCodeReceived(uint opcode, uint response)
        {
            // Codes not listed here fall through with no action, which leaves the flag set until a
            // later response or a disconnect.
            switch (response)
            {
                // Procedure not completed still finalizes, so the records received before the
                // meter stopped are handed to the service.
                case 0x08: // PROCEDURE NOT COMPLETED
                    _synchroInProgress = false;
                    await FinalizeSynchronization();
                    break;
                // Each error code clears the flag before throwing, so the characteristic handler
                // clears the buffers and reports the sync as failed.
                case 0x05: // INVALID OPERAND
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case 0x03: // INVALID OPERATOR
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case 0x02: // OP CODE NOT SUPPORTED
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case 0x09: // OPERAND NOT SUPPORTED
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case 0x04: // OPERATOR NOT SUPPORTED
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case 0x01: // SUCCESS
                    _synchroInProgress = false;
                    await FinalizeSynchronization();
                    break;
                case 0x06: // NO RECORDS FOUND
                    _synchroInProgress = false;
                    await FinalizeSynchronization();
                    break;
            }
        }

        /// <summary>
        /// Builds the connection template: the glucose service is discoverable, requires a bond and
        /// is auto-reconnected with a 30000 ms maximum wait, and it holds the four characteristics.
        /// </summary>
        public override void BuildTemplate()
        {
            ServiceTemplate = new BLEConfiguration(BGMDevice.BGM_DEVICE_KEY);
            ServiceTemplate.PrimaryServiceUUID = BGMDevice.SERVICE_BGM;
            ServiceTemplate.AllowDiscovery = true;
            ServiceTemplate.RequiresBond = true;
            ServiceTemplate.AutoConnectKnownDevices = true;
            ServiceTemplate.AutoReconnectMaxWaitMillis = 30000;

            BLEService bgmService = new BLEService(Guid.Parse(BGMDevice.SERVICE_BGM));

            // Measurement and context turn periodic updates on, the feature characteristic sets
            // neither update flag, and the control point sets only the acknowledged-update flag.
            var characteristic = new BLECharacteristic(Guid.Parse(BGMDevice.GLUCOSE_MEASUREMENT), true);
            bgmService.AddCharacteristic(characteristic);
            _glucoseMeasurement = characteristic;

            characteristic = new BLECharacteristic(Guid.Parse(BGMDevice.GLUCOSE_MEASUREMENT_CONTEXT), true);
            bgmService.AddCharacteristic(characteristic);
            _glucoseMeasurementContext = characteristic;

            characteristic = new BLECharacteristic(Guid.Parse(BGMDevice.GLUCOSE_FEATURE), false);
            bgmService.AddCharacteristic(characteristic);
            _glucoseFeature = characteristic;

            characteristic = new BLECharacteristic(Guid.Parse(BGMDevice.RECORD_ACCESS_CONTROL), false, true);
            bgmService.AddCharacteristic(characteristic);
            _racp = characteristic;

            ServiceTemplate.AddService(bgmService);
        }

        /// <summary>
        /// Saves only when paired. Otherwise, or when the service throws, it returns false; an
        /// exception is logged at warning level.
        /// </summary>
        public override async Task<bool> SaveDeviceDocument()
        {
            bool saved = false;


            if (IsPaired)
            {
                try
                {
                    saved = await _bgmDataService.Save(_deviceDocument,
                        OSIdentifier);

                } catch (Exception ex)
                {
                    BleLogger.Warn("Failure to save idd device document", ex);
                }

            }
            return saved;

        }

        #endregion
    }
}
