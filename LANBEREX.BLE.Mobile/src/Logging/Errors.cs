/*
 * Groups error codes by area into nested enums, and each member carries a System.ComponentModel
 * Description attribute whose text is a message template. Brace placeholders such as
 * {characteristicUuid} or {id} are stored as literal text in the attribute. Nothing in these enums
 * fills them in, so whatever reads a description must substitute them. Each enum numbers its
 * members from zero in declaration order, so values from different enums overlap numerically and
 * only the enum type tells them apart.
 */
using System.ComponentModel;
namespace LANBEREX.BLE.Mobile.Logging
{
    public static class Errors
    {
        /// <summary>
        /// The write and read failures share identical description text, so the message alone
        /// cannot say which operation failed; the member name or value must be logged alongside it.
        /// </summary>
        public enum Characteristic
        {
            [Description("Failure to find characteristic with id {characteristicUuid}")]
            WriteCharacteristicFailure,
            [Description("Failure to find characteristic with id {characteristicUuid}")]
            ReadCharacteristicFailure,
            /// <summary>
            /// Carries two placeholders, one for the characteristic and one for the descriptor, so
            /// both values are needed to complete the message.
            /// </summary>
            [Description("Failure to find characteristic or descriptor characteristic => {characteristicUuid} descriptor => {descriptorUuid}")]
            FindCharacteristicFailure,
        }
        /// <summary>
        /// Several pairs share text: the two disconnect members at the top, and the two
        /// service-discovery members, differ only by name.
        /// </summary>
        public enum Device
        {
            [Description("Failure to disconnect from device referenced => {device.OSIdentifier}")]
            PassedDeviceDisconnectFailure,
            [Description("Failure to disconnect from device referenced => {device.OSIdentifier}")]
            StoredDeviceDisconnectFailure,
            [Description("Failure to determine status of logger")]
            GetDeviceStatusFailure,
            [Description("Failure to get nativePeripheral id")]
            GetDeviceAddressFailure,
            [Description("Failure to connect to device")]
            ConnectDeviceFailure,
            [Description("Failure to disconnect from device")]
            DisconnectDeviceFailure,
            [Description("Failure to discover services")]
            DiscoverDeviceServicesFailure,
            [Description("Failure to discover services")]
            GetDeviceServicesFailure,
            [Description("Failure to remove bonded device")]
            RemoveBondedDeviceFailure,
            [Description("Failure to remove device bond")]
            DeviceBond,
        }
        public enum Logger
        {
            [Description("Failed to perform enumeration description replacement for error message")]
            LogReplacementFailure,
        }
        public enum Platform
        {
            [Description("Cannot navigate to settings target: {destination}")]
            NavigateToBluetoothSettingsFailure,
        }
        /// <summary>
        /// The largest group: appending new members at the end keeps the implicit numeric values of
        /// existing ones unchanged, while inserting in the middle shifts every later value.
        /// </summary>
        public enum Services
        {
            [Description("Failure to broadcast idd update")]
            BroadcastNotificationToObserversFailure,
            [Description("Failure to load BLE services in {this class name}")]
            GetStoredServicesFailure,
            [Description("Failure to add to activity log")]
            SaveActivityLogEventFailure,
            [Description("Failure to get deny list")]
            GetDenyListFailure,
            [Description("Failure to deserialize the deny list, a new one will be created")]
            DeserializeDenyListWithJsonExceptionFailure,
            [Description("An unknown error occurred while attempting to deserialize the deny list, a new one will be created")]
            DeserializeDenyListWithGeneralExceptionFailure,
            [Description("Failure to serialize the deny list")]
            SerializeDenyListWithJsonExceptionFailure,
            [Description("An unknown error occurred while attempting to serializing the deny list")]
            SerializeDenyListWithGeneralExceptionFailure,
            [Description("Failure to save the deny list")]
            SaveDenyListFailure,
            [Description("{this} - Failure to broadcast characteristic change")]
            ReceiveBLENotificationBroadcastToUpdateChannelFailure,
            /// <summary>
            /// The four dose members below all expect an {id} placeholder. The two end-time members
            /// have identical text, so the From All and From Recent variants differ only in name.
            /// </summary>
            [Description("Unknown error: Failure to update end time of dose with id {id}")]
            FindAndSaveBolusDoseEndTimeFromAllFailure,
            [Description("Unknown error: Failure to update end time of dose with id {id}")]
            FindAndSaveBolusDoseEndTimeFromRecentFailure,
            [Description("Unknown error: Failure to update dose status of dose with id {id}")]
            FindAndSaveBolusDoseStatusFromAllFailure,
            [Description("Unknown error: Failure to update status of dose with id {id}")]
            FindAndSaveBolusDoseStatusFromRecentFailure,
            [Description("Failure to build basal payload from template {template id} - {exception message}")]
            BuildBasalPayloadFailure,
            [Description("Exception while trying to write payload => {exception stack}")]
            WritePayloadFailure,
            [Description("failure to read current time from device")]
            GetDeviceCurrentTime,
            [Description("Exception while trying to write payload => {ex}")]
            WriteDeviceCurrentTime,
            /// <summary>
            /// This description is a bare "&lt;passed&gt;" marker rather than a sentence, unlike
            /// every other member here.
            /// </summary>
            [Description("<passed>")]
            ContinueWithErrorLoggingFailure,
            [Description("failure to read status update from device")]
            GetStatusUpdate,
            [Description("failure to read annunciation status from device")]
            GetAnnunciationStatus,
            [Description("failure to read authentication data")]
            ReadAuthenticationData,
        }
    }
}
