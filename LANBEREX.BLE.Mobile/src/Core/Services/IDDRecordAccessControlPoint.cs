using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    /*
     See LANBEREX.BLE.Mobile.Core.Services.IIDDRecordAccessControlPoint - interface has most documentation.
     */

    public class IDDRecordAccessControlPoint : BLECharacteristic, IIDDRecordAccessControlPoint
    {
        /// <summary>
        /// Standard GATT UUID for the IDD Record Access Control Point.
        /// </summary>
        public const string IDD_RECORD_ACCESS_CONTROL_POINT = "00002B27-0000-1000-8000-00805f9b34fb";
        private BLEDeviceParameters _deviceParameters = new BLEDeviceParameters();
        /// <summary>
        /// Set when a record request is sent. Cleared only by Reset or by a response code, so a
        /// second request is refused until then.
        /// </summary>
        private bool _synchroInProgress = false;

        private IBLEPeripheral _peripheral;         // A reference to the Peripheral that this characteristic is associated with
        private CCPOpCode _currentCommand;
        private readonly string TAG = "IDD_RACP";

        public IDDRecordAccessControlPoint(IBLEPeripheral peripheral) : base(Guid.Parse(IDD_RECORD_ACCESS_CONTROL_POINT), false, true) { // NOT readabke, IS indicateable
            _peripheral = peripheral;
        }

        /*
         Reset our system
         */
        private void Reset() {
            _synchroInProgress = false;
        }

        // Send a request to the Racp Characteristic in device asking for historical records created with a time stamp AT OR AFTER the given Date
        //
        // See LANBEREX.BLE.Mobile.Core.Services.IIDDRecordAccessControlPoint - interface has most documentation.
        //
        public bool ReadRecordsCreatedAfterUserFacingDateTime(DateTime date) {

            if (_synchroInProgress == true) {
                return false;
            }
            byte[] packedDate = BLEUtilities.PackDateTimeIntoBluetoothDateTime(date);
            byte[] racpRecordRequest = new byte[] { (byte)IDDDeviceRACPOpCode.ReportStoredRecords,       // Opcode is 1 = Reported Records
                                              (byte)IDDDeviceRACPOperator.GreaterThanOrEqualTo,       // Operator is 3 = Records greater than or equal to, use the filter parameter to specify the oldest records
                                              (byte)IDDDeviceRACPFilterTypes.UserFacingTime      // Filter type is 2 = PEDT = User Facing Date Time OR 1 = Sequence Number
                                             }
                                             .Concat(packedDate).ToArray();                       // Cannot transmit DateTime - must be converted into Bluetooth DateTime bytes
            _peripheral.WriteCharacteristic(Guid.Parse(IDD_RECORD_ACCESS_CONTROL_POINT), racpRecordRequest.ToArray(), _deviceParameters.CommandResponseTimeout);
            // Set after the write call, so an exception from the write leaves the flag false and a
            // retry is allowed.
            _synchroInProgress = true;
            return true;
        }

        /*
         When we broke the received Racp response into ints, this method parses them and responds accordingly 
        */
        private async Task ParseRACPResponse(byte[] value) {

            if (value.Length != 4) {
                throw new Exception("Unexpected Response Code Length: " + value);
            }

            if (value[0] == (byte)IDDDeviceRACPOpCode.NumberOfStoredRecordsResponse) {
                // The count is read as a little-endian ushort from bytes 2 and 3.
                NumberOfRecordsReportedFromDevice(BitConverter.ToUInt16(value, 2));

            } else if (value[0] == (byte)IDDDeviceRACPOpCode.ResponseCode) {
                await RACPResponseCodeReceived(value[2], value[3]);

            } else {
                throw new Exception("Unexpected Response Code: " + value);
            }

        }

        // We received a response from the device indicating that it has n records for us.  However, this version of the device does not
        // have support for this response as we didn't request this info...
        //
        // Spec says that once we receive this response, we should check for deltas in the string of records that we request (catchup mode) and download them
        private void NumberOfRecordsReportedFromDevice(ushort recordCount) {
            // Always throws, because a record count is never requested.
            throw new Exception("No request for number of records.  Should not call this");
        }

        // Racp response - as IDD doesn't support OpCode 4 - we'll just handle it as a general race code response and report it - no need to specialize IDD for it
        // Comments and throughts welcomed
        private async Task RACPResponseCodeReceived(uint opcode, uint response) {

            // Every listed code clears the in-progress flag. Success, no records and
            // abort-unsuccessful return normally; the others throw after clearing it. An unlisted
            // code leaves the flag set.
            switch (response) {
                // RACP Response Codes, as defined in RACP_v10r00.pdf pages 15/16 - applies to IDD as well
                // Value Name Description
                //  0x00 Reserved for Future Use N/A
                //  0x01 Success Normal response for successful operation
                //  0x02 Op Code not Supported Normal response if unsupported Op Code is received
                //  0x03 Invalid Operator Normal response if Operator received does not meet the Operator criteria
                //  0x04 Operator not Supported Normal response if unsupported Operator is received
                //  0x05 Invalid Operand Normal response if Operand received does not meet the Operand criteria
                //  0x06 No Records Found Normal response if request to report Stored Records or request to delete Stored Records results in no records meeting criteria
                //  0x07 Abort Unsuccessful Normal response if Abort Operation cannot be completed
                //  0x08 Procedure not Completed Normal response if unable to complete a procedure for any reason
                //  0x09-0xFF Reserved for Future Use
                case ((byte)IDDRACPResponseCodes.Success):
                    _synchroInProgress = false;
                    break;
                case ((byte)IDDRACPResponseCodes.OpCodeNotSupported):
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case ((byte)IDDRACPResponseCodes.InvalidOperator):
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case ((byte)IDDRACPResponseCodes.InvalidOperand):
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case ((byte)IDDRACPResponseCodes.OperatorNotSupported):
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case ((byte)IDDRACPResponseCodes.ProcedureNotCompleted):
                    _synchroInProgress = false;
                    throw new Exception("Invalid Racp: " + opcode + " = " + response);
                case ((byte)IDDRACPResponseCodes.NoRecordsFound):
                    _synchroInProgress = false;
                    break;
                case ((byte)IDDRACPResponseCodes.AbortUnsuccessful):
                    _synchroInProgress = false;
                    break;
            }

        }
        /// <summary>
        /// Only logs; responses arriving here are not passed to ParseRACPResponse.
        /// </summary>
        public void OnCharacteristicChanged(IBLEPeripheral peripheral, byte[] data) {
            System.Diagnostics.Debug.WriteLine("IDDRecordAccessControlPoint OnCharacteristicChanged ");
        }
    }

}
