/*
 * Defines string constants for analytics and computes nothing. They cover the event names of the
 * device pairing flow, from Bluetooth state and device search through connecting and
 * synchronization, plus the property keys for those events and one disconnect event name. The
 * strings are the event names themselves, so changing a value changes the name that is used.
 */
namespace LANBEREX.IDM.Mobile
{
    /// <summary>
    /// Analytics event names and property keys of the device pairing flow.
    /// </summary>
    public static class Insights
    {
        /// <summary>
        /// Connecting and synchronization each have a start, a failed and a succeeded form.
        /// Bluetooth has an on and an off form.
        /// </summary>
        public static class DatasetAction
        {
            public const string Pairing_ConnectingToCaldara = "Pairing - Connecting To Caldara";
            public const string Pairing_ConnectingToCaldaraFailed = "Pairing - Connecting To Caldara Failed";
            public const string Pairing_ConnectingToCaldaraSucceeded = "Pairing - Connecting To Caldara Succeeded";
            public const string Pairing_SynchronizationInProgress = "Pairing - Synchronization In Progress";
            public const string Pairing_SynchronizationFailed = "Pairing - Synchronization Failed";
            public const string Pairing_SynchronizationSuccessful = "Pairing - Synchronization Successful";
            public const string Pairing_BluetoothOff = "Pairing - Bluetooth Off";
            public const string Pairing_BluetoothOn = "Pairing - Bluetooth On";
            public const string Pairing_SearchingDevice = "Pairing - Searching Device";
        }

        public static class EventProperties
        {
            public const string DeviceName = "Device Name";
            public const string DeviceType = "Device Type";
            public const string DeviceBrand = "Device Brand";
            public const string LastSync = "Last Sync";
        }
    }

    /// <summary>
    /// Kept outside Insights, so callers refer to it as
    /// BDInsightsConstants.DisconnectedDataSetAction.
    /// </summary>
    public static class BDInsightsConstants
    {
        public const string DisconnectedDataSetAction = "Device Disconnected";
    }
}
