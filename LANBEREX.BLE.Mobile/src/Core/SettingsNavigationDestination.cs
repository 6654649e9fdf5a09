namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// On iOS and Android, we can navigate the user to various settings screens.  Some of these, only apply to certain platforms.  Those are represented here
    /// and will be safely ignored on other platforms.
    /// </summary>
    public enum SettingsNavigationDestination
    {
        // Navigates to specific android or iOS screen
        LocationServices,
        /// <summary>
        /// Not every destination applies on every platform, and those that do not apply are
        /// ignored.
        /// </summary>
        Permissions,
        Bluetooth,
        BluetoothSettings = Bluetooth,
        AppSettings
    }

}
