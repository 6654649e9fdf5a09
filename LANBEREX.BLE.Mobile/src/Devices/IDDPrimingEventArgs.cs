/*
 * Priming event data; adds nothing beyond the inherited controller action.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDPrimingEventArgs : IDDEventArgsBase
    {
    }
}
