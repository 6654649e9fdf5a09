/*
 * Copies an active bolus delivery report into an object serialized under "activeBolusDelivery."
 * keys. A null report throws NullReferenceException.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Devices
{
	public class IddActiveBolusDelivery
	{
		public IddActiveBolusDelivery()
		{
		}

		public IddActiveBolusDelivery(IddActiveBolusDeliveryReport report)
		{
			if (report == null)
			{
				throw new System.NullReferenceException("Report Cannot Be Null");
			}

			// Fields are copied only on OperationComplete; otherwise every value stays 0.
			// BolusType is stored as the byte value of its enum.
			if (report.OperationStatus == IddOperationStatus.OperationComplete)
			{
				var bolusDelivery = report.BolusDelivery;
				BolusId = bolusDelivery.BolusId;
				BolusType = (byte)bolusDelivery.BolusType;
				FastBolusAmount = bolusDelivery.FastBolusAmount;
				BolusExtendedAmount = bolusDelivery.BolusExtendedAmount;
				BolusDuration = bolusDelivery.BolusDuration;
			}
		}

		[JsonProperty(PropertyName = "activeBolusDelivery.bolusId")]
		public ushort BolusId { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBolusDelivery.bolusType")]
		public byte BolusType { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBolusDelivery.fastBolusAmount")]
		public ushort FastBolusAmount { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBolusDelivery.bolusExtendedAmount")]
		public ushort BolusExtendedAmount { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBolusDelivery.bolusDuration")]
		public ushort BolusDuration { get; set; } = 0;
	}
}
