namespace LANBEREX.Common.Mobile.Core.Services
{
	/// <summary>
	/// Service that checks the current applications state
	/// </summary>
	public interface IAppStateService
	{
		/// <summary>
		/// Returns if the application is in the foreground or not.
		/// </summary>
		/// <returns>True if the application is in the foreground, false otherwise</returns>
		bool IsInForeground();
	}
}
