/*
 * Copies a delivered insulin report's bolus and basal totals into values serialized under
 * "deliveredInsulin." keys. A null report throws, and any status other than OperationComplete
 * leaves both totals at the uint default of 0.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Devices
{
	public class IddDeliveredInsulin
	{
		public IddDeliveredInsulin()
		{
		}

		public IddDeliveredInsulin(DeliveredInsulinReport report)
		{
			if (report == null)
			{
				throw new System.NullReferenceException("Report Cannot Be Null");
			}

			if(report.OperationStatus == IddOperationStatus.OperationComplete)
			{
				var deliveredInsulin = report.DeliveredInsulin;
				BolusAmountDelivered = deliveredInsulin.BolusAmountDelivered;
				BasalAmountDelivered = deliveredInsulin.BasalAmountDelivered;
			}
		}

		[JsonProperty(PropertyName = "deliveredInsulin.bolusAmountDelivered")]
		public uint BolusAmountDelivered { get; set; }

		[JsonProperty(PropertyName = "deliveredInsulin.basalAmountDelivered")]
		public uint BasalAmountDelivered { get; set; }
	}
}
