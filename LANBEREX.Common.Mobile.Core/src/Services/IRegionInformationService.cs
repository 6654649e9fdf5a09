namespace LANBEREX.Common.Mobile.Core.Services
{
	/// <summary>
	/// Service that updated the user on the region the app is running in.
	/// </summary>
	public interface IRegionInformationService
	{
		/// <summary>
		/// Gets the current region of the device in the format en-US.
		/// </summary>
		/// <returns>The identifier of the region the app is currently running in.</returns>
		string GetRegion();

		/// <summary>
		/// Gets the country associated with the current device's Region as an ISO 3166 two-letter country code.
		/// </summary>
		/// <returns>The two-letter ISO code for the country the app is currently running in.</returns>
		string GetCountry();

		/// <summary>
		/// Gets the language associated with the current device's Region as an ISO 639-1 two-letter language code.
		/// </summary>
		/// <returns>The two-letter ISO code for the language the app is currently running in.</returns>
		string GetLanguage();

		/// <summary>
		/// Gets the language in use by the current keyboard in ISO 639-1 two-digit format.
		/// </summary>
		/// <returns>The two-letter ISO code for the language in use by the current keyboard for iOS. Empty string for Android</returns>
		string GetKeyboardLanguage();
	}
}
