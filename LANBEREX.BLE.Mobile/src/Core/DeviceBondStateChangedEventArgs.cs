/*
 * Event data describing a bond status change through its previous and current values.
 */
using LANBEREX.BLE.Mobile.Core.Enums;
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class DeviceBondStateChangedEventArgs : EventArgs
    {
        public BondStatus PreviousBondStatus;
        public BondStatus CurrentBondStatus;
    }
}
