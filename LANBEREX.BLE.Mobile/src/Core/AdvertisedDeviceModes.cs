namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// The advertisement data from each of device contains mode of device in which it is operating
    /// </summary>
    public enum AdvertisedDeviceModes
    {
        /// <summary>
        /// The values start at 1 and are compared with the mode byte in advertisement data, so 0 is
        /// not a defined mode.
        /// </summary>
        PreAuth = 1,
        PostAuth = 2,
        OTA = 3,
        Deactivated = 4
    }
}
