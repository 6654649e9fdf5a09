using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// A platform-neutral peripheral that addresses characteristics by UUID. Equality is what lets
    /// a device recognise its own peripheral.
    /// </summary>
    public interface IBLEPeripheral : IEquatable<IBLEPeripheral>, IDisposable
    {
        /// <summary>
        /// Raised for each notification or indication that arrives from a subscribed
        /// characteristic.
        /// </summary>
        event EventHandler<OnCharacteristicChangedEventArgs> CharacteristicChanged;
        event EventHandler<OnConnectionStateChangedEventArgs> ConnectionStateChanged;
        
        string Identifier { get; }
        /// <summary>
        /// The connection state as currently known.
        /// </summary>
        PeripheralStatus CurrentStatus { get; }

        /// <summary>
        /// The result reports whether the connection was made within timeoutMs.
        /// </summary>
        Task<bool> Connect(int timeoutMs);

        /// <summary>
        /// Disconnect the peripheral from this machine.
        /// </summary>
        Task<IBleEvent> Disconnect(bool isHardDisconnect);

        /// <summary>
        /// Other calls that look up characteristics need discovery to have finished first.
        /// </summary>
        Task<IBleEvent> DiscoverServices(int timeoutMs);

        /// <summary>
        /// Returns a list of vendor-specific IBLEService objects
        /// </summary>
        List<IBLEService> GetServices();

        /// <summary>
        /// Reads the associated characteristic from the service that this Peripheral represents
        /// </summary>
        Task<IBleEvent> ReadCharacteristic(Guid characteristicUuid, int timeoutMs);

        /// <summary>
        /// Reads the associated descriptor
        /// </summary>
        Task<IBleEvent> ReadDescriptor(Guid descriptorUuid, int timeoutMs);

        /// <summary>
        /// The result carries a BleStatus and, where one applies, a GATT status.
        /// </summary>
        Task<IBleEvent> WriteCharacteristic(Guid characteristicUuid, byte[] value, int timeoutMs);

        /// <summary>
        /// Manually registers for a Notify or Indicate event
        /// </summary>
        Task<IBleEvent> RegisterForNotifications(Guid characteristicUuid, Guid descriptorUuid, bool requiresAck, int timeoutMs);

        /// <summary>
        /// Stops the listener for a Notify or Indicate registration
        /// </summary>
        Task<IBleEvent> DeregisterNotification(Guid characteristicUuid, Guid descriptorUuid, int timeoutMs);

        //Calls OS specific reconnect to AutoConnect Directly 
        IBleEvent ReConnect();

        //API on your smart-device to request the specific connection priority
        bool RequestConnectionPriority(ConnectionPriority connectionPriority);
        
        //API on your smart-device to request the specific MTU value
        bool RequestMTU(int mtu);
    }
}
