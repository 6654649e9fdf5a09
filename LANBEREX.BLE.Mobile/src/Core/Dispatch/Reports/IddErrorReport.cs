/*
 * Records a failed operation: its status and raw bytes, plus an optional exception, response code,
 * control point data and status update. The two constructors differ only in whether an exception
 * is taken; the second leaves Exception null.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Interfaces;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class IddErrorReport : IddRequestReport, IIddStatusErrorReport
    {
        public Exception Exception { get; set; }

        public IddStatusUpdate StatusUpdate { get; set; }

        public ControlPointData ControlData { get; set; }

        public IddErrorReport(IddOperationStatus type, byte[] data, Exception ex = null, ResponseCode response = null, ControlPointData controlPointData = null, IddStatusUpdate statusUpdate = null)
            : base(type, data)
        {
            Exception = ex;
            // ResponseCode is inherited from IddRequestReport, and a null argument leaves it null.
            ResponseCode = response;
            ControlData = controlPointData;
            StatusUpdate = statusUpdate;
        }

        public IddErrorReport(IddOperationStatus type, byte[] data, ResponseCode response = null, ControlPointData controlPointData = null, IddStatusUpdate statusUpdate = null)
            : base(type, data)
        {
            ResponseCode = response;
            ControlData = controlPointData;
            StatusUpdate = statusUpdate;
        }
    }
}
