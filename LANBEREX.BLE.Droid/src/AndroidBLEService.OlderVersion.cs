/*
 * Adapts an Android GATT service to IBLEService; the peripheral wraps each discovered service this
 * way, and GetCharacteristics returns a new list of new characteristic wrappers on every call.
 */
using Android.Bluetooth;
using LANBEREX.BLE.Mobile.Util;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Internal;
using System.Collections.Generic;

namespace LANBEREX.BLE.Droid
{
    public class AndroidBLEService : IBLEService
    {
        public AndroidBLEService(BluetoothGattService service)
        {
            NativeService = service;
        }

        public System.IntPtr Handle => NativeService.Handle;

        /// <summary>
        /// Converts the cast Java UUID with ToGuid, whereas the characteristic and descriptor
        /// wrappers parse the UUID's string form.
        /// </summary>
        public System.Guid UUID => ((Java.Util.UUID)NativeService.Uuid).ToGuid();

        public BluetoothGattService NativeService { get; }

        public List<IBLECharacteristic> GetCharacteristics()
        {
            BleLogger.Debug("", "", "", default);
            var characteristics = new List<IBLECharacteristic>();
            foreach (var item in NativeService.Characteristics)
            {
                var characteristic = new AndroidBLECharacteristic(item);
                characteristics.Add(characteristic);
            }
            return characteristics;
        }
    }
}
