using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core.Dispatch;
using LANBEREX.BLE.Mobile.Core.Interfaces;

namespace LANBEREX.BLE.Mobile.Core
{
    // ReSharper disable once InconsistentNaming
    public interface IBLEDeviceManager
    {
        /// <summary>
        /// When Reconnect is called by the parent container, this is the returned String to compare with.
        /// </summary>
        string ReconnectIdentifier { get; set; }

        /// <summary>
        /// When Disconnect is called by the parent container, this is the returned String to compare with.
        /// </summary>
        string DisconnectIdentifier { get; set; }

        /// <summary>
        /// Determines if an attempt to reconnect is currently underway. This limits reconnect to one request at a time. This variable stops the reconnect task, which is called every 500ms indefinetly
        /// until device is connected or reconnect is cancelled.
        /// </summary>
        bool IsReconnecting { get; }

        /// <summary>
        /// Determine if device manager should call autoconnect directly on the peripheral object to let the OS handle reconnect
        /// </summary>
        bool UseAutoConnect { get; set; }

        /// <summary>
        /// Determines if device is paired via Settings. This is different from our BondStatus, that is used to determine if the device is bonded during the pairing process.
        /// </summary>
        bool IsPaired { get; }

        /// <summary>
        /// Raised when a reconnect attempt succeeds.
        /// </summary>
        event System.EventHandler<ConnectionEventArgs> ReconnectedEvent;

        /// <summary>
        /// Carries BLE errors from the manager to its subscribers.
        /// </summary>
        event System.EventHandler<BLEException> OnBleManagerErrorEvent;

        /// <summary>
        /// Event when the enabled state of the device changes.  If false, all connected devices are disconnected.
        /// </summary>
        event System.EventHandler<bool> RadioStatusEvent;

        /// <summary>
        /// Starts reconnecting to the peripheral with this identifier. Only one reconnect runs at a
        /// time, as IsReconnecting shows.
        /// </summary>
        void BeginReconnect(string identifier);

        /// <summary>
        /// Stops the reconnect loop that BeginReconnect started.
        /// </summary>
        void CancelReconnect();

        /// <summary>
        /// Decides whether a reconnect should start now.
        /// </summary>
        void CheckReconnect();

        /// <summary>
        /// Connects to the given device and reports whether the connection succeeded.
        /// </summary>
        System.Threading.Tasks.Task<bool> ConnectToServer(IBLEDevice device);

        /// <summary>
        /// When called with null, the manager chooses which device to disconnect.
        /// </summary>
        void DisconnectFromServer(IBLEDevice device = null);

        /// <summary>
        /// Triggers the device to save it's document to cbl.
        /// </summary>
        System.Threading.Tasks.Task<bool> FinalizeConnection();

        /// <summary>
        /// Returns Unknown when the bond state cannot be read.
        /// </summary>
        BLEPairedType IsBonded(IBLEDevice device);

        /// <summary>
        /// When the radio turns off, every connected device is disconnected, as described for
        /// RadioStatusEvent.
        /// </summary>
        void OnBluetoothEnabledStateChangedEvent(object sender, BluetoothEnabledStateArgs e);

        void OnBluetoothScanningStateChangedEvent(object sender, BluetoothScanningStateArgs e);

        /// <summary>
        /// The central entry point for connection failures, with the device they concern.
        /// </summary>
        void OnConnectionError(BLEException e, IBLEDevice device);

        void OnPeripheralReconnected(object sender, BluetoothPeripheralReconnectedEventArgs e);

        /// <summary>
        /// Forwards OS bond changes, which are used to track pairing progress.
        /// </summary>
        void OnDeviceBondeStateChangedEvent(object sender, DeviceBondStateChangedEventArgs e);

        /// <summary>
        /// Pairs with the device and returns the resulting bond state.
        /// </summary>
        System.Threading.Tasks.Task<BLEPairedType> Pair(IBLEDevice device);

        /// <summary>
        /// Starts a scan and returns the devices known so far.
        /// </summary>
        List<IBLEDevice> ScanForDevices();

        void StopScanningForDevices();

        /// <summary>
        /// Reports whether the address passes the blacklist rules.
        /// </summary>
        bool ApplyDeviceBlacklistRules(string deviceAddress);
        
        /// <summary>
        /// Adds the address to the blacklist that ApplyDeviceBlacklistRules checks.
        /// </summary>
        bool AddDeviceToBlackList(string deviceAddress);

        /// <summary>
        /// Removes the OS-level bond for the current device.
        /// </summary>
        System.Threading.Tasks.Task<bool> RemoveBond();
        
        /// <summary>
        /// Device manager class includes power mode change listener - this behaviour will differ across platforms 
        /// </summary>
        System.Threading.Tasks.Task AddPowerModeChangeListener();

        /// <summary>
        /// Reacts to a change in the platform power mode.
        /// </summary>
        System.Threading.Tasks.Task<bool> PowerModeChange();
    }
}
