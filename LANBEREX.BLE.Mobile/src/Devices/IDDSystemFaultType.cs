/*
 * Fault categories for the device, with Unknown as zero.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    public enum IDDSystemFaultType
    {
        Unknown = 0,
        System,
        Mechanical,
        Reservoir,
        Battery,
        Bolus,
        TBR
    }
}
