namespace LANBEREX.BLE.Mobile.Core.Services
{
    /// <summary>
    /// Values are one byte, and Success is 1, not 0.
    /// </summary>
    public enum IDDRACPResponseCodes : byte
    {   // ID3.5 section 4.6.3         
        Success = 0x01, // Command worked
        OpCodeNotSupported = 0x02, // ID3 doesn't understand a spec compliant Op Code
        InvalidOperator = 0x03, // ID3 doesn't understand a spec compliant operator value
        OperatorNotSupported = 0x04, //  Command doesn't support the request operator
        InvalidOperand = 0x05, //  0x05 When the Op Code was valid but the data was not
        NoRecordsFound = 0x06, // The operation for performed returned No Records
        AbortUnsuccessful = 0x07,
        ProcedureNotCompleted = 0x08, //Request for Record returned more data than can fit in the response packet
        OperandNotSupported = 0x09, // Ex: Issue RACPResponseCode.SpecificValue2, Only 0x01 is supported

    }
}
