/*
 * Per-device connection settings: an MTU payload size and several integer timeouts. Flags mark
 * broadcast-only devices and say whether bonding and notify/indicate registration are required.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public interface IBLEDeviceParameters
    {
        int PayloadMTUPacketSize { get; set; }
        int ServiceDiscoveryTimeout { get; set; }
        
        int ConnectTimeout { get; set; }
        
        int PairingRequestTimeout{ get; set; }
        
        int NotifyIndicateTimeout{ get; set; }
        
        int CommandResponseTimeout{ get; set; }
        
        bool IsBroadcastOnly{ get; set; }
        
        bool RequiresBonding{ get; set; }
        
        bool RequiresNotifyIndicate{ get; set; }
        
        int OperationResponsetime { get; set; }
    }
}
