/*
 * Byte codes for the device's operational state, from Null = 0x00 and Undetermined through Ready,
 * BolusRunning and Halted.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDOperationalState : byte {
        Null = 0x00, 
        Undetermined = 0x0F, 
        Off = 0x33,
        Standby = 0x3C,
        Preparing = 0x55,
        Priming = 0x5A,
        Waiting = 0x66,
        Ready = 0X96,
        BolusRunning = 0xA5,
        Halted = 0xAA
    }
}
