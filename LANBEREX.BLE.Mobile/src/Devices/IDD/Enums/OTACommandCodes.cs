/*
 * Command codes sent to the pump during an over-the-air firmware update.
 */
namespace LANBEREX.BLE.Mobile.Devices.IDD.Enums
{
	public enum OTACommandCodes
    {
		InitalizeOTA = 0x00,
		FinishedUploading = 0x03,
		RequestConnectionClose = 0x04
	}
}
