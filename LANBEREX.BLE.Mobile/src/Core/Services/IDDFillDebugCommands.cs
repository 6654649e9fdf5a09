/*
 * Three 16-bit debug command codes: occlusion, expiring and expired.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDFillDebugCommands : ushort
    {
        GenerateOcclusion = 0xFFDD,
        Expiring = 0xFFCC,
        Expired = 0xFFBB
    }
}
