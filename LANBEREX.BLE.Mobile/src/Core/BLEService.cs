/*
 * Describes one service by its UUID and its characteristics. The list stays null when the service
 * is built from the UUID alone, and the first AddCharacteristic call creates it.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BLEService : IBLEService
    {
        public Guid UUID { get; }

        public IList<IBLECharacteristic> Characteristics { get; set; }

        public bool IsOptional { get; set; }

        public BLEService(Guid uuid, IList<IBLECharacteristic> characteristics)
        {
            UUID = uuid;
            // Copies the entries into a new list, so later changes to the caller's list do not
            // reach this service. A null argument makes the List constructor throw.
            Characteristics = new List<IBLECharacteristic>(characteristics);
        }

        public BLEService(Guid uuid)
        {
            UUID = uuid;
        }

        public void AddCharacteristic(BLECharacteristic characteristic)
        {
            if (Characteristics == null)
            {
                Characteristics = new List<IBLECharacteristic>();
            }

            // Contains uses the characteristic's equality, so an entry equal to one already in the
            // list is not added again.
            if (!Characteristics.Contains(characteristic))
            {
                Characteristics.Add(characteristic);
            }
        }

        public BLEService Copy()
        {
            // The copy gets a new list but shares the same characteristic objects; a null
            // Characteristics stays null in the copy.
            return Characteristics == null ? new BLEService(UUID) : new BLEService(UUID, Characteristics);
        }
    }
}
