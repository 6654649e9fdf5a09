/*
 * Copies a counter report into three values serialized under "counterReport." keys. The counter
 * type and value selection enums are stored as bytes.
 */
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Devices
{
	public class IddCounter
	{
		public IddCounter()
		{
		}

		public IddCounter(CounterReport report)
		{
			if (report == null)
			{
				throw new System.NullReferenceException("Report Cannot Be Null");
			}

			// This constructor does not check OperationStatus, so the response is always copied.
			var response = report.Response;

			CounterType = (byte)response.Type;
			ValueSelection = (byte)response.ValueSelection;
			CounterValue = response.CounterValue;
		}

		[JsonProperty(PropertyName = "counterReport.counterType")]
		public byte CounterType { get; set; } = 0;

		[JsonProperty(PropertyName = "counterReport.valueSelection")]
		public byte ValueSelection { get; set; } = 0;

		[JsonProperty(PropertyName = "counterReport.counterValue")]
		public int CounterValue { get; set; } = 0;
	}
}
