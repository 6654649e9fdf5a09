/*
 * Bundles an exception with the response code, status update and control point data of an IDD
 * error.
 */
using System;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public interface IIddStatusErrorReport 
    {
        Exception Exception { get; set; }
        ResponseCode ResponseCode { get; set; }
        IddStatusUpdate StatusUpdate { get; set; }
        ControlPointData ControlData { get; set; }
    }
}
