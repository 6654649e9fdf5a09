/*
 * Event data holding two flags for a finished synchronization: Success and Saved.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    using System;

    public class SynchronizationCompletedEventArgs : EventArgs
    {
        public bool Success { get; set; }

        public bool Saved { get; set; }
    }
}
