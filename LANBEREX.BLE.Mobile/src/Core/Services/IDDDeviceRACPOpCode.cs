namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// ID3.5
    /// </summary>
    public enum IDDDeviceRACPOpCode : byte
    {
        /// <summary>
        /// These op codes are sent as single bytes.
        /// </summary>
        ReportStoredRecords = 0x01, // Report stored records based on filters
        DeleteStoredRecords = 0x02, // Delete stored records based on filters (not implemented)
        Abort = 0x03, // Abort ongoing RACP procedure (not implemented)
        ReportNumberOfStoredRecords = 0x04, // Report back to the Diabetes Manager the total number of stored records on the IDD based on filter values
        NumberOfStoredRecordsResponse = 0x05, // Report Stored Records Response Opcode
        ResponseCode = 0x06  // ID3.5 section 4
    }
}
