/*
 * Carries the outcome of a service discovery, using the BleEvent status fields plus the discovered
 * services list.
 */
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Core
{
    public class BleServiceDiscoveryEvent : BleEvent
    {
        public List<IBLEService> Services { get; set; }

        /// <summary>
        /// Services is null unless the caller supplies one, so readers must handle null.
        /// </summary>
        public BleServiceDiscoveryEvent(BleStatus status, string message = "None", BleGattStatus details = BleGattStatus.None, List<IBLEService> services = null)
        {
            Status = status;
            Message = message;
            Services = services;
            Details = details;
        }
    }
}
