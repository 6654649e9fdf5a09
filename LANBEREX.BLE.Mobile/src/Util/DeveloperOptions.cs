namespace LANBEREX.BLE.Mobile.Util
{
    /// <summary>
    /// Switches for developers. UseNewHardware selects the newer pump hardware, which is found by its
    /// manufacturer data instead of its service id; off by default.
    /// </summary>
    public static class DeveloperOptions
    {
        public static bool UseNewHardware { get; set; }
    }
}
