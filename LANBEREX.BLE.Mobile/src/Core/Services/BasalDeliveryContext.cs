namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// Indicates the context of the basal delivery.
    /// </summary>
    public enum BasalDeliveryContext:byte
    {
        /// <summary>
        /// 1111 – Undetermined
        /// </summary>
        Undetermined = 0xF,
        /// <summary>
        /// 0011 – Device-based
        /// </summary>
        DeviceBased = 0x33,
        /// <summary>
        /// Remote Control
        /// </summary>
        RemoteControl = 0x3C,

        /// <summary>
        /// Artificial Pancreas Controller
        /// </summary>
        ArtificialPancreasController = 0x55,
    }
}
