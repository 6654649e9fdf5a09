/*
 * Reads the device time, and sets it with a call that returns a status.
 */
using System;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDDateTimeController
    {
        DateTimeOffset GetCurrentTime();
        IDDControllerStatus SetCurrentTime(DateTimeOffset dateTime);
    }
}
