using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Describes a characteristic the device template expects, along with its notification mode and
    /// the native handle once it is discovered.
    /// </summary>
    public class BLECharacteristic : IBLECharacteristic
    {
        /// <summary>
        /// The Guid of this charcteristic in lower-case hex
        /// </summary>
        public Guid UUID { get; }

        /// <summary>
        /// The OS Specific Characteristic instance or information that
        /// allows for casting to retrieve the object
        /// </summary>
        /// <value>The native characteristic.</value>
        public object NativeCharacteristic { get; set; }

        public bool ReadRequested { get; set; }

        public List<IBLEDescriptor> Descriptors { get; set; }

        /// <summary>
        /// Only an optimization on whether or not the characteristic has been found.
        /// Not all BLE characteristics are required to pair a device in the configuration
        /// </summary>
        public bool IsOptional { get; set; }

        /// <summary>
        /// Whether or not the characteristic is available on this device
        /// </summary>
        public bool IsAvailable
        {
            get;
			set;
        }

        /// <summary>
        /// Should the Bluetooth stk attempt to abide eo automated updates of this characteristic?
        /// </summary>
        /// <value><c>true</c> if this instance is enable periodic updates; otherwise, <c>false</c>.</value>
        public bool IsEnablePeriodicUpdates { get; set; }


        public bool IsEnableAckPeriodicUpdates { get; set; } 

        /// <summary>
        /// Wraps a discovered native characteristic. Passing null for descriptors throws from
        /// ToList.
        /// </summary>
        public BLECharacteristic(Guid uuid, object nativeCharacteristic, IEnumerable<IBLEDescriptor> descriptors)
        {

            UUID = uuid;
            NativeCharacteristic = nativeCharacteristic;
            Descriptors = descriptors.ToList();
        }

        /// <summary>
        /// Template form: no native handle, and Descriptors stays null.
        /// </summary>
        public BLECharacteristic(Guid uuid, bool enablePeriodicUpdates = false, bool enableAckPeriodicUpdates= false)
        {
            UUID = uuid;
            IsEnablePeriodicUpdates = enablePeriodicUpdates;
            IsEnableAckPeriodicUpdates = enableAckPeriodicUpdates;
        }

        public static Byte[] ConvertString(string value)
		{
            return System.Text.Encoding.UTF8.GetBytes(value);
		}

        /// <summary>
        /// Copy everything except the OS-specific Native Characteristic and the IsAvailable flag, which are both set to safe
        /// defaults
        /// </summary>
        /// <returns>The copy.</returns>
        public BLECharacteristic Copy()
        {
            // Descriptors, ReadRequested and IsOptional are not copied either.
            return new BLECharacteristic(UUID, IsEnablePeriodicUpdates, IsEnableAckPeriodicUpdates);
        }
    }
}
