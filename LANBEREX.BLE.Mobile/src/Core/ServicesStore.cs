/*
 * Looks up characteristics and descriptors by UUID in the services the native peripheral reports,
 * asking for them again on each lookup. Missing lookups end two ways: null when the peripheral has
 * no services, and an exception when services exist but the UUID does not match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core
{
    public class ServicesStore : IServicesStore
    {
        private readonly INativeBLEPeripheral _nativeBLEPeripheral;
        public ServicesStore(INativeBLEPeripheral nativeBLEPeripheral)
        {
            _nativeBLEPeripheral = nativeBLEPeripheral;
        }

        /// <summary>
        /// Returns null only when FindCharacteristic returns null, which happens when the
        /// peripheral has no services. If the characteristic exists but none of its descriptors
        /// matches, this throws.
        /// </summary>
        public IBLEDescriptor FindDescriptor(Guid characteristicUuid, Guid descriptorUuid)
        {
            IBLECharacteristic characteristic = FindCharacteristic(characteristicUuid);
            if (characteristic == null)
            {
                return null;
            }

            foreach (IBLEDescriptor item in characteristic.Descriptors)
            {
                if (item.Uuid.Equals(descriptorUuid))
                {
                    return item;
                }
            }

            throw new Exception($"Could not find descriptor with uuid: {descriptorUuid} for characteristic: {characteristic}");
        }

        public IBLECharacteristic FindCharacteristic(Guid uuid)
        {
            List<IBLEService> services = null;

            try
            {
                services = _nativeBLEPeripheral.GetServices();
            }
            catch (Exception ex)
            {
                // Logs the failure, filling the class-name placeholder with ToString(), and then
                // rethrows the original exception so callers still see it.
                BleLogger.Error(Logging.Errors.Services.GetStoredServicesFailure,
                        new Dictionary<string, string>()
                        {
                        { "{this class name}", ToString() }
                        },
                        ex);
                throw;
            }

            // A null or empty list returns null instead of throwing, so callers cannot tell "no
            // services yet" apart by exception.
            if (services is null || !services.Any())
            {
                return null;
            }

            // Services and characteristics are searched in the order the peripheral returns them,
            // and the first UUID match wins.
            foreach (IBLEService service in services)
            {
                foreach (IBLECharacteristic characteristic in service.Characteristics)
                {
                    if (characteristic.UUID.Equals(uuid))
                    {
                        return characteristic;
                    }
                }
            }

            throw new Exception($"Could not find characteristic with uuid: {uuid}");
        }
    }
}
