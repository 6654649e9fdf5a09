/*
 * Device lifecycle stages, from Unknown = 0 through Unpaired, Paired, Primed and
 * PrimedActiveBasal.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    public enum IDDFiniteState
    {
        Unknown = 0,
        Unpaired,
        Paired,
        Primed,
        PrimedActiveBasal
    }
}
