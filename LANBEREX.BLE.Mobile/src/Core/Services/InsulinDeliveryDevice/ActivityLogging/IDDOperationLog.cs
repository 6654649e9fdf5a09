using System;
using LANBEREX.BLE.Mobile.Devices;

namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging
{
    /// <summary>
    /// This class is part of the general object that get serialized within the idd history in
    /// order to track events on the device over time.
    /// </summary>
    [Serializable]
    public class IDDOperationLog
    {
        /// <summary>
        /// Parameterless constructor, used when deserializing, leaves Id empty and Timestamp at its
        /// default value.
        /// </summary>
        public IDDOperationLog()
        {
        }

        public IDDOperationLog(DateTimeOffset timestamp, IDDCommand command)
        {
            // Each entry created through this constructor gets a fresh random id.
            Id = Guid.NewGuid();
            Timestamp = timestamp;
            Command = command;
        }

        /// <summary>
        /// The identifier of this operation log
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id { get; set; }

        /// <summary>
        /// The timestamp of this operation log
        /// </summary>
        /// <value>The timestamp.</value>
        public DateTimeOffset Timestamp { get; set; }

        /// <summary>
        /// The command of this operation log
        /// </summary>
        /// <value>The command.</value>
        public IDDCommand Command { get; set; }

        /// <summary>
        /// The whether the operation was successful or not
        /// </summary>
        /// <value>true if operation was successful; otherwise, false.</value>
        public bool OperationWasSuccessful { get; set; }
    }
}
