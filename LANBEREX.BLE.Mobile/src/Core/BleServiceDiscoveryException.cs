/*
 * Turns a service discovery event into an exception by handing its status and message to
 * BLEException and keeping the whole event.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public class BleServiceDiscoveryException : BLEException
    {
        public BleServiceDiscoveryEvent DiscoveryEvent { get; private set; }

        public BleServiceDiscoveryException(BleServiceDiscoveryEvent discoveryEvent) : base(discoveryEvent.Status, discoveryEvent.Message)
        {
            DiscoveryEvent = discoveryEvent;
        }

    }
}
