/*
 * Bluetooth LE wrapper for an insulin delivery device. PopulatePeripheralAndEvents attaches the
 * peripheral, creates a current-time reader, routes characteristic notifications to the insulin
 * delivery service and builds the service template. MakeReady then discovers services and runs
 * post-connection setup. Dose bookkeeping goes through the data service's active device document:
 * AddDoseEvent records a started bolus, and FinalizeDose closes it and saves both the document and
 * the dose as an insulin event. Once the device is paired, SaveDeviceDocument creates a new active
 * record that expires 72 hours ahead.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Util;
using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;

namespace LANBEREX.BLE.Mobile.Devices
{
    /// <summary>
    /// Carries two separate outcome flags, Success and Saved, which are set independently of each
    /// other.
    /// </summary>
    public class IDDSynchronizationCompletedEventArgs : EventArgs
    {
        public bool Success { get; set; }
        public bool Saved { get; set; }	
    }

	public class IDDDevice : BLEDevice, IIDDDevice
    {
        private readonly IInsulinDeliveryService _insulinDeliveryService;
        private readonly IIDDService _iddDataService;
        private readonly IddConfiguration _iddConfiguration;

        /// <summary>
        /// Configuration key passed to BLEConfiguration in BuildTemplate.
        /// </summary>
        public static string IDD_DEVICE_KEY = "idd";
        /// <summary>
        /// 0x1805 is the Bluetooth SIG Current Time Service. BuildTemplate adds it as a second
        /// service.
        /// </summary>
        public const string CTS_SERVICE_UUID = "00001805-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Added to the current local time in SaveDeviceDocument to give the new record's end time.
        /// </summary>
        private const double _deviceLifeTimeInHours = 72;

		public ICTSCurrentTime CurrentTime { get; private set; }
		/// <summary>
		/// This is a settable delegate property, not an event, so assigning it replaces any handler
		/// already stored.
		/// </summary>
		public EventHandler<SynchronizationCompletedEventArgs> SynchronizationCompleted { get; set; }
        public IDDDevice(IIDDService iddDataService, IInsulinDeliveryService insulinDeliveryService, IddConfiguration iddConfiguration)
        {
            _iddConfiguration = iddConfiguration;
            _iddDataService = iddDataService;
            _insulinDeliveryService = insulinDeliveryService;
        }

        public void PopulatePeripheralAndEvents(IBLEPeripheral peripheral, BLEAdvertisementData data)
        {
            Peripheral = peripheral;
            AdvData = data;
			// Must follow the Peripheral assignment, because CTSCurrentTime is built from the new
			// peripheral.
			CurrentTime = new CTSCurrentTime(Peripheral);
			// Removing the handler before adding it keeps it subscribed once, even when this
			// method is called again with the same peripheral. Without the removal, each
			// notification would reach the service twice.
			Peripheral.CharacteristicChanged -= _insulinDeliveryService.OnCharacteristicChanged;
			Peripheral.CharacteristicChanged += _insulinDeliveryService.OnCharacteristicChanged;
			// BuildTemplate parses configured characteristic ids with Guid.Parse, so a malformed
			// id throws here.
			BuildTemplate();
        }

        public override bool IsPaired { get; set; }
        /// <summary>
        /// Counts as connected from the moment of the link, so MakeReady can discover the services.
        /// </summary>
        public override bool IsConnected { get => PeripheralStatus.Connected == Peripheral?.CurrentStatus; }


        /// <summary>
        /// Performs setup to get the device ready to interact with.  BLEDevice implementers
        /// should override this method to perform any additional setup, such as obtaining additional characteristics
        /// and writing security codes.
        /// </summary>
        /// <returns>The ready.</returns>
        public async override Task<bool> MakeReady()
        {
			BleLogger.Debug(string.Format("MakeReady: IsConnected: {0}", IsConnected));
			// Failure is reported by throwing, not by returning false. A disconnected device
			// raises BLEException with Disconnected status.
			if (IsConnected)
			{
				BleLogger.Debug(DbgUtil.Now() + " :: BLEDevice.MakeReady, peripheral is " + DbgUtil.Report(Peripheral));

				// Services must be discovered before SetupPostConnection can use their
				// characteristics.
				var discoveryEvt = await DiscoverServices();

				if (discoveryEvt.Status == BleStatus.Success)
				{
					BleLogger.Debug(string.Format("{0}| Service Discovery complete at {1}", this, DbgUtil.Now()));
					// The result of MakeReady is whatever the post-connection setup returns.
					return await SetupPostConnection(true);
				}
				else
				{
					// Any discovery status other than Success is wrapped into a service discovery
					// exception.
					throw new BleServiceDiscoveryException(discoveryEvt as BleServiceDiscoveryEvent);
				}
			}
			else
			{
				throw new BLEException(BleStatus.Disconnected, "MakeReady | Not connected");
			}
        }

		public override void Dispose()
		{
			// Peripheral is set only by PopulatePeripheralAndEvents, so a device disposed before
			// that has no handler to detach.
			if(Peripheral != null)
			{
                // Detaching stops the insulin delivery service from receiving notifications
                // through this disposed device.
                Peripheral.CharacteristicChanged -= _insulinDeliveryService.OnCharacteristicChanged;
			}

			base.Dispose();
		}

		/// <summary>
		/// Saves the device document for IDD device.
		/// </summary>
		/// <returns>Whether the device document was saved.</returns>
		public async override Task<bool> SaveDeviceDocument()
        {
            bool saved = false;
            
            // An unpaired device returns false without calling the data service.
            if (IsPaired)
            {
                try
                {
                    // The end time is now plus 72 hours. For example, a pairing at 10:00 gives an
                    // end time of 10:00 three days later. Exceptions are logged and leave the
                    // result false.
                    saved = await _iddDataService.CreateNewActiveIDD(OSIdentifier, DateTimeOffset.Now.AddHours(_deviceLifeTimeInHours));
                }
                catch(Exception e)
				{
					BleLogger.Warn("Failure to save idd device document", e);

				}
            }

            return saved;
        }

        public override void BuildTemplate()
        {
			ServiceTemplate = new BLEConfiguration(IDD_DEVICE_KEY);
			// 0x183A is the Bluetooth SIG Insulin Delivery Service. The same UUID is parsed again
			// below for the BLEService.
			ServiceTemplate.PrimaryServiceUUID = "0000183A-0000-1000-8000-00805f9b34fb";
			ServiceTemplate.AllowDiscovery = true;
			ServiceTemplate.RequiresBond = true;
			ServiceTemplate.AutoConnectKnownDevices = true;
            ServiceTemplate.AutoReconnectMaxWaitMillis = 30000;
            ServiceTemplate.ApplyBlackListToOldDevices = false;

            var service = new BLEService(Guid.Parse("0000183A-0000-1000-8000-00805f9b34fb"));

			// The two booleans vary per characteristic. Features is false,false; Command Data and
			// History Data are true,false; all other characteristics here are false,true.
			var characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddStatusChangedId), false, true);
			service.AddCharacteristic(characteristic);

			characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddStatusId), false, true);
			service.AddCharacteristic(characteristic);

			characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddAnnunciationStatusId), false, true);
			service.AddCharacteristic(characteristic);

			characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddFeaturesId), false, false);
			service.AddCharacteristic(characteristic);

			characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddStatusReaderControlPointId), false, true);
			service.AddCharacteristic(characteristic);

			characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddCommandControlPointId), false, true);
			service.AddCharacteristic(characteristic);

			characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddCommandDataId), true, false);
			service.AddCharacteristic(characteristic);

			characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddRecordAccessControlPointId), false, true);
			service.AddCharacteristic(characteristic);

			// The history data characteristic is added only when DeveloperOptions.UseNewHardware
			// is false.
			if (!DeveloperOptions.UseNewHardware)
			{
				characteristic = new BLECharacteristic(Guid.Parse(_iddConfiguration.CharacteristicOptions.IddHistoryDataId), true, false);
				service.AddCharacteristic(characteristic);
			}

			ServiceTemplate.AddService(service);

			//CTS
			service = new BLEService(Guid.Parse(CTS_SERVICE_UUID));
			// 0x2A2B is the Current Time characteristic of the Current Time Service.
			characteristic = new BLECharacteristic(Guid.Parse("00002A2B-0000-1000-8000-00805f9b34fb"), false, false);
			service.AddCharacteristic(characteristic);
			ServiceTemplate.AddService(service);
		}


		/// <summary>
		/// Adds the started bolus to the active device document.
		/// </summary>
		public void AddDoseEvent(double amount, string id)
		{
			// If there is no active device document, the null-conditional drops the dose with no
			// error. The new dose starts at the current local time with status Started.
			_iddDataService.GetActiveIDDDeviceDoc()?.AddDoseEvent(new IDDBolusDose(amount, DateTimeOffset.Now, id));
		}

		/// <summary>
		/// Closes the bolus in the active device document, saves the document and the dose as an
		/// insulin event.
		/// </summary>
		public async Task FinalizeDose(string id, IDDBolusDoseStatus.CompleteStatus status, double amountDelivered, Exception exception, string errorMessage, int errorCode)
		{
			// Without an active document the call returns without doing anything, so no insulin
			// event is saved.
			var deviceDocument = _iddDataService.GetActiveIDDDeviceDoc();
			if (deviceDocument == null)
			{
				return;
			}
			// End time and status are updated before the save, so the stored document already
			// holds the final outcome.
			deviceDocument.UpdateBolusEndTime(id, DateTime.Now);
			deviceDocument.UpdateDoseStatus(id, status, amountDelivered, exception, errorMessage, errorCode);
			await _iddDataService.SaveIddDeviceDocument(deviceDocument, deviceDocument.OsIdentifier);
			// The dose is read back after the update, so the insulin event carries the final
			// status. If the id is not found, the document is still saved but no insulin event is
			// written.
			var dose = deviceDocument.GetBolusById(id);
			if (dose != null)
			{
				await _iddDataService.SaveInsulinEventsAsync(_iddDataService.GetActiveDeviceId(), new[] { dose });
			}
		}

		/// <summary>
		/// Logs IDD activity to IDD specific log
		/// </summary>
		/// <param name="iddOperation"></param>
		public void LogActivity(IDDOperationLog iddOperation)
		{
			// Each history entry is filed under the device id the data service currently reports
			// as active.
			var deviceId = _iddDataService.GetActiveDeviceId();
			_iddDataService.AddHistoryData(deviceId, iddOperation);
		}
	}
}
