namespace LANBEREX.BLE.Mobile.Devices
{
	public enum IDDCommandState
	{
		/// <summary>
		/// None ongoing 
		/// </summary>
		Idle,

		/// <summary>
		/// The command is queued but hasn't begun
		/// </summary>
		Pending,

		/// <summary>
		/// The command has begun execution, but not guaranteed it's ongoing due to system resources/scheduling
		/// </summary>
		Started,

		/// <summary>
		/// The command is ongoing and hasn't completed yet.
		/// </summary>
		OnGoing,

		/// <summary>
		/// The command has completed successfully
		/// </summary>
		Complete,

		/// <summary>
		/// There is a mismatch between the queue and actual state
		/// </summary>
		CommandOutOfSync,

		/// <summary>
		/// A low level BLE error has occured or a specific command has errorded
		/// </summary>
		Error,

		/// <summary>
		/// Internal system level error
		/// </summary>
		SystemError
	}
}
