namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// The values are read straight from the wire, so a changed value no longer matches what the
    /// pump sends.
    /// </summary>
    public enum IDDAnnunciationType : ushort
    {
        /// <summary>
        /// System Issue
        /// </summary>
        SystemIssue = 0x000F,
        /// <summary>
        /// Mechanical Issue
        /// </summary>
        MechanicalIssue = 0x0033,
        /// <summary>
        /// Occlusion Detected
        /// </summary>
        OcclusionDetected = 0x003C,
        /// <summary>
        /// Reservoir Issue
        /// </summary>
        ReservoirIssue = 0x0055,
        /// <summary>
        /// Reservoir Empty
        /// </summary>
        ReservoirEmpty = 0x5A,
        /// <summary>
        /// Reservoir Low
        /// </summary>
        ReservoirLow = 0x66,
        /// <summary>
        /// Priming Issue
        /// </summary>
        PrimingIssue = 0x69,
        /// <summary>
        /// Infusion Set Incomplete
        /// </summary>
        InfusionSetIncomplete = 0x96,
        /// <summary>
        /// Infusion Set Detachted
        /// </summary>
        InfusionSetDetatched = 0x99,
        /// <summary>
        /// Power Source Insufficient
        /// </summary>
        PowerSourceInsufficient = 0xA5,
        /// <summary>
        /// Battery Empty
        /// </summary>
        BatteryEmpty = 0xAA,
        /// <summary>
        /// Battery Low
        /// </summary>
        BatteryLow = 0xC3,
        /// <summary>
        /// Battery Medium
        /// </summary>
        BatteryMedium = 0xCC,
        /// <summary>
        /// Battery Full
        /// </summary>
        BatteryFull = 0xF0,
        /// <summary>
        /// Temperature Out Of Range
        /// </summary>
        TemperatureOutOfRange = 0xFF,
        /// <summary>
        /// Air Pressure Out Of Range
        /// </summary>
        AirPressureOutOfRange = 0x303,
        /// <summary>
        /// Bolus Canceled
        /// </summary>
        BolusCanceled = 0x30C,
        /// <summary>
        /// TBR Over
        /// </summary>
        TBROver = 0x330,
        /// <summary>
        /// TBR Canceled
        /// </summary>
        TBRCanceled = 0x33F,
        /// <summary>
        /// Max Delivery
        /// </summary>
        MaxDelivery = 0x356,
        /// <summary>
        /// Date Time Issue
        /// </summary>
        DateTimeIssue = 0x359,
        /// <summary>
        /// Temperature Issue
        /// </summary>
        Temperature = 0x365,
        /// <summary>
        /// Expiring Issue
        /// </summary>
        Expiring = 0xF00F,
        /// <summary>
        /// Expired
        /// </summary>
        Expired = 0xF033
    }
}
