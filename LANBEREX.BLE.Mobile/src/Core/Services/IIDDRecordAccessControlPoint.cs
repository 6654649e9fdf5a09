/*
 * Contract for requesting stored records after a given user-facing time and receiving the replies
 * as bytes.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public interface IIDDRecordAccessControlPoint
    {
        void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data);

        bool ReadRecordsCreatedAfterUserFacingDateTime(DateTime date);
    }
}
