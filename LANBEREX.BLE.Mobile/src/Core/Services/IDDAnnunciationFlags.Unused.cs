/*
 * Byte-sized annunciation flag values, numbered consecutively from AnnunciationPresent = 0x00 to
 * AuxInfo5Present = 0x05.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
    public enum IDDAnnunciationFlags : byte
    {
        AnnunciationPresent = 0x00,
        AuxInfo1Present = 0x01,
        AuxInfo2Present = 0x02,
        AuxInfo3Present = 0x03,
        AuxInfo4Present = 0x04,
        AuxInfo5Present = 0x05
    }
}
