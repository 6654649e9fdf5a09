namespace LANBEREX.BLE.Mobile.Core.Enums
{
    /// <summary>
    /// Enumeration used to indicate the three different states of BLE Bonding as specified by the Bluetooth Spec.
    /// </summary>
    public enum BondStatus
    {
        /// <summary>
        /// Follows the three bonding states: none, in progress, and complete.
        /// </summary>
        None=0,
        Bonding,
        Bonded,
        NotBonded = None,
    }
}
