/*
 * Event data reporting whether location services are enabled, fixed once at construction.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core
{
    public class LocationServicesEnabledStateArgs : EventArgs
    {
        public bool Enabled { get; }

        public LocationServicesEnabledStateArgs(bool enabled)
        {
            Enabled = enabled;
        }
    }
}
