/*
 * Platform-side peripheral contract. Operations take discovered IBLECharacteristic and
 * IBLEDescriptor objects rather than UUIDs, and each asynchronous call returns an IBleEvent with
 * status and GATT details. Disconnect defaults to a hard disconnect.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core
{
    public interface INativeBLEPeripheral : IDisposable
    {
        event EventHandler<OnNativeCharacteristicChangedEventArgs> CharacteristicChanged;

        event EventHandler<OnConnectionStateChangedEventArgs> ConnectionStateChanged;

        PeripheralStatus CurrentStatus { get; }

        string Identifier { get; }
        
        Task<IBleEvent> Connect(int timeoutMs);
        
        Task<IBleEvent> Disconnect(bool isHardDisconnect = true);
        
        Task<IBleEvent> DiscoverServices(int timeoutMs);
        
        List<IBLEService> GetServices();
        
        /// <summary>
        /// IServicesStore.FindCharacteristic and FindDescriptor return the object types taken by
        /// this method and the notification methods below.
        /// </summary>
        Task<IBleEvent> WriteCharacteristic(IBLECharacteristic characteristic, byte[] value, int timeoutMs);
        
        Task<IBleEvent> ReadCharacteristic(IBLECharacteristic characteristic, int timeoutMs);
        
        Task<IBleEvent> RegisterForNotifications(IBLECharacteristic characteristic, IBLEDescriptor descriptor, bool requiresAck, int timeoutMs);
        
        Task<IBleEvent> DeregisterNotification(IBLECharacteristic characteristic, IBLEDescriptor descriptor, int timeoutMs);
        
        /// <summary>
        /// Unlike the other operations this runs synchronously and returns its IBleEvent directly
        /// rather than a Task.
        /// </summary>
        IBleEvent AutoReconnect();

        //API on your smart-device to request the specific connection priority
        bool RequestConnectionPriority(ConnectionPriority connectionPriority);
        
        //API on your smart-device to request the specific MTU value
        bool RequestMTU(int mtu);
    }
}
