using System;
using LANBEREX.BLE.Mobile.Core;

namespace LANBEREX.BLE.Mobile.Devices.BGM
{
    /// <summary>
    /// A blood glucose meter: reads the meter's stored records through its record access control
    /// point and reports when a sync is done.
    /// </summary>
    public interface IBGMDevice : IBLEDevice
    {
        event EventHandler<SynchronizationCompletedEventArgs> SynchronizationCompleted;

        bool ReadRecordsGreaterThanOrEqual(UInt16 recordNumber);

        bool ReadRecordsCreatedAfterUserFacingDateTime(DateTime date);
    }
}
