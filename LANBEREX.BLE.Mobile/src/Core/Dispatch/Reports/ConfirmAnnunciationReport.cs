/*
 * Tags a request report with an annunciation instance id. It is built either from a status and
 * bytes, or by copying the status, response code and data of another report.
 */
namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class ConfirmAnnunciationReport : IddRequestReport
    {
        public int InstanceId { get; set; }

        public ConfirmAnnunciationReport(int instanceId, IddOperationStatus type, byte[] data)
          : base(type, data)
        {
            InstanceId = instanceId;
        }


        public ConfirmAnnunciationReport(int instanceId, IIddRequestReport statusReport) 
            : base(statusReport.OperationStatus, statusReport.ResponseCode, statusReport.Data)
        {
            InstanceId = instanceId;
        }
    }
}
