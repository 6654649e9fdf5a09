/*
 * Holds one bolus dose record that Newtonsoft.Json serializes under "idd.e." keys. The
 * three-argument constructor records the requested amount, the start time and the id, and creates
 * a Status in the Started state. UpdateEndTime and UpdateStatus later fill in when and how the
 * dose ended. DosageAmount is a public field rather than a property, but its JsonProperty name
 * still applies.
 */
using System;
using Newtonsoft.Json;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices
{
	/// <summary>
 	/// Encapsulates an IDD manual or automatic bolus record
 	/// </summary>
	[Serializable]
	public class IDDBolusDose
	{
		/// <summary>
		/// Leaves Status null. On such an instance, UpdateStatus fails at its first assignment,
		/// logs a warning and returns false.
		/// </summary>
		public IDDBolusDose()
		{
			
		}

		public IDDBolusDose(double dosageAmount, DateTimeOffset eventTime, string id)
		{
			// The requested amount is stored twice: in DosageAmount and in Status.AmountRequested.
			Status = new IDDBolusDoseStatus(IDDBolusDoseStatus.CompleteStatus.Started, dosageAmount);
			DosageAmount = dosageAmount;
			EventStartTime = eventTime;
			BolusId = id;

		}

		[JsonProperty( PropertyName = "idd.e.bolusId") ]
		public string BolusId { get; set; }

		[JsonProperty( PropertyName = "idd.e.dosageAmount") ]
		public double DosageAmount;

		[JsonProperty(PropertyName = "idd.e.evtStartTime")]
		public DateTimeOffset EventStartTime { get; protected set; }

		[JsonProperty(PropertyName = "idd.e.evtEndTime")]
		public DateTimeOffset EventEndTime { get; protected set; }

		[JsonProperty(PropertyName = "idd.e.status")]
		public IDDBolusDoseStatus Status { get; private set; }

		public void UpdateEndTime(DateTimeOffset endTime)
		{
			try
			{
				EventEndTime = endTime;

			}catch(Exception e){
				BleLogger.Warn("Failure to update record end time for bolus record "+BolusId, e);
			}
		}

		/// <summary>
		/// Update the IDD dose status.
		/// </summary>
		/// <returns><c>true</c>, if status was updated, <c>false</c> otherwise.</returns>
		/// <param name="completeStatus">Complete status.</param>
		/// <param name="amountDelivered">Amount delivered.</param>
		/// <param name="exception">Exception.</param>
		/// <param name="errorMessage">Error message.</param>
		/// <param name="errorCode">Error code.</param>
		public bool UpdateStatus(IDDBolusDoseStatus.CompleteStatus completeStatus,
                                double amountDelivered = 0,
                                Exception exception = null,
                                string errorMessage = null,
                                int errorCode = 0)
        {
			// Zero, null and empty arguments mean "leave unchanged", so a value already set cannot
			// be cleared here. For example, a call with 2.5 followed by UpdateStatus(Complete)
			// keeps AmountDelivered at 2.5. Only DoseState is always overwritten. The method
			// returns false only when an exception is caught, and any assignments made before the
			// exception remain.
			var success = false;
			try
			{
				Status.DoseState = completeStatus;

				if (amountDelivered != 0)
				{
					Status.AmountDelivered = amountDelivered;
				}

				if (exception != null)
				{
					Status.Exception = exception;
				}

				if (errorMessage != null && errorMessage != string.Empty)
				{
					Status.ErrorMessage = errorMessage;
				}

				if (errorCode != 0)
				{
					Status.ErrorCode = errorCode;
				}
			}
			catch(Exception e){
				BleLogger.Warn("Failure to update status for bolus record " + BolusId, e);
				return success;
			}

			success = true;
			return success;
        }
	}
}
