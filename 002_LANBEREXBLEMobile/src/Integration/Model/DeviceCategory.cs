namespace LANBEREX.BLE.Mobile.Integration.Model
{
	public enum DeviceCategory
	{
		/// <summary>
		/// Top-level groups for the device list.
		/// </summary>
		BloodGlucoseMeter,
		InsulinPump,
		App
	}
}
