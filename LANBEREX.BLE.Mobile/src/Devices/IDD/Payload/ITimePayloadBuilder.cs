/*
 * Builds the payload that writes the given time to the device.
 */
using System;

namespace LANBEREX.BLE.Mobile.Devices.IDD.Payload
{
	public interface ITimePayloadBuilder
	{
		byte[] BuildWriteCurrentTimePayload(DateTimeOffset currentTime);
	}
}
