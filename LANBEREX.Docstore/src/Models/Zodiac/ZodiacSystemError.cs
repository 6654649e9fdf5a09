namespace LANBEREX.Docstore.Models.Zodiac
{
    /// <summary>
    /// "codes" are equivalent to the ordinals
    /// </summary>
    public enum ZodiacSystemError
    {
        /// <summary>
        /// The codes are explicit and are the stored or transmitted values. Never renumber them.
        /// </summary>
        Unspecified = 0x01,
        SystemIssue = 0x0F,  // System has encountered an issue
        MechanicalIssue = 0x33,  // The IDD is experiencing and issue.
        OcclusionDetected = 0x3C,
        ReservoirIssue = 0x55,  // issue detected with the reservoir
        ReservoirEmpty = 0x5A,
        ReservoirLow = 0x66,
        PrimingIssue = 0x69,
        InfusionSetIncomplete = 0x96,
        InfusionSetDetatched = 0x99,
        PowerSourceInsufficient = 0xA5,  // The power source cannot be recognized, supported, or is unavailable.
        BatteryEmpty = 0xAA,
        /// <summary>
        /// The battery bands given are above 20% up to 33% for Low, and below 70% for Medium.
        /// </summary>
        BatteryLow = 0xC3,  // <= 33% but > 20% Battery
        BatteryMedium = 0xCC,  // (20% > BM) && < 70%
        BatteryFull = 0xF0,
        TemperatureOutOfRange = 0xFF,
        /// <summary>
        /// From here on the codes exceed one byte, so the underlying type must stay wider than a
        /// byte.
        /// </summary>
        AirPressureOutOfRange = 0x0303,
        BolusCanceled = 0x030C,
        TBROver = 0x0330,
        TBRCanceled = 0x033F,
        MaxDelivery = 0x0356,
        DateTimeIssue = 0x0359,
        Temperature = 0x0365,
    }
}
