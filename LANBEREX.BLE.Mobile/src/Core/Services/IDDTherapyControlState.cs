namespace LANBEREX.BLE.Mobile.Core.Services
{
	/// <summary>
	/// The device can be in different states regarding the insulin therapy it provides. This enum list the different states it can fall into.
	/// </summary>
	public enum IDDTherapyControlState : byte
	{
		/// <summary>
		/// One byte on the wire; mirrors TherapyControlState in the IDD.Enums namespace.
		/// </summary>
		Undetermined = 0x0F,
		Stop = 0x33,
		Pause = 0x3C,
		Run = 0x55,
	}
}
