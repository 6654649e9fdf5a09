/*
 * Pairs a raw payload with the Guid of the characteristic it arrived on; only the Guid can be
 * reassigned after construction.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Dispatch
{
    public class CharacteristicChangedCallback
    {
        public Guid CharacteristicId { get; set; }

        public byte[] Data { get; }

        public CharacteristicChangedCallback(byte[] data, Guid characteristicId)
        {
            CharacteristicId = characteristicId;
            Data = data;
        }
    }
}
