/*
 * Tags a request report with the instance id of an annunciation, alongside its status and raw
 * bytes.
 */
namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class SnoozeAnnunciationReport : IddRequestReport
    {
        public int InstanceId { get; set; }

        public SnoozeAnnunciationReport(int instanceId, IddOperationStatus type, byte[] data)
          : base(type, data)
        {
            InstanceId = instanceId;
        }
    }
}
