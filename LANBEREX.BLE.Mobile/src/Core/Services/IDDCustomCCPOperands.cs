/*
 * Byte operand codes for four custom command control point actions.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDCustomCCPOperands : byte
    {
        SnoozeAlarmSound = 0x0F,
        DeactivateDevice = 0x33,
        AcknowledgeAlarm = 0x3C,
        ReadVersionString = 0x55
    }
}
