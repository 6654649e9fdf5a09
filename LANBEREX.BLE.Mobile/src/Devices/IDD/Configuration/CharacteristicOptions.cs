namespace LANBEREX.BLE.Mobile.Devices.IDD.Configuration
{
    /// <summary>
    /// Millenium specific service and characteristic ids
    /// </summary>
    public class CharacteristicOptions
    {
        public class DeviceInformation
        {
            /// <summary>
            /// These ids follow the standard Bluetooth base UUID with a 16-bit assigned number in
            /// the first group.
            /// </summary>
            public const string SystemId = "00002A23-0000-1000-8000-00805f9b34fb";
            public const string ManufacturerName = "00002A29-0000-1000-8000-00805f9b34fb";
            public const string ModelNumber = "00002A24-0000-1000-8000-00805f9b34fb";
            public const string SerialNumber = "00002A25-0000-1000-8000-00805f9b34fb";
            public const string FirmwareRevision = "00002A26-0000-1000-8000-00805f9b34fb";
            public const string HardwareRevision = "00002A27-0000-1000-8000-00805f9b34fb";
            public const string TabSensor = "B2A10002-3A15-426F-AEEE-DBF769CB39E6";
        }

        /// <summary>
        /// IDD Status Characteristic ID
        /// </summary>
        public string IddStatusId { get; set; } = "00002B21-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// IDD Status Changed Characteristic ID
        /// </summary>
        public string IddStatusChangedId { get; set; } = "00002B20-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// IDD Annunciation Status Characteristic ID
        /// </summary>
        public string IddAnnunciationStatusId { get; set; } = "00002B22-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// IDD Features Characteristic ID
        /// </summary>
        public string IddFeaturesId { get; set; } = "00002B23-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// IDD Status Reader Control Point Characteristic ID
        /// </summary>
        public string IddStatusReaderControlPointId { get; set; } = "00002B24-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// IDD Command Control Point Characteristic ID
        /// </summary>
        public string IddCommandControlPointId { get; set; } = "00002B25-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// IDD Command Data Characteristic ID
        /// </summary>
        public string IddCommandDataId { get; set; } = "00002B26-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// IDD Record Access Control Point Characteristic ID
        /// </summary>
        public string IddRecordAccessControlPointId { get; set; } = "00002B27-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// IDD History Data Characteristic ID
        /// </summary>
        public string IddHistoryDataId { get; set; } = "00002B28-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Current time Characteristic ID
        /// </summary>
        public string CtsCurrentTime { get; set; } = "00002A2B-0000-1000-8000-00805f9b34fb";

        /// <summary>
        /// Over-the-air update and authentication ids use 128-bit custom UUIDs rather than the
        /// Bluetooth base.
        /// </summary>
        public string OTAControl { get; set; } = "f7bf3564-fb6d-4e53-88a4-5e37e0326063";

        public string OTAData { get; set; } = "984227f3-34fc-4045-a5d0-2c581f81a153";

        public string AuthenticationService { get; set; } = "b2a17000-3a15-426f-aeee-dbf769cb39e6";

        public string AuthenticationCommand { get; set; } = "b2a17010-3a15-426f-aeee-dbf769cb39e6";

        public string AuthenticationData { get; set; } = "b2a17020-3a15-426f-aeee-dbf769cb39e6";
    }
}
