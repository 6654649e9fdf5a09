/*
 * Groups error codes into nested enums by area (platform, logger, localization, gesture,
 * uncategorized), and each member carries a DescriptionAttribute with its readable message.
 * Members take implicit values counting from zero in declaration order. Inserting or reordering
 * members therefore changes the numbers of every member after them.
 */
using System.ComponentModel;

namespace LANBEREX.Common.Mobile.Core.Logging
{
    /// <summary>
    /// Contains all errorCodes that this Namespace uses.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// Platform related errors
        /// </summary>
        public enum Platform
        {
            [Description("Failure on OnReceive")]
            ReceiveDroidBatteryBroadcastFailure,
            [Description("Failure to restart periodic task")]
            StartAlarmIntervalBroadcastingFailure,
            [Description("Failure to stop periodic task")]
            StopAlarmIntervalBroadcastingFailure,
            [Description("Failure initializing channels")]
            AddDroidNotificationChannelFailure,
            [Description("Error Scheduling notification.")]
            SchedulePlatformNotificationFailure,

        }
        
        /// <summary>
        /// Logger related errors
        /// </summary>
        public enum Logger
        {
            [Description("Failed to perform enumeration description replacement for error message")]
            LogReplacementFailure
        }

        /// <summary>
        /// Localization related errors
        /// </summary>
        public enum Localization
        {
            /// <summary>
            /// Brace text such as {language code} names the value meant for that spot; it is plain
            /// text, not a numbered string.Format slot.
            /// </summary>
            [Description("{language code} failed, trying {fallback language code}")]
            SetPreferredLocaleFailure,
            [Description("{language code} couldn’t be set, using ‘en’")]
            SetFallbackLocaleFailure,
            /// <summary>
            /// Attribute arguments must be constants, so {ci.Name} here is literal text and is not
            /// interpolated.
            /// </summary>
            [Description("Handled Culture Exception, CultureName :{ci.Name}, LongTimePattern : {long time pattern string}")]
            StaticLocaleFailure,
            [Description("Error setting 24 hour time format")]
            Set24HrFormatFailure,
            /// <summary>
            /// Values run 0 to 4 in this enum: SetCurrentCultureFailed is 4, and a member appended
            /// after it would take 5.
            /// </summary>
            [Description("Failed to load current culture in LocalizeBase {culture name}")]
            SetCurrentCultureFailed
        }

        /// <summary>
        /// Gesture handling related errors
        /// </summary>
        public enum Gesture
        {
            [Description("Exception when handling OnTouch")]
            CustomOnTouchFailure,
            [Description("Failure to check for BoundaryHop")]
            CheckBoundaryHopFailure,
            [Description("Exception when handling touch event")]
            CustomOnTouchEventFailure,
        }

        // Generic and uncategorized errors
        public enum Uncategorized
        {
            [Description("Failed to DeserializeObject from LD value JsonString , {exception stack}")]
            DeserializeLDObjectFailure,
            [Description("Failed to cast global default flag value for key = {key}")]
            CastLDGlobalDefaultKeyFailure,
            /// <summary>
            /// Unlike the others, this description is a fixed marker in angle brackets with no
            /// placeholder.
            /// </summary>
            [Description("<passed>")]
            ContinueWithErrorLoggingFailure
        }

    }

}
