namespace LANBEREX.Common.Mobile.Core.Services
{
	/// <summary>
	/// Service that provides advertising id for the device.
	/// </summary>
	public interface IAdvertisingService
	{
		/// <summary>
		/// Gets the advertising id for the device.
		/// </summary>
		/// <returns>advertising ID for the device</returns>
		string GetAdvertisingID();
	}
}
