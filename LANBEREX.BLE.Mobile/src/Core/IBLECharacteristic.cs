using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// A platform-neutral characteristic that wraps a native characteristic object.
    /// </summary>
    public interface IBLECharacteristic
    {
        /// <summary>
        /// The 128-bit UUID for this <see cref="IBLECharacteristic"/>
        /// </summary>
        Guid UUID { get; }
        /// <summary>
        /// A list of associated <see cref="IBLEDescriptor"/>
        /// </summary>
        List<IBLEDescriptor> Descriptors { get; }
        /// <summary>
        /// The platform's own characteristic instance. Casting it is up to the platform layer.
        /// </summary>
        object NativeCharacteristic { get; }
        bool IsOptional { get; }

        /// <summary>
        /// These flags determine which characteristics get subscribed to, and whether updates need
        /// acknowledgement.
        /// </summary>
        bool IsEnablePeriodicUpdates { get; }

        bool IsEnableAckPeriodicUpdates { get; }
    }
}
