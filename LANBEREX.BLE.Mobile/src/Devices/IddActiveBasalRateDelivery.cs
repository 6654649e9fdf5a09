/*
 * Copies an active basal rate delivery report into a flat object serialized under
 * "activeBasalRateDelivery." keys. The report constructor throws NullReferenceException for a null
 * report. It copies values only when the report's OperationStatus is OperationComplete; otherwise
 * every property keeps its default of 0.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Devices
{
	public class IddActiveBasalRateDelivery
	{
		public IddActiveBasalRateDelivery()
		{
		}

		public IddActiveBasalRateDelivery(ActiveBasalRateDeliveryReport report)
		{
			if (report == null)
			{
				throw new System.NullReferenceException("Report Cannot Be Null");
			}

			// Any other operation status leaves all properties at 0, so a zeroed object can mean
			// either a failed read or a genuine zero state.
			if (report.OperationStatus == IddOperationStatus.OperationComplete)
			{
				var activeBasal = report.ActiveBasal;
				TemplateNum = activeBasal.TemplateNumber;
				CurrentConfigValue = activeBasal.CurrentConfigValue;
				// Enum values are cast to byte. BasalContext then widens back to int, while
				// TbrValueType stays a byte.
				BasalContext = (byte)activeBasal.BasalContext;
				TbrValueType = (byte)activeBasal.TBRValueType;
				TbrAdjustmentValue = activeBasal.TBRAdjustmentValue;
				TbrDurationProgrammed = activeBasal.TBRDurationProgrammed;
				TbrDurationRemaining = activeBasal.TBRDurationRemaining;
				TbrTemplateNum = activeBasal.TBRTemplateNumber;

			}
		}

		[JsonProperty(PropertyName = "activeBasalRateDelivery.templateNum")]
		public int TemplateNum { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBasalRateDelivery.currentConfigValue")]
		public ushort CurrentConfigValue { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBasalRateDelivery.basalContext")]
		public int BasalContext { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBasalRateDelivery.tbrValueType")]
		public byte TbrValueType { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBasalRateDelivery.tbrAdjustmentValue")]
		public ushort TbrAdjustmentValue { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBasalRateDelivery.tbrDurationProgrammed")]
		public ushort TbrDurationProgrammed { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBasalRateDelivery.tbrDurationRemaining")]
		public ushort TbrDurationRemaining { get; set; } = 0;

		[JsonProperty(PropertyName = "activeBasalRateDelivery.tbrTemplateNum")]
		public int TbrTemplateNum { get; set; } = 0;
	}
}
