/*
 * A scripted peripheral for the BLE tests: writes succeed at once and are logged in order in
 * Writes, and Notify raises CharacteristicChanged as if the device had sent a value. The other
 * operations answer success immediately, and as its own factory it hands itself out as the
 * currently connected peripheral.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;

namespace Pelnoro.Tests.BLE
{
    /// <summary>
    /// The tests' peripheral: records every write and lets a test send notifications.
    /// </summary>
    class FakePeripheral : IBLEPeripheral, IBlePeripheralFactory
    {
        /// <summary>
        /// Holds the characteristic UUID and payload of each WriteCharacteristic in call order;
        /// tests read the single entry to check the request bytes.
        /// </summary>
        public readonly List<(Guid Uuid, byte[] Value)> Writes = new List<(Guid, byte[])>();

        public event EventHandler<OnCharacteristicChangedEventArgs> CharacteristicChanged;
        public event EventHandler<OnConnectionStateChangedEventArgs> ConnectionStateChanged;

        public string Identifier { get; set; } = "AA:BB:CC:00:11:22";
        /// <summary>
        /// The peripheral is Connected unless a test sets otherwise, as the reconnect test does.
        /// </summary>
        public PeripheralStatus CurrentStatus { get; set; } = PeripheralStatus.Connected;

        /// <summary>
        /// uuid must be a GUID string or Guid.Parse throws; the handlers run synchronously, so
        /// their effects are visible as soon as Notify returns.
        /// </summary>
        public void Notify(string uuid, params byte[] value)
        {
            CharacteristicChanged?.Invoke(this, new OnCharacteristicChangedEventArgs(this, Guid.Parse(uuid), value));
        }

        public IBLEPeripheral CreateCurrentlyConnectedPeripheral() => this;

        public Task<IBleEvent> WriteCharacteristic(Guid characteristicUuid, byte[] value, int timeoutMs)
        {
            Writes.Add((characteristicUuid, value));
            return Task.FromResult<IBleEvent>(new BleEvent(BleStatus.Success));
        }

        public Task<bool> Connect(int timeoutMs) => Task.FromResult(true);
        public Task<IBleEvent> Disconnect(bool isHardDisconnect) => Task.FromResult<IBleEvent>(new BleEvent(BleStatus.Success));
        public Task<IBleEvent> DiscoverServices(int timeoutMs) => Task.FromResult<IBleEvent>(new BleServiceDiscoveryEvent(BleStatus.Success, "None"));
        public List<IBLEService> GetServices() => new List<IBLEService>();
        public Task<IBleEvent> ReadCharacteristic(Guid characteristicUuid, int timeoutMs) => Task.FromResult<IBleEvent>(new BleReadEvent(BleStatus.Success));
        public Task<IBleEvent> ReadDescriptor(Guid descriptorUuid, int timeoutMs) => throw new NotSupportedException();
        /// <summary>
        /// When set, every RegisterForNotifications call returns a task faulted with this exception
        /// instead of success.
        /// </summary>
        public Exception RegistrationFailure;
        public Task<IBleEvent> RegisterForNotifications(Guid characteristicUuid, Guid descriptorUuid, bool requiresAck, int timeoutMs) =>
            RegistrationFailure != null ? Task.FromException<IBleEvent>(RegistrationFailure) : Task.FromResult<IBleEvent>(new BleEvent(BleStatus.Success));
        public Task<IBleEvent> DeregisterNotification(Guid characteristicUuid, Guid descriptorUuid, int timeoutMs) => Task.FromResult<IBleEvent>(new BleEvent(BleStatus.Success));
        public IBleEvent ReConnect() => new BleEvent(BleStatus.Success);
        public bool RequestConnectionPriority(ConnectionPriority connectionPriority) => true;
        public bool RequestMTU(int mtu) => true;
        /// <summary>
        /// Two peripherals are equal when their Identifiers match, and only then.
        /// </summary>
        public bool Equals(IBLEPeripheral other) => Identifier == other?.Identifier;
        public void Dispose() { }
    }
}
