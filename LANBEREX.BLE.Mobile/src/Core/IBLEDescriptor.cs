using System;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// A platform-neutral wrapper around a native GATT descriptor.
    /// </summary>
    public interface IBLEDescriptor
    {
        /// <summary>
        /// An instance of vendor or native (Android or Windows/.NET) BluetoothGattDescriptor
        /// </summary>
        object NativeDescriptor { get; }
        /// <summary>
        /// Used together with the characteristic UUID to look up this descriptor.
        /// </summary>
        Guid Uuid { get; }
    }
}
