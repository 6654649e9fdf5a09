/*
 * Synchronous contract to read, write and subscribe to the current time, reporting success as
 * booleans.
 */
using System;

namespace LANBEREX.BLE.Mobile.Core.Services
{
	public interface ICTSCurrentTime
	{
		bool IsRegisteredForNotify { get; }
		bool DeRegisterForNotify ();
		DateTimeOffset ReadCurrentTime ();
		bool RegisterForNotify ();
		bool WriteCurrentTime (DateTimeOffset dateTime);
	}
}
