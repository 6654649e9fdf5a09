namespace LANBEREX.BLE.Mobile.Devices
{
	/// <summary>
	/// Different request types which is used to route the request to a request queue
	/// </summary>
	public enum IDDRequestType
	{
		/// <summary>
		/// Decides which request queue a request is routed to.
		/// </summary>
		UnconfirmedAction,
		ConfirmedAction,
		Monitor
	}
}
