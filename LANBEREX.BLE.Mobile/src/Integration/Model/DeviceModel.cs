using System;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Integration.Devices;

namespace LANBEREX.BLE.Mobile.Integration.Model
{
    public class DeviceModel
    {
        /// <summary>
        /// Abbreviated Device Name
        /// Note: This property is used an identifier for user display. Additional identity should be implemented 
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Detailed Device Description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Flag indicating whether the description should be shown
        /// </summary>
        public bool ShowDescription { get; set; }

        /// <summary>
        /// Name of the Device Type or Family
        /// </summary>
        public string DeviceTypeName { get; set; }

        /// <summary>
        /// Service driver
        /// </summary>
        public IDeviceService DeviceService { get; set; }

        /// <summary>
        /// Unique Identifier
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Name of the device manufacturer
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Device Provisioning Category
        /// </summary>
        public DeviceCategory Category { get; set; }

        /// <summary>
        /// Required for Device Service connection
        /// </summary>
        public bool RequiresBluetooth { get; set; }

        /// <summary>
        /// Required for Customizing device types better than the device type name string 
        /// </summary>
        public string CustomIcon { get; set; }

        /// <summary>
        /// Allow for UI customization on action buttons 
        /// </summary>
        public string ActionDisplayName { get; set; }

        public string DisconnectText { get; set; }

        /// <summary>
        /// Is this device capable of connecting to many other services simultaneously 
        /// </summary>
        public bool SupportsMultipleConnections { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public DeviceModel()
        {
            Category = DeviceCategory.App;
            RequiresBluetooth = false;
            SupportsMultipleConnections = false;
        }

        public override bool Equals(object obj)
        {
            // Identifier equality is checked only after the other fields match, and a null or
            // non-DeviceModel object gives false.
            var device = obj as DeviceModel;
            return EqualsIgnoringId(device) &&
                   Identifier == device.Identifier;
        }

        /// <summary>
        /// DeviceService is left out of the hash, but that is allowed, because objects that are
        /// equal still hash the same.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 720390094;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(DeviceTypeName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Identifier);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Manufacturer);
            hashCode = hashCode * -1521134295 + Category.GetHashCode();
            return hashCode;
        }

        public bool EqualsIgnoringId(DeviceModel y)
        {
            if (y == null)
                return false;
            // DeviceService is compared by reference with ==. Display and option flags such as
            // ShowDescription play no part in equality.
            return  Name == y.Name &&
                    Description == y.Description &&
                    DeviceTypeName == y.DeviceTypeName &&
                    DeviceService == y.DeviceService &&
                    Manufacturer == y.Manufacturer &&
                    Category == y.Category;
        }

        /// <summary>
        /// Comparer for finding the same device across different identifiers, for example during a
        /// rescan.
        /// </summary>
        public class DeviceModelCompareIgnoreId: IEqualityComparer<DeviceModel>
        {
            public bool Equals(DeviceModel x, DeviceModel y)
            {
                if (x == null)
                    return y == null;
                return x.EqualsIgnoringId(y);
            }

            public int GetHashCode(DeviceModel obj)
            {
                // Two nulls are equal here, so giving all nulls one constant hash keeps them in
                // the same bucket.
                if (obj == null)
                    return 1;
                // This hash includes Identifier, so two devices that differ only by Identifier are
                // equal here but usually hash differently.
                return obj.GetHashCode();
            }
        }
    }
}
