using System;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Resolves UUIDs to discovered objects, so it can only be used after service discovery.
    /// </summary>
    public interface IServicesStore
    {
        /// <summary>
        /// After services are discovered, look them up using a 128-bit uuid for the characteristic
        /// </summary>
        IBLECharacteristic FindCharacteristic(Guid uuid);

        /// <summary>
        /// After services are discovered, look them up using a 128-bit uuid for the descriptor
        /// </summary>
        IBLEDescriptor FindDescriptor(Guid characteristicUuid, Guid descriptorUuid);
    }
}
