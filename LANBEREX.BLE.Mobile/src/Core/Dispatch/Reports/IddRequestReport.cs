/*
 * Base report that holds an operation status, an optional response code and the payload bytes. The
 * constructors that take data reject null data with ArgumentNullException; the parameterless one
 * leaves all three unset.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class IddRequestReport : IIddRequestReport
    {
        public IddOperationStatus OperationStatus { get; set; }

        public ResponseCode ResponseCode { get; set; }

        public byte[] Data { get; set; }

        public IddRequestReport()
        {
        }

        public IddRequestReport(IddOperationStatus status, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException($"{this}: Data null");
            }
            OperationStatus = status;
            Data = data;
        }

        public IddRequestReport(IddOperationStatus status, ResponseCode responseCode, byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(ToString() + ": Data null");
            }

            OperationStatus = status;
            Data = data;

            // A null response code leaves the property at its default of null.
            if (responseCode != null)
            {
                ResponseCode = responseCode;
            }
        }
    }
}
