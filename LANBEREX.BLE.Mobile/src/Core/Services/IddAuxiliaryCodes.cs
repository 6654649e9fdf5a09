using System;

using LANBEREX.BLE.Mobile.Internal;
using LANBEREX.BLE.Mobile.Logging;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class IddAuxiliaryCodes
    {
        public IddAuxiliaryCodes()
        { }

        /// <summary>
        /// Codes carried in the first auxiliary info word of an annunciation; values run in order
        /// from 0, so inserting a member shifts every later code.
        /// </summary>
        public enum AxuInfoOne : ushort
        {
            /// <summary>
            /// auxInfo does not contain valid values
            /// </summary>
            None = 0,
            /// <summary>
            /// The pump has detected an HRE over delivery. (HRE exceeds configured upper bolus limit.)
            /// </summary>
            HreOverDelivery,
            /// <summary>
            /// The pump has detected an LRE over delivery. (LRE exceeds the HRE minus some small delta.)
            /// </summary>
            LreOverDelivery,
            /// <summary>
            /// The pump has detected an encoder stall error. 
            /// The drive mechanism is not moving as expected. 
            /// The dose does not have the expected granularity. 
            /// The drive mechanism has jammed while trying to deliver insulin.
            /// </summary>
            EncoderGeneral,
            /// <summary>
            /// The pump has detected an error that does not compromise the correct operation of the safety mcu(e.g., safety clamp voltage out of range for too long, 
            /// or HRE step count exceeded, open loop step count exceeded, LRE cycle count exceeded, different between LRE cycle count  and expecteds tep count greater than consent val
            /// </summary>
            InsulinDelivery,
            /// <summary>
            /// Attempt to turn PCB motor off but wasn't off
            /// </summary>
            PcbMotorOff,
            /// <summary>
            /// Attempt to turn PCB motor on but wasn't on
            /// </summary>
            PcbMotorOn,
            /// <summary>
            /// Motor short detected in main MCU
            /// </summary>
            PcbMotorShort,
            /// <summary>
            /// Main MCU did not respond to a STOP command or Heartbeat from Safety MCU, stop Heartbeat
            /// </summary>
            MainMcuNoResponse,
            /// <summary>
            /// Safety MCU Heartbeat timeout, Fault Condition Required a Safety MCU Reset
            /// </summary>
            SafetyMcuNoResponse,
            /// <summary>
            /// Main and Safety speed mismatch
            /// </summary>
            SpeedMismatch,
            /// <summary>
            /// Pump turns on when it should be off
            /// </summary>
            HreUnexpected,
            /// <summary>
            /// LRE comparison faults
            /// </summary>
            LreUnexpected,
            /// <summary>
            /// FET short detected
            /// </summary>
            SafetyFetShort,
            /// <summary>
            /// Main MCU is in a restart loop
            /// </summary>
            MainMcuShutdown,
            /// <summary>
            /// Safety MCU is in a restart loop
            /// </summary>
            SafetyMcuShutdown,
            /// <summary>
            /// Main MCU Reset
            /// </summary>
            MainMcuReset,
            /// <summary>
            /// Safety MCU Reset
            /// </summary>
            SafetyMcuReset,
            /// <summary>
            /// Invalid dose signal detected
            /// </summary>
            Signal,
            /// <summary>
            /// Safety MCU general fault Indicates an abnormal condition has been detected by the Safety
            /// MCU (e.g., NOW in safety general)
            /// </summary>
            SafetyGeneral,
            /// <summary>
            /// FET open detected
            /// </summary>
            SafetyFetOpen,
            /// <summary>
            /// Heartbeat Errors
            /// </summary>
            HbErrors,
            /// <summary>
            /// Heartbeat Parse
            /// Invalid Characters detected in the Heartbeat
            /// </summary>
            HbBadParse,
            /// <summary>
            /// A pump tab has been removed without the termination of insulin delivery via Insulin Delivery Stopped
            /// Characteristic. This could be a result of lifting on a cradle tab with the Pump inserted in the
            /// cradle, or a tab force sufficient such that mechanical failure occurs.
            /// </summary>
            PrematureTabRemoval,
            /// <summary>
            /// Fill Detect Timeout: filling took too long
            /// </summary>
            FillDetectTimeout = 24,
            /// <summary>
            /// Log Full: log is full
            /// </summary>
            LogFull = 25,
            /// <summary>
            /// Power Supply Error: recoverable at cradle power
            /// </summary>
            PsError = 26,
            /// <summary>
            /// Fill Detect Minimum: not enough activity seen during minimum detect window
            /// </summary>
            FillDetectMin = 27,
            /// <summary>
            /// Enum Count
            /// </summary>
            EnumCount = 28
        }
    }
}
