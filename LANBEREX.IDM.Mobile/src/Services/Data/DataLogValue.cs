/*
 * Defines string constants for logging kinds, value field names and built-in number, datetime and
 * date-range types. The values differ in case, such as bglogging and BGReading, so they must be
 * used exactly as written.
 */
namespace LANBEREX.IDM.Mobile.Services.Data
{
    public class DataLogValue
    {
        public const string InsulinLogging = "insulinlogging";
        public const string InsulinAmount = "insulinAmount";
        public const string SimpleInsulinAmount = "simpleInsulinAmount";
        public const string BuiltInNumber = "builtin.number";
        public const string BuiltInDateTime = "builtin.datetimeV2";
        /// <summary>
        /// This value extends BuiltInDateTime with a suffix, so a prefix match on BuiltInDateTime
        /// also matches it.
        /// </summary>
        public const string BuiltInDateRange = "builtin.datetimeV2.daterange";
        public const string TimeObjectValue = "value";
        public const string DiabetesMedication = "diabetesMedication";
        public const string simpleMedication = "simpleMedication";
        public const string GenericLogging = "genericlogging";
        public const string GenericReading = "genericReading";
        public const string BloodGlucoseLogging = "bglogging";
        public const string BloodGlucoseReading = "BGReading";
    }
}
