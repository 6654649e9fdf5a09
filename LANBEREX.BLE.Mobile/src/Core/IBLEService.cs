using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// A discovered GATT service and its characteristics.
    /// </summary>
    public interface IBLEService
    {
        /// <summary>
        /// The 128-bit UUID that represents this IBLEService
        /// </summary>
        Guid UUID { get; }
        /// <summary>
        /// A list of vendor specific IBLECharacteristic objects
        /// </summary>
        IList<IBLECharacteristic> Characteristics { get; }
    }
}
