/*
 * Adapter-level Bluetooth control. It scans with a BLEScanConfig and enables the required
 * services. It reports bond, radio, scanning, discovery and reconnection changes through events.
 * It can also query pairing, cancel reconnects and remove a bond natively.
 */
using System;
using System.Threading.Tasks;


namespace LANBEREX.BLE.Mobile.Core
{
    public interface IBluetoothManager : IDisposable
    {
        event EventHandler<DeviceBondStateChangedEventArgs> DeviceBondingStateChangedEvent;

        event EventHandler<BluetoothEnabledStateArgs> EnabledStateChangedEvent;

        event EventHandler<BluetoothScanningStateArgs> ScanningStateChangedEvent;

        event EventHandler<BluetoothPeripheralDiscoveredEventArgs> PeripheralDiscoveredEvent;
        
        event EventHandler<BluetoothPeripheralReconnectedEventArgs> PeripheralReconnectedEvent;
        
        event EventHandler EnableServicesExecutedEvent;
        
        BLEScanConfig ScanConfig { get; }

        void BeginScan(BLEScanConfig config);

        void StopScan();

        bool IsBTAdapterEnabled { get; }

        bool IsScanning { get; }

        Task<bool> EnableServices();

        void ShowSystemSettings();

        /// <summary>
        /// Returns a BLEPairedType rather than a bool, so callers must handle Unknown as well as
        /// Paired and NotPaired.
        /// </summary>
        BLEPairedType IsPaired(string identifier);

        void CancelReconnect(string identifier);

        void Rescan();

        Task<bool> NativeRemoveBond(IBLEDevice device);
    }
}
