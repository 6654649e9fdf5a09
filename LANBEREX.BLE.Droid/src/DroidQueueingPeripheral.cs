/*
 * Wraps a DroidBluetoothPeripheral so that connect, service discovery, reads, writes and
 * notification (de)registration all pass through Enqueue into one BLEQueue per wrapper. Events,
 * status, identifier, GetServices, AutoReconnect, connection priority, MTU and Disconnect go
 * straight to the native peripheral. Each queued call hands the same timeoutMs both to the native
 * operation and to the queue. Dispose tears down the queue first and the native peripheral after
 * it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Internal;
using Microsoft.Extensions.Logging.Abstractions;

namespace LANBEREX.BLE.Droid
{
    /// <summary>
    /// Hands the GATT operations of a peripheral to the native peripheral one at a time, each
    /// within its timeout: Android runs one GATT operation per connection, and the native
    /// peripheral keeps one pending request of each kind. Disconnect is not queued.
    /// </summary>
    public class DroidQueueingPeripheral : INativeBLEPeripheral
    {
        private readonly DroidBluetoothPeripheral _peripheral;
        /// <summary>
        /// Owned by this wrapper alone, so operations are ordered per peripheral and not across
        /// peripherals; when BleLogger.L is null the queue logs to NullLogger.
        /// </summary>
        private readonly IBLEQueue _queue = new BLEQueue(BleLogger.L ?? NullLogger.Instance);

        public DroidQueueingPeripheral(DroidBluetoothPeripheral peripheral)
        {
            _peripheral = peripheral;
        }

        /// <summary>
        /// Subscriptions are forwarded, so handlers attach to the native peripheral itself and
        /// events are raised by it, not by this wrapper.
        /// </summary>
        public event EventHandler<OnNativeCharacteristicChangedEventArgs> CharacteristicChanged
        {
            add { _peripheral.CharacteristicChanged += value; }
            remove { _peripheral.CharacteristicChanged -= value; }
        }

        public event EventHandler<OnConnectionStateChangedEventArgs> ConnectionStateChanged
        {
            add { _peripheral.ConnectionStateChanged += value; }
            remove { _peripheral.ConnectionStateChanged -= value; }
        }

        public PeripheralStatus CurrentStatus => _peripheral.CurrentStatus;

        public string Identifier => _peripheral.Identifier;

        /// <summary>
        /// timeoutMs bounds the native connect and, separately, the time the queue allows the
        /// queued step.
        /// </summary>
        public Task<IBleEvent> Connect(int timeoutMs) => Enqueue(() => _peripheral.Connect(timeoutMs), timeoutMs);

        /// <summary>
        /// Disconnect calls the native peripheral directly and does not wait behind queued
        /// operations.
        /// </summary>
        public Task<IBleEvent> Disconnect(bool isHardDisconnect = true) => _peripheral.Disconnect(isHardDisconnect);

        public Task<IBleEvent> DiscoverServices(int timeoutMs) => Enqueue(() => _peripheral.DiscoverServices(timeoutMs), timeoutMs);

        public List<IBLEService> GetServices() => _peripheral.GetServices();

        public Task<IBleEvent> WriteCharacteristic(IBLECharacteristic characteristic, byte[] value, int timeoutMs) =>
            Enqueue(() => _peripheral.WriteCharacteristic(characteristic, value, timeoutMs), timeoutMs);

        public Task<IBleEvent> ReadCharacteristic(IBLECharacteristic characteristic, int timeoutMs) =>
            Enqueue(() => _peripheral.ReadCharacteristic(characteristic, timeoutMs), timeoutMs);

        public Task<IBleEvent> RegisterForNotifications(IBLECharacteristic characteristic, IBLEDescriptor descriptor, bool requiresAck, int timeoutMs) =>
            Enqueue(() => _peripheral.RegisterForNotifications(characteristic, descriptor, requiresAck, timeoutMs), timeoutMs);

        public Task<IBleEvent> DeregisterNotification(IBLECharacteristic characteristic, IBLEDescriptor descriptor, int timeoutMs) =>
            Enqueue(() => _peripheral.DeregisterNotification(characteristic, descriptor, timeoutMs), timeoutMs);

        public IBleEvent AutoReconnect() => _peripheral.AutoReconnect();

        /// <summary>
        /// Connection priority and MTU requests are also sent directly, outside the queue, and
        /// return the native call's bool.
        /// </summary>
        public bool RequestConnectionPriority(ConnectionPriority connectionPriority) => _peripheral.RequestConnectionPriority(connectionPriority);

        public bool RequestMTU(int mtu) => _peripheral.RequestMTU(mtu);

        /// <summary>
        /// Runs the operation when the ones before it have finished; a TimeoutException is thrown
        /// when it does not finish within timeoutMs.
        /// </summary>
        private async Task<IBleEvent> Enqueue(Func<Task<IBleEvent>> operation, int timeoutMs)
        {
            IBleEvent result = null;
            // The scheduled action blocks on the operation's task, so it ends only once the native
            // operation has completed; the result is captured in the local, which stays null
            // unless that assignment ran.
            await _queue.Schedule(() => result = operation().GetAwaiter().GetResult(), timeoutMs);
            return result;
        }

        public void Dispose()
        {
            // The queue is disposed before the peripheral it feeds.
            _queue.Dispose();
            _peripheral.Dispose();
        }
    }
}
