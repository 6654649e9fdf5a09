/*
 * Holds connection and timing settings for one BLE device, each starting from a constant default
 * and settable afterwards. The timeouts default to 15000 for service discovery, 30000 for connect
 * and pairing, 2000 for notify/indicate, and 5000 for command and operation responses. The payload
 * size starts at 23, and bonding is required by default.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public class BLEDeviceParameters : IBLEDeviceParameters
    {
        /// <summary>
        /// Neither of these two flags has an initializer, so both start false.
        /// </summary>
        public bool IsBroadcastOnly { get; set; }
        public bool RequiresNotifyIndicate { get; set; }

        const int _payloadMTUPacketSize = 23;
        const bool _requiresNotifyIndicate = false;
        const int _serviceDiscoveryTimeout = 15000;
        const int _connectTimeout = 30000;
        const int _pairingTimeout = 30000;
        const int _notifyIndicateTimeout = 2000;
        const bool _isBroadcastOnly = false;
        const int _operationResponseTime = 5000;
        const int _commandResponseTimeout = 5000;
        const bool _requiresBonding = true;

        public int PayloadMTUPacketSize { get; set; } = _payloadMTUPacketSize;
        public int ServiceDiscoveryTimeout { get; set; } = _serviceDiscoveryTimeout;
        public int ConnectTimeout { get; set; } = _connectTimeout;
        public int PairingRequestTimeout { get; set; } = _pairingTimeout;
        public int NotifyIndicateTimeout { get; set; } = _notifyIndicateTimeout;
        public int CommandResponseTimeout { get; set; } = _commandResponseTimeout;
        public bool RequiresBonding { get; set; } = _requiresBonding;
        public int OperationResponsetime { get; set; } = _operationResponseTime;
    }
}
