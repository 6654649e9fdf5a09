using System;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Each setter turns on its own flag and FilterEnabled together; a flag stays set until Reset,
    /// even if a later call sets a different criterion.
    /// </summary>
    public class BLEScanFilter
    {
        /// <summary>
        /// The advertisement data discovered on a peripheral.
        /// </summary>
        public BLEAdvertisementData Data;

        /// <summary>
        /// Flag indicating whether the filter has been enabled.
        /// </summary>
        public bool FilterEnabled { get; private set; } = false;

        /// <summary>
        /// The filter has been enabled to only find devices by the designated device address.
        /// </summary>
        public bool FilterByDeviceAddress { get; private set; } = false;

        /// <summary>
        /// The filter has been enabled to only find devices by the designated device name.
        /// </summary>
        public bool FilterByDeviceName { get; private set; } = false;

        /// <summary>
        /// The filter has been enabled to only find devices by the designated service UUID.
        /// </summary>
        public bool FilterByServiceUUID { get; private set; } = false;

        /// <summary>
        /// The filter has been enabled to only find devices by the designated manufacturing data packets.
        /// </summary>
        public bool FilterByManufacturingData { get; private set; } = false;

        /// <summary>
        /// The filter has been enabled to only find devices by the designated service data packets.
        /// </summary>
        public bool FilterByServiceData { get; private set; } = false;

        /// <summary>
        /// The filter is configured to only return the first peripheral in the list of found devices, other devices are dropped.
        /// </summary>
        public bool LimitToOneResult { get; private set; } = false;

        /// <summary>
        /// Default constructor
        /// </summary>
        public BLEScanFilter()
        {
            // Data starts non-null so the setters can write into it without checks.
            Data = new BLEAdvertisementData();
        }

        /// <summary>
        /// Only filter for results containing a specific device address
        /// </summary>
        /// <param name="address">The device address for the device to filter by.</param>
        public void SetDeviceAddress(string address)
        {
            FilterByDeviceAddress = true;
            // The address is stored as given, with no format or null check.
            Data.DeviceAddress = address;
            FilterEnabled = true;
        }

        /// <summary>
        /// Only filter for results containing a specific device name.
        /// The filter is usually case insensitive, please check the platform project for specific details.
        /// </summary>
        /// <param name="name">The device name used to filter results.</param>
        public void SetDeviceName(string name)
        {
            FilterByDeviceName = true;
            Data.DeviceName = name;
            FilterEnabled = true;
        }

        /// <summary>
        /// Only filter for results containing a specific service UUID.
        /// </summary>
        /// <param name="UUID">The service UUID to use when filtering the result set.</param>
        public void SetServiceUUID(Guid UUID)
        {
            FilterByServiceUUID = true;
            // Only one service UUID is held; a second call replaces the first.
            Data.PrimaryServiceUuid = UUID;
            FilterEnabled = true;
        }

        /// <summary>
        /// Only filter for results containing specific manufacturing data.
        /// </summary>
        /// <param name="id">The manufacturing id to use when filtering the result set</param>
        /// <param name="data">The manufacturing data to use when filtering the result - this data is the data to be validated if the mask is not present or valid data if the mask is set.</param>
        /// <param name="mask">The manufacturing mask to perform a logical comparison with the data and mask to verify the data prior to execution.</param>
        public void SetManufacturingData(int id, byte[] data, byte[] mask = null)
        {
            FilterByManufacturingData = true;
            Data.ManufacturingId = id;
            Data.ManufacturingData = data;
            // A null mask is stored as null, meaning the data is compared without masking.
            Data.ManufacturingDataMask = mask;
            FilterEnabled = true;
        }

        /// <summary>
        /// Only filter for results containing specific service data.
        /// </summary>
        /// <param name="uuid">The service UUID which contains the service data.</param>
        /// <param name="data">The service data to use when verifying the presence of the characteristic in the result set.</param>
        public void SetServiceData(Guid uuid, byte[] data)
        {
            FilterByServiceData = true;
            Data.ServiceDataUuid = uuid;
            // Only one service data entry is held; a second call replaces the first.
            Data.ServiceData = data;
            FilterEnabled = true;
        }

        /// <summary>
        /// Only return the first result in the list of scan results. All other items are dropped from the result set prior to reporting.
        /// </summary>
        /// <param name="isLimited">Flag indicating whether to limit the result set to one device.</param>
        public void SetLimitToOneDevice(bool isLimited)
        {
            // FilterEnabled becomes true even when isLimited is false.
            LimitToOneResult = isLimited;
            FilterEnabled = true;
        }

        /// <summary>
        /// Resets all filter data to the initial state.
        /// </summary>
        public void Reset()
        {
            FilterEnabled = false;
            FilterByDeviceAddress = false;
            FilterByDeviceName = false;
            FilterByServiceUUID = false;
            FilterByManufacturingData = false;
            FilterByServiceData = false;
            LimitToOneResult = false;
            // A new advertisement object is created rather than clearing fields, so anyone holding
            // the old Data keeps the old values.
            Data = new BLEAdvertisementData();
        }
    }
}
