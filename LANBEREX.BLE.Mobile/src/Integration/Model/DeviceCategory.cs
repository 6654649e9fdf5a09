namespace LANBEREX.BLE.Mobile.Integration.Model
{
	public enum DeviceCategory
	{
		/// <summary>
		/// Top-level groups for the device list.
		/// </summary>
		BloodGlucoseMeter,
		InsulinPump,
		App,
		/// <summary>
		/// The names the app uses for these groups; None is a device of no group.
		/// </summary>
		BGM = BloodGlucoseMeter,
		BLEBloodGlucoseMeter = BloodGlucoseMeter,
		MEASUREMENT = BloodGlucoseMeter,
		Device = BloodGlucoseMeter,
		BLEInsulinPump = InsulinPump,
		Provider = App,
		None
	}
}
