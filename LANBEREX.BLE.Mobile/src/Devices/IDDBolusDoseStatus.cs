using Newtonsoft.Json;
using System;
namespace LANBEREX.BLE.Mobile.Devices
{
	/// <summary>
    /// Encapsulates the current state of a delivery for the following deliveries
    /// 1) Manual Bolus
    /// 2) Automatic Bolus
    /// </summary>
	public class IDDBolusDoseStatus
	{
		public IDDBolusDoseStatus()
		{
		}

		public IDDBolusDoseStatus(IDDBolusDoseStatus.CompleteStatus status, double amountRequested)
		{
			DoseState = status;
			AmountRequested = amountRequested;
		}

		/// <summary>
		/// The numeric values are part of the stored form, so existing members must keep their
		/// numbers.
		/// </summary>
		public enum CompleteStatus { Started = 0, Complete = 1, Error = 2, Unknown = 3, Cancelled = 4 };

        public CompleteStatus DoseState { get; set; }
        
		public string ErrorMessage { get; set; }

		public int ErrorCode { get; set; }

		public Exception Exception { get; set; }

		public double AmountRequested { get; set; }

		public double AmountDelivered {get;set;}
    }
}
