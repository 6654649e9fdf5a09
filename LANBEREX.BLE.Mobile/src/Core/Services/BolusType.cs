namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// The byte codes for each bolus type. Undetermined is 0x0F, and the other types share their
    /// codes with BasalDeliveryContext.
    /// </summary>
    public enum BolusType:byte
    {
        /// <summary>
        /// 1111 – Undetermined
        /// </summary>
        Undetermined = 0xF,
        /// <summary>
        /// 0011 – Fast Bolus
        /// </summary>
        Fast = 0x33,
        /// <summary>
        /// Extended Bolus
        /// </summary>
        Extended = 0x3C,
        /// <summary>
        /// Multiwave Bolus
        /// </summary>
        Multiwave = 0x55,
    }
}
