/*
 * Wraps an Android GATT service as an IBLEService: the constructor parses the service UUID and
 * builds, once, a list of BLECharacteristic wrappers, each holding its own parsed descriptors.
 * GetCharacteristics does not reuse that list; it wraps the native characteristics again as
 * AndroidBLECharacteristic objects on every call.
 */
using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Util;

namespace LANBEREX.BLE.Droid
{
    public class AndroidBLEService : IBLEService
    {
        Android.Bluetooth.BluetoothGattService _nativeService;

        public Guid UUID { get; }

        public IList<IBLECharacteristic> Characteristics { get; }

        public IntPtr Handle => _nativeService.Handle;

        public Android.Bluetooth.BluetoothGattService NativeService => _nativeService;

        public AndroidBLEService(Android.Bluetooth.BluetoothGattService service)
        {
            _nativeService = service;

            // The native UUID is turned into a Guid by parsing its string form with GuidParser,
            // the same way characteristic and descriptor UUIDs are parsed below.
            UUID = GuidParser.Parse(_nativeService.Uuid.ToString());

            Characteristics = new List<IBLECharacteristic>();

            // Characteristics is filled only here, so it reflects the native service as it was at
            // construction.
            foreach (var c in service.Characteristics)
            {
                var ch_uuid = GuidParser.Parse(c.Uuid.ToString());
                var descriptors = new List<IBLEDescriptor>();

                foreach (var d in c.Descriptors)
                {
                    var d_uuid = GuidParser.Parse(d.Uuid.ToString());
                    descriptors.Add(new BLEDescriptor(d_uuid, d));
                }
                Characteristics.Add(new BLECharacteristic(ch_uuid, c, descriptors));
            }
        }

        public List<IBLECharacteristic> GetCharacteristics()
        {
            var characteristics = new List<IBLECharacteristic>();
            // Reads the native service on each call, so every call returns a new list of new
            // wrapper objects.
            foreach (var item in _nativeService.Characteristics)
            {
                var characteristic = new AndroidBLECharacteristic(item);
                characteristics.Add(characteristic);
            }
            return characteristics;
        }
    }
}
