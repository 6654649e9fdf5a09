/*
 * Adapts an Android GATT descriptor to IBLEDescriptor; the peripheral casts NativeDescriptor back
 * to BluetoothGattDescriptor to write the notification enable or disable value.
 */
using System;
using Android.Bluetooth;
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Util;

namespace LANBEREX.BLE.Droid
{
    public class AndroidBLEDescriptor : IBLEDescriptor
    {
        public AndroidBLEDescriptor(BluetoothGattDescriptor descriptor)
        {
            NativeDescriptor = descriptor;
        }

        public IntPtr Handle => NativeDescriptor.Handle;

        public Guid Uuid => GuidParser.Parse(NativeDescriptor.Uuid.ToString());

        public BluetoothGattDescriptor NativeDescriptor { get; }

        object IBLEDescriptor.NativeDescriptor => NativeDescriptor;
    }
}
