namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// Only UserFacingTime is used by the record access interface.
    /// </summary>
    public enum IDDDeviceRACPFilterTypes : byte
    {
        // Reserverd for future use
        Reserverd = 0x00,
        // Sequence Number filters through on the sequence number created for records by the InsulinDelivery Device
        SequenceNumber = 0x01,
        // User Facing Time, this filter deals with Valid record reporting from a user defined time
        UserFacingTime = 0x02
    }
}
