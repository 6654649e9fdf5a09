/*
 * Tags a request report with a bolus id. It is built either from a status and bytes, or by copying
 * the status, response code and data of an existing report.
 */
namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class IddBolusReport : IddRequestReport
    {
        public int Id { get; set; }

        public IddBolusReport(int id, IddOperationStatus type, byte[] data)
          : base(type, data)
        {
            Id = id;
        }

        public IddBolusReport(int id, IIddRequestReport report) 
            : base(report.OperationStatus, report.ResponseCode, report.Data)
        {
            Id = id;
        }
    }
}
