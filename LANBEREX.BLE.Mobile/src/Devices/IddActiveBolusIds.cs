/*
 * Copies an active bolus ids report into two values serialized under "activeBolusIds." keys. A
 * null report throws, and any status other than OperationComplete leaves both values at 0.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Devices
{
	public class IddActiveBolusIds
	{
		public IddActiveBolusIds()
		{
		}

		public IddActiveBolusIds(IddActiveBolusIdsReport report)
		{
			if (report == null)
			{
				throw new System.NullReferenceException("Report Cannot Be Null");
			}

			if (report.OperationStatus == IddOperationStatus.OperationComplete)
			{
				var activeBolusIds = report.ActiveBolusIds;
				NumberOfActive = activeBolusIds.NumberOfActive;
				BolusId = activeBolusIds.BolusId;
			}
		}

		[JsonProperty(PropertyName = "activeBolusIds.numberOfActive")]
		public byte NumberOfActive { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBolusIds.bolusId")]
		public ushort BolusId { get; set; } = 0;
	}
}
