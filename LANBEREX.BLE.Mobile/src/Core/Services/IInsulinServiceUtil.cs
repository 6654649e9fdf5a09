/*
 * Decodes raw byte arrays from the device into control data, response codes and status updates.
 */
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;

namespace LANBEREX.BLE.Mobile.Core.Services
{
	public interface IInsulinServiceUtil
	{
		ControlPointData DecodeControlData(byte[] data);
		ResponseCode DecodeResponseCode (byte[] operand);
		IddStatusUpdate DecodeStatusUpdate(byte[] data);
	}
}
