namespace LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.Enums
{
	public enum CounterType : byte
	{
		/// <summary>
		/// Never Not reset value
		/// </summary>
		Lifetime = 0x0F,
		/// <summary>
		/// Cleared on factory reset
		/// </summary>
		WarrantyTime = 0x33,
		/// <summary>
		/// Has no summary, unlike its neighbours.
		/// </summary>
		LoanerTime = 0x3C,
		/// <summary>
		/// Cleared after each insulin operation like a refills
		/// </summary>
		ReservoirInsulinOperationTime = 0x55
	}
}
