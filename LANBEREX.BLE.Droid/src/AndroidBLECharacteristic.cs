/*
 * Adapts an Android GATT characteristic to IBLECharacteristic, exposing its handle and UUID and
 * wrapping its descriptors. Descriptors calls GetDescriptors on each access, so every read builds
 * a new list of new AndroidBLEDescriptor objects, and the three bool properties are plain state
 * that this class never reads.
 */
using System;
using Android.Bluetooth;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Util;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Droid
{
    public class AndroidBLECharacteristic : IBLECharacteristic
    {
        public AndroidBLECharacteristic(BluetoothGattCharacteristic characteristic)
        {
            NativeCharacteristic = characteristic;
        }

        public IntPtr Handle => NativeCharacteristic.Handle;

        public Guid UUID => GuidParser.Parse(NativeCharacteristic.Uuid.ToString());

        public BluetoothGattCharacteristic NativeCharacteristic { get; }

        /// <summary>
        /// Lets callers holding only the interface cast back to BluetoothGattCharacteristic, as the
        /// peripheral does before reads, writes and notification changes.
        /// </summary>
        object IBLECharacteristic.NativeCharacteristic => NativeCharacteristic;

        public List<IBLEDescriptor> Descriptors => GetDescriptors();

        public bool IsOptional { get; set; }

        public bool IsEnablePeriodicUpdates { get; set; }

        public bool IsEnableAckPeriodicUpdates { get; set; }

        public List<IBLEDescriptor> GetDescriptors()
        {
            BleLogger.Debug("", "", "", default);
            var descriptors = new List<IBLEDescriptor>();
            foreach (var item in NativeCharacteristic.Descriptors)
            {
                var descriptor = new AndroidBLEDescriptor(item);
                descriptors.Add(descriptor);
            }
            return descriptors;
        }
    }
}
