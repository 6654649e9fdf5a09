using System;
using System.Linq;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class InsulinServiceUtil : IInsulinServiceUtil
    {
        public const int OpCodeLengthBytes = 2; // opcode -> uint8

        /// <summary>
        /// Decodes specified structure
        /// ByteSize - 0x9 (typically BE encoding)
        /// Structure:
        ///    Control Point Data(2 for Rsp Code OpCode)
        ///    . Request Op Code - value from a ControlPointOpCode write to the ControlPoint characteriste    - 2
        ///    . Value - Type light(no response), ConfirmationRequired(need ack), ConfirmationNotRequired(no ack)   - 1
        /// </summary>        
        public ControlPointData DecodeControlData(byte[] data)
        {
            UInt16 opCodeMarker = BitConverter.ToUInt16(data, 0);

            var operand = new byte[data.Length - OpCodeLengthBytes];
            Array.Copy(data, OpCodeLengthBytes, operand, 0, (data.Length - OpCodeLengthBytes));
            return new ControlPointData(opCodeMarker, operand);
        }

        /// <summary>
        /// Decodes specified structure
        /// ByteSize - 0x3 (typically BE encoding)
        /// Structure:
        ///    Response Code:
        ///    . Request Op Code - value from a ControlPointOpCode write to the ControlPoint characteriste    - 2
        ///    . Value - Type light(no response), ConfirmationRequired(need ack), ConfirmationNotRequired(no ack)   - 1
        /// </summary>
        public ResponseCode DecodeResponseCode(byte[] operand)
        {
            // Returned with request op code and value 0 when the operand is not exactly three
            // bytes, so 0 reads as "nothing decoded".
            ResponseCode resp = new ResponseCode(0, 0);

            if (operand.Length == 3)
            {

                // The request op code is little-endian, e.g. 0x55, 0x0F gives 0x0F55.
                var requestOpCodeBytes = new[] { operand[0], operand[1] };
                var requestOpCode = BitConverter.ToUInt16(requestOpCodeBytes, 0);
                var value = operand[2];

                resp.RequestOpCode = requestOpCode;
                resp.Value = value;
            }
            else
            {
                BleLogger.Debug($"PayloadSizeBytes Mismatch received: {operand.Length} expected: {ResponseCode.PayloadSizeBytes}");
            }

            return resp;
        }

        /// <summary>
        /// Convert the supplied byte array to a Insulin Delivery Data Status.
        /// This function does not check array size.  Caller needs to
        /// check array size before calling.
        /// </summary>
        public IddStatusUpdate DecodeStatusUpdate(byte[] data)
        {
            IddStatusUpdate status = new IddStatusUpdate(IDDTherapyControlState.Undetermined, IddOperationalState.Null, 0, 0);

            if (data.Length == IddStatusUpdate.PayloadSizeBytes)
            {
                status.TherapyState = (IDDTherapyControlState)data[0];
                status.OperationalState = (IddOperationalState)data[1];
                status.ReserviorRemaining = BitConverter.ToUInt16(new[] { data[2], data[3] }, 0);
                status.Flags = data[4];
            }

            return status;
        }

        public InsulinServiceUtil()
        {
        }
    }
}
