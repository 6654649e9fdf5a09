namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// BleEvent implementation
    /// </summary>
    public class BleEvent : IBleEvent
    {
        /// <summary>
        /// BleStatus is the type of event reported
        /// </summary>
        public BleStatus Status { get; protected set; }
        /// <summary>
        /// Custom Message from plugin such as detailing an error
        /// </summary>
        public string Message { get; protected set; }

        /// <summary>
        /// BleGattStatus is the type returned from the device - usually defined in the specification for the device being integrated
        /// </summary>
        public BleGattStatus Details { get; protected set; }

        public BleEvent()
        {
        }

        /// <summary>
        /// A message that is not supplied becomes "None", and details default to
        /// BleGattStatus.None.
        /// </summary>
        public BleEvent(BleStatus status, string message = "None", BleGattStatus details = BleGattStatus.None)
        {
            Status = status;
            Details = details;
            Message = message;
        }
    }
}
