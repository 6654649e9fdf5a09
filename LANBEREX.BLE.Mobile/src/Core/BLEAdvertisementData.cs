using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.BLE.Mobile.Core
{
    /// <summary>
    /// Holds advertisement fields from a scan. The last constructor fills the get-only serial, SIG
    /// id, mode and firmware properties; the other constructors leave them null or default.
    /// </summary>
    public class BLEAdvertisementData
    {
        public String DeviceAddress
        {
            get;
            set;
        }

        public List<Guid> ServiceUuids
        {
            get;
            set;
        }

        /// <summary>
        /// Bluetooth SIG assigned Company Identifier: https://www.bluetooth.org/en-us/specification/assigned-numbers/company-identifiers
        /// found in https://www.bluetooth.com/specifications/assigned-numbers/16-bit-uuids-for-members
        /// </summary>
        /// <value>The manufacturing identifier.</value>
        public int ManufacturingId
        {
            get;
            set;
        }

        /// <summary>
        /// Vendor specific manufacturing data
        /// Manufacturing Specifc data is not accessible if the associated company Id of the device is not the Base “Unregistered” from manufacturer_data under plist key
        /// https://developer.apple.com/library/ios/documentation/CoreBluetooth/Reference/CBAdvertisementData_Class/index.html#//apple_ref/doc/constant_group/Advertisement_Data_Retrieval_Keys
        /// 
        /// Otherwise ignore first two bytes are the "GAP manufacturer specific data"
        /// https://www.bluetooth.com/specifications/assigned-numbers/generic-access-profile
        /// https://www.bluetooth.com/specifications/assigned-numbers/16-bit-uuids-for-members
        /// </summary>
        /// <value>The manufacturing data.</value>
        public byte[] ManufacturingData
        {
            get;
            set;
        }

        /// <summary>
        /// An optional parametre that can be used to mask the manufacturer data.  Done for efficiency.  
        /// </summary>
        public byte[] ManufacturingDataMask
        {
            get; set;
        }

        public string DeviceName
        {
            get;
            set;
        }

        public Guid PrimaryServiceUuid
        {
            get;
            set;
        }

        public Guid ServiceDataUuid
        {
            get;
            set;
        }

        public byte[] ServiceData
        {
            get;
            set;
        }

        public BLEAdvertisementData()
        {
        }

        public BLEAdvertisementData(List<Guid> serviceUuids, byte[] manufacturingData)
        {
            ServiceUuids = serviceUuids;
            ManufacturingData = manufacturingData;

        }

        /// <summary>
        /// Only this constructor sets SerialNo, SigID, DeviceMode and FWVersion, because those
        /// properties have no setters.
        /// </summary>
        public BLEAdvertisementData(string serialNo, string sigId, AdvertisedDeviceModes deviceMode, Version fwVersion, byte[] manufacturingData)
        {
            SerialNo = serialNo;
            SigID = sigId;
            DeviceMode = deviceMode;
            FWVersion = fwVersion;
            ManufacturingData = manufacturingData;
        }
        /// <summary>
        /// Serial Number for the device reported in the Manufacturing data
        /// </summary>
        public string SerialNo { get; }
        /// <summary>
        /// The SIG ID for the device
        /// </summary>
        public string SigID { get; }
        /// <summary>
        /// Mode of the Device advertising
        /// </summary>
        public AdvertisedDeviceModes DeviceMode { get; }
        /// <summary>
        /// FW Version advertised by the device
        /// </summary>
        public Version FWVersion { get; }
    }
}
