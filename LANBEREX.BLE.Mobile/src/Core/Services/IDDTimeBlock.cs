/*
 * Holds a time block's duration, rate and active flag, which only derived classes can set.
 */
using System;
using LANBEREX.BLE.Mobile.Internal;


namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IDDTimeBlock
    {
        public UInt16 Duration { get; protected set; }

        public UInt16 Rate { get; protected set; }

        public bool IsActive { get; protected set; }
    }
}
