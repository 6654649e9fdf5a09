/*
 * How a monitored temporary basal rate ended: completed or canceled.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
	public enum TBRMonitorEventType
	{
		Complete,
		Canceled
	}
}
