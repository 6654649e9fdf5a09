/*
 * Shape of an IDD request report: operation status, response code and raw data.
 */
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public interface IIddRequestReport
    {
        IddOperationStatus OperationStatus { get; set; }
        ResponseCode ResponseCode { get; set; }
        byte[] Data { get; set; }
    }
    
    /// <summary>
    /// OperationOnGoing is 0, so an unset status reads as ongoing.
    /// </summary>
    public enum IddOperationStatus
    {
        OperationOnGoing = 0,
        OperationComplete = 1,
        OperationError = 2,
    }
}
