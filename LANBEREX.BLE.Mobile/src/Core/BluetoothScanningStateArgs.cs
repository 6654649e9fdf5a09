/*
 * Event data with the scanning state and an Error that stays null unless set.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BluetoothScanningStateArgs : EventArgs
    {
        public bool Scanning;
        public BLEException Error;
    }
}
