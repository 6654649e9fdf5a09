/*
 * Manages scanning and connection for one glucose meter. It scans for peripherals advertising the
 * glucose service, wraps each discovered peripheral in a new BGMDevice with an empty document, and
 * connects the held device on request. The held device comes from the constructor and can be
 * replaced by ConnectToServer.
 */
using System;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;

namespace LANBEREX.BLE.Mobile.Devices.BGM
{
	public class BGMDeviceManager : BLEDeviceManager
	{
		#region DataMembers
		private IBGMDevice _bgmDevice;

        private readonly IBGMService _bgmDataService;

        protected override BLEScanConfig ScanConfig { get; set; }

        public override IBLEDevice BleDevice {
            get { return _bgmDevice; }
            // The cast throws InvalidCastException for a device that does not implement
            // IBGMDevice, so only glucose devices can be held.
            protected set { _bgmDevice = (IBGMDevice)value; }
        }
        #endregion

        #region Construction
		public BGMDeviceManager (IBluetoothManager bleManager, 
			ILocationServicesManager locationServicesManager, IBGMService bgmDataService, IBGMDevice bgmDevice)
            : base(bleManager, locationServicesManager)

		{
            _bgmDataService = bgmDataService;
			_bgmDevice = bgmDevice;
			Initialize ();
		}

		private void Initialize()
		{
            var primaryServiceFilter = new BLEScanFilter();
            primaryServiceFilter.SetServiceUUID(Guid.Parse(BGMDevice.SERVICE_BGM));
            // Scans filter on the glucose service UUID alone.
            var primaryConfig = new BLEScanConfig(primaryServiceFilter
            );
            ScanConfig = primaryConfig;
		}

        #endregion

        #region Public Methods
        /// <summary>
        /// Connect to the injected BGM device
        /// </summary>
        /// <param name="device">A BGM device that the manager is managing</param>
        public async override Task<bool> ConnectToServer(IBLEDevice device)
		{
            // Stays false when the device is already connected, so true means this call made the
            // connection.
            var success = false;

			// When a different device is passed in, the held device is disposed and the argument
			// is held in its place, so the connect below runs on the argument.
			if(_bgmDevice != device && _bgmDevice != null)
			{
                _bgmDevice.Dispose();
                BleDevice = device;
			}

			if(!_bgmDevice.IsConnected)
			{

                success = await _bgmDevice.Connect();
			}

            return success;
        }
        #endregion

        #region Private Methods

        protected override IBLEDevice CreateBleDevice(BluetoothPeripheralDiscoveredEventArgs peripheralDiscoveredEventArgs)
        {
            IBLEDevice bleDevice = null;

            if (peripheralDiscoveredEventArgs != null)
            {
                // Each discovered peripheral gets a fresh, empty document, and the manager's data
                // service is passed on for saving synced records.
                bleDevice = new BGMDevice(peripheralDiscoveredEventArgs.Peripheral,
                                          peripheralDiscoveredEventArgs.Data, new BGMDeviceDocument(), _bgmDataService);
            }

            return bleDevice;
        }

        /// <summary>
        /// Blacklisting is not used here: no address is ever blocked, and adding one returns false.
        /// </summary>
        public override bool ApplyDeviceBlacklistRules(string deviceAddress)
        {
            return false;
        }

        public override bool AddDeviceToBlackList(string address)
        {
            return false;
        }

        #endregion
    }
}
